/*
 * The states of an upload, numbered from Uploading at 0.
 */
namespace FENVIVIA.CardRecognizer.Model
{
    public enum UploadStatus
    {
        Uploading = 0,
        Failed,
        Successed
    }
}
