/*
 * Adds HttpContent helpers for saving a downloaded body to disk. ReadAsFileAsync takes the file
 * name from the URL's last segment, resolves it under parentDir, and refuses to replace an
 * existing file unless overwrite is set. It then streams the content into that file and returns
 * the full path.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace FENVIVIA.Common.Http
{
    public static class HttpContentExtensions
    {
        public static async Task<string> ReadAsFileAsync(this HttpContent content, 
            string url, string parentDir, bool overwrite)
        {
            string fileName = GetFileNameFromUrl(url);
            // Compute local path
            String  localPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(parentDir, fileName));

            if (!overwrite && File.Exists(localPath))
            {
                throw new InvalidOperationException(String.Format("File {0} already exists.", localPath));
            }
            
            FileStream fileStream = null;
            // Runs once the copy ends either way: the file is closed first, then GetResult
            // rethrows any copy failure so it reaches the catch below.
            Action<Task> usingRequest = delegate(Task copyTask)  
                {
                    fileStream.Close();
                    copyTask.GetAwaiter().GetResult();
                };
            try
            {
                fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None);
                await content.CopyToAsync(fileStream).ContinueWith(usingRequest);
                return localPath;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                throw;
            }
        }

        public static String GetFileNameFromUrl(this string url)
        {
            int index = url.LastIndexOf('/');
            if (index > -1)
            {
                return url.Substring(index + 1);
            }

            return url;
        }
    }
}
