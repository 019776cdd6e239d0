/*
 * Builds the six-stage upload pipeline and links each stage to the next: page-done, recognition,
 * zipping, waiting, uploading and success. All stages share one UploadFileStatus. EnterQueue feeds
 * a file path into the first stage. Reset, Restart and Destroy go to every stage from first to
 * last, and Reset then also zeroes some status counters. ReduceOne goes only to the success stage,
 * which holds the uploaded-file total.
 */
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.UI;
using FENVIVIA.MainApp.CardUploader.UploadStep;

namespace FENVIVIA.CardRecognizer.Util
{
    public class UploadFileService
    {
        public IStep pageDoneFirstStep;
        public IStep recognizeStep;
        public IStep zipStep;
        IStep waitingUploadStep;
        IStep uploadingStep;
        IStep uploadSuccessStep;
        private UploadFileStatus uploadFileStatus;
        public UploadFileStatus UploadFileStatus
        {
            get
            {
                return uploadFileStatus;
            }
        }

        public UploadFileService(ServerProxy serverProxy, CardUploaderForm form)
        {
            uploadFileStatus = new UploadFileStatus();
            pageDoneFirstStep = new PageDoneFirstStep(this.UploadFileStatus);
            recognizeStep = new RecognizeStep(this.UploadFileStatus);
            zipStep = new ZipStep(this.UploadFileStatus, form);
            waitingUploadStep = new WaitingUploadStep(this.UploadFileStatus);
            uploadingStep = new UploadingStep(this.UploadFileStatus, serverProxy);
            uploadSuccessStep = new UploadSuccessStep(this.UploadFileStatus);

            // Links are made only after every stage exists. The success stage is never linked
            // onward because its ConnectTo throws NotSupportedException.
            pageDoneFirstStep.ConnectTo(recognizeStep);
            recognizeStep.ConnectTo(zipStep);
            zipStep.ConnectTo(waitingUploadStep);
            // Linking the waiting stage starts its background hand-off loop, so tasks begin
            // reaching the uploading stage from here on.
            waitingUploadStep.ConnectTo(uploadingStep);
            uploadingStep.ConnectTo(uploadSuccessStep);
        }

        public void EnterQueue(string filePath)
        {
            pageDoneFirstStep.Add(filePath);//添加到pagedone下一步的队列
        }

        public void Reset()
        {
            //FaceSplitZipService重置
            pageDoneFirstStep.Reset();
            recognizeStep.Reset();
            zipStep.Reset();
            waitingUploadStep.Reset();
            uploadingStep.Reset();
            uploadSuccessStep.Reset();
            uploadFileStatus.ResetData();
        }

        public void ReduceOne()
        {
            // Changes only the success stage's private total. The status shows it after the next
            // successful upload.
            uploadSuccessStep.ReduceOne();
        }

        public void Restart()
        {
            //FaceSplitZipService重启
            pageDoneFirstStep.Restart();
            recognizeStep.Restart();
            zipStep.Restart();
            waitingUploadStep.Restart();
            uploadingStep.Restart();
            uploadSuccessStep.Restart();
        }

        public void Destroy()
        {
            pageDoneFirstStep.Destroy();
            recognizeStep.Destroy();
            zipStep.Destroy();
            waitingUploadStep.Destroy();
            uploadingStep.Destroy();
            uploadSuccessStep.Destroy();
        }
    }
}
