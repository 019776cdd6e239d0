namespace FENVIVIA.CardRecognizer
{
    /// <summary>
    /// 常数.
    /// </summary>
    public abstract class Constent
    {
        // 构造.
        protected Constent()
        {
        }

        /// <summary>
        /// 上传类型.
        /// </summary>
        public enum UploadType
        { 
            /// <summary>
            /// 自动上传.
            /// </summary>
            Auto=0, 
            /// <summary>
            /// 手动上传.
            /// </summary>
            Munual=1 
        }

        /// <summary>
        /// 上传按钮状态.
        /// </summary>
        public enum UploadBtnStatus
        {
            /// <summary>
            /// Values are fixed integers, so any code that stores or compares them numerically
            /// depends on them staying 0, 1 and 2.
            /// </summary>
            Upload = 0, 
            Cancel=1, 
            Retry=2
        }
    }
}
