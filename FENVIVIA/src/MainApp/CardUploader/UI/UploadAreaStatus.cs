/*
 * Upload area states, numbered from DisabledUpload at 0 to RetryUpload at 3.
 */
namespace FENVIVIA.MainApp.CardUploader.UI
{
    public enum UploadAreaStatus
    {
        DisabledUpload = 0,
        Upload,
        CancelUpload,
        RetryUpload
        
    }
}
