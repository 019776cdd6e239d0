/*
 * Contract for a scanner that is initialized on a form, started and stopped, and hands each
 * scanned page image to a registered handler.
 */
using System;

namespace FENVIVIA.Common.Twain {
    public interface IScanner {
        bool ScannerHasOpened();

        void StartScan();

        void StopScan();

        void RegistPageDoneEvent(EventHandler<System.Drawing.Image> handler);

        bool FinishedScan();

        void Init(System.Windows.Forms.Form form);
    }
}
