/*
 * Builds the homework upload pipeline: ZyZipStep, then ZyWaitingUploadStep, then ZyUploadingStep,
 * then ZyUploadSuccessStep, all sharing one UploadFileStatus. Image paths enter through
 * AddUploadFile. The zip step batches them into ZyUploadTask objects, which flow to the success
 * step, where the totals are published. Reset, Restart and Destroy run on all four steps in
 * pipeline order. Reset also clears the status data, and ReduceOne only lowers the success step's
 * total.
 */
namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyUploadFileService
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

        public ZyUploadFileService(ZyServerProxy serverProxy)
        {
            // This must be set before the steps are built, because each step gets it through the
            // UploadFileStatus property.
            uploadFileStatus = new UploadFileStatus();
            zipStep = new ZyZipStep(UploadFileStatus);
            waitingUploadStep = new ZyWaitingUploadStep(UploadFileStatus);
            uploadingStep = new ZyUploadingStep(UploadFileStatus, serverProxy);
            uploadSuccessStep = new ZyUploadSuccessStep(UploadFileStatus);
            zipStep.ConnectTo(waitingUploadStep);
            waitingUploadStep.ConnectTo(uploadingStep);
            // ZyUploadSuccessStep throws on ConnectTo, so it has to stay last.
            uploadingStep.ConnectTo(uploadSuccessStep);
        }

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
            // This runs after the steps are cleared, so the status data does not start again from
            // old work.
            uploadFileStatus.ResetData();
        }

        public void ReduceOne()
        {
            // Only ZyUploadSuccessStep does something here; the other three Zy steps have empty
            // ReduceOne methods.
            uploadSuccessStep.ReduceOne();
        }

        public void Restart()
        {
            // ZyZipStep and ZyWaitingUploadStep do nothing on Restart. ZyUploadingStep relaunches
            // its faulted uploads.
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
