/*
 * Carries one scanned page's file path and whether its position in the scan makes it a front.
 */
namespace FENVIVIA.BlankCardUploader.Controller
{
    public class ImageScannedArgs
    {
        public bool IsFront { get; set; }
        public string Path { get; set; }


        public ImageScannedArgs(bool arg0 , string arg1)
        {
            IsFront = arg0;
            Path = arg1;
        }

    }
}
