/*
 * Builds a four-stage Rcl upload pipeline (zip, waiting, uploading, success) in which every stage
 * shares one UploadFileStatus. File paths enter only through the zip stage, and each stage passes
 * its output to the stage it was connected to. Reset, Restart and Destroy run on all four stages
 * in pipeline order. Reset also clears the shared status data, while ReduceOne reaches only the
 * success stage.
 */
namespace FENVIVIA.CardRecognizer.Util
{
    public class RclUploadFileService
    {
        public IStep zipStep;
        private IStep waitingUploadStep;
        private IStep uploadingStep;
        private IStep uploadSuccessStep;
        private UploadFileStatus uploadFileStatus;

        public UploadFileStatus UploadFileStatus
        {
            get { return uploadFileStatus; }
        }

        public RclUploadFileService(RclServerProxy serverProxy)
        {
            // This must be assigned first, because each step below receives the status through the
            // UploadFileStatus property, which returns this field.
            uploadFileStatus = new UploadFileStatus();
            zipStep = new RclZipStep(UploadFileStatus);
            waitingUploadStep = new RclWaitingUploadStep(UploadFileStatus);
            uploadingStep = new RclUploadingStep(UploadFileStatus, serverProxy);
            uploadSuccessStep = new RclUploadSuccessStep(UploadFileStatus);
            // The last stage gets no successor, so the chain ends at the success step.
            zipStep.ConnectTo(waitingUploadStep);
            waitingUploadStep.ConnectTo(uploadingStep);
            uploadingStep.ConnectTo(uploadSuccessStep);
        }

        /// <summary>
        /// The path goes into the zip stage; every later stage is fed by the stage before it.
        /// </summary>
        public void AddUploadFile(string filePath)
        {
            zipStep.Add(filePath);
        }

        public void Reset()
        {
            zipStep.Reset();
            waitingUploadStep.Reset();
            uploadingStep.Reset();
            uploadSuccessStep.Reset();
            // This runs after every step is reset, so the status data is cleared once nothing in
            // the pipeline is left to update it from old work.
            uploadFileStatus.ResetData();
        }

        public void ReduceOne()
        {
            // Only the success stage keeps the running total that this adjusts.
            uploadSuccessStep.ReduceOne();
        }

        public void Restart()
        {
            zipStep.Restart();
            waitingUploadStep.Restart();
            uploadingStep.Restart();
            uploadSuccessStep.Restart();
        }

        public void Destroy()
        {
            zipStep.Destroy();
            waitingUploadStep.Destroy();
            uploadingStep.Destroy();
            uploadSuccessStep.Destroy();
        }
    }
}
