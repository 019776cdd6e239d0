/*
 * Upload task states, numbered from Queuing at 0 to Success at 5.
 */
namespace FENVIVIA.CardRecognizer.Util
{
    public enum UploadTaskStatus
    {
        Queuing = 0, 
        Start,
        Uploading, 
        Retry,
        Fault,
        Success
    }
}
