/*
 * Entry point of the updater executable: reads the current version, the new version and the
 * installer URL from the command line, in that order, and hands them to Updater.Update.
 */
namespace MelleRiaAutoUpdater
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string currentVersion = args[0];
            string newVersion = args[1];
            string installerFileUrl = args[2];


            Updater updater = new Updater();
            updater.Update(currentVersion, newVersion, installerFileUrl);
        }
    }
}
