/*
 * Stores a key and an image directory in stuCardUploadConfig.json through JsonConfig. ZyZipStep
 * loads them to resume unfinished uploads.
 */
using System;
using FENVIVIA.Common.Util;

namespace FENVIVIA.CardRecognizer.Util
{
    public class StuCardUploadConfig : JsonConfig
    {
        public String Key { set; get; }

        public String ImgDir { set; get; }

        public StuCardUploadConfig()
            : base("stuCardUploadConfig.json")
        {
        }
    }
}
