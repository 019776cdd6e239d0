using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENVIVIA.Common.Twain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A scan through TwainHelper with the folder scanner (stubs/NTwain) over pages from stubs/scanner.
    /// </summary>
    public class TwainScanTests
    {
        static string ScannerPages()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "scanner"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "scanner");
        }

        [Fact]
        public void WrongDpiPagesAreDroppedAndTheSecondStopsTheScan()
        {
            var pages = ScannerPages();
            var scanDir = Path.Combine(Path.GetTempPath(), "twain-test-" + Path.GetRandomFileName());
            Directory.CreateDirectory(scanDir);
            File.Copy(Path.Combine(pages, "card-1A.png"), Path.Combine(scanDir, "p1.png"));
            File.Copy(Path.Combine(pages, "200dpi", "card-200dpi.png"), Path.Combine(scanDir, "p2.png"));
            File.Copy(Path.Combine(pages, "200dpi", "card-200dpi.png"), Path.Combine(scanDir, "p3.png"));
            File.Copy(Path.Combine(pages, "card-1B.png"), Path.Combine(scanDir, "p4.png"));
            Environment.SetEnvironmentVariable("FENVIVIA_SCAN_DIR", scanDir);

            var done = new List<int>();
            var dpiErrors = new List<int>();
            int finished = 0;
            // The scan runs on the test thread, which pumps the window's messages like the other window tests.
            var form = new Form();
            // The user's part: pick "Folder scanner" in the selection dialog StartScan shows.
            var user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<TwainSourceSelectionForm>().FirstOrDefault(f => f.Visible);
                if (dialog == null) return;
                var list = dialog.Controls.OfType<ListBox>().First();
                list.SelectedIndex = list.Items.IndexOf("Folder scanner");
                ((Button)dialog.AcceptButton).PerformClick();
            };
            form.Show();
            user.Start();
            TwainHelper.Instance.Init(form,
                (o, img) => done.Add((int)(img.HorizontalResolution + 0.5)),
                (o, a) => finished++,
                (o, img) => dpiErrors.Add((int)(img.HorizontalResolution + 0.5)));
            TwainHelper.Instance.is200Dpi = false;
            TwainHelper.Instance.StartScan();
            bool ended = CardUploaderTests.WaitFor(() => finished > 0);
            user.Dispose();
            form.Close();
            TwainHelper.Instance.Clean();
            Environment.SetEnvironmentVariable("FENVIVIA_SCAN_DIR", null);
            Directory.Delete(scanDir, true);

            Assert.True(ended);
            Assert.Equal(1, finished);
            // p1 reaches PageDone; p2 is dropped silently; p3 raises PageDPIError and stops the scan, so p4 never comes.
            Assert.Equal(new[] { 300 }, done);
            Assert.Equal(new[] { 200 }, dpiErrors);
        }
    }
}
