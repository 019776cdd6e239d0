/*
 * Calls UpdateChecker.CheckUpdate with a given current version and the version file URL, then
 * looks for a MelleRiaAutoUpdater process by its command line. Passing the version read from the
 * server's own file must start nothing, while an outdated version copies the updater to the temp
 * folder and starts it. A further test checks that BaseServerProxy.getCookie keeps one
 * CookieContainer per cookie domain, restoring its static state afterwards.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using FENVIVIA.Common.Http;
using MelleRiaAutoUpdater;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The update check as Program.Main runs it, against the stand-in server that test.sh starts.
    /// </summary>
    public class UpdateCheckTests
    {
        static string VersionUrl => ConfigurationManager.AppSettings["UPDATE_VERSION_FILE_URL"];

        static string ServerVersion()
        {
            using (var wc = new WebClient())
            {
                var xml = wc.DownloadString(VersionUrl);
                // Takes the text between the first <Version> and </Version>; for
                // <Version>1.2.3</Version> the result is 1.2.3.
                var start = xml.IndexOf("<Version>") + "<Version>".Length;
                return xml.Substring(start, xml.IndexOf("</Version>") - start);
            }
        }

        // Under Mono another process's ProcessName is the runtime's, so the command line tells which program runs.
        static Process[] Updaters() => Process.GetProcesses().Where(p =>
        {
            // A process that has exited, or whose cmdline cannot be read, counts as not an
            // updater.
            try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("MelleRiaAutoUpdater.exe"); } catch { return false; }
        }).ToArray();

        [Fact]
        public void SameVersionStartsNothing()
        {
            // Comparing counts before and after means updaters already running do not affect the
            // result.
            var before = Updaters().Length;
            Assert.False(UpdateChecker.CheckUpdate(ServerVersion(), VersionUrl));
            Assert.Equal(before, Updaters().Length);
        }

        [Fact]
        public void OtherVersionCopiesAndStartsTheUpdater()
        {
            var copy = Path.Combine(Path.GetTempPath(), "MelleRiaAutoUpdater.exe");
            // The old copy and any running updaters are removed, so the file and the process found
            // later come from this call.
            File.Delete(copy);
            foreach (var p in Updaters()) p.Kill();
            // The checker copies the updater from the folder of the running program.
            File.Copy(typeof(UpdateChecker).Assembly.Location, Path.Combine(Application.StartupPath, "MelleRiaAutoUpdater.exe"), true);

            // 0.0.0-old differs from the server's version, so an update is reported.
            Assert.True(UpdateChecker.CheckUpdate("0.0.0-old", VersionUrl));

            Assert.True(File.Exists(copy));
            Process started = null;
            // Polls up to 50 times at 100 ms, about five seconds, for the started updater.
            for (int i = 0; i < 50 && started == null; i++) { System.Threading.Thread.Sleep(100); started = Updaters().FirstOrDefault(); }
            Assert.NotNull(started);
            started.Kill();
        }

        [Fact]
        public void UnreachableServerMeansNoUpdate()
        {
            // A .invalid host never resolves; the failure is reported as no update rather than
            // thrown.
            Assert.False(UpdateChecker.CheckUpdate("1.0.0", "http://unreachable.invalid/update/version.xml"));
        }

        [Fact]
        public void CookieContainerFollowsTheServerOfTheUrl()
        {
            // The static token and cookie dictionary are saved and replaced with known values,
            // then restored in finally for the other tests.
            var token = BaseServerProxy.authToken;
            var dic = BaseServerProxy.CookiesDic;
            BaseServerProxy.CookiesDic = new System.Collections.Generic.Dictionary<string, CookieContainer>();
            BaseServerProxy.authToken = "token-1";
            try
            {
                // A relative path maps to the COOKIE_DOMAIN container and the full PC URL to the
                // COOKIE_DOMAIN_PC one.
                var khd = BaseServerProxy.getCookie("/khd-sb/ws/answersheetcloud/blankcard");
                var pc = BaseServerProxy.getCookie(ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"] + "ws/orguser/1/adminlist");

                Assert.NotSame(khd, pc);
                Assert.Same(khd, BaseServerProxy.CookiesDic[ConfigurationManager.AppSettings["COOKIE_DOMAIN"]]);
                Assert.Same(pc, BaseServerProxy.CookiesDic[ConfigurationManager.AppSettings["COOKIE_DOMAIN_PC"]]);
                var sent = pc.GetCookies(new Uri(ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"]));
                // The PC container carries an AUTHTOKEN cookie holding the current authToken.
                Assert.Equal("token-1", sent["AUTHTOKEN"].Value);
            }
            finally
            {
                BaseServerProxy.authToken = token;
                BaseServerProxy.CookiesDic = dic;
            }
        }
    }
}
