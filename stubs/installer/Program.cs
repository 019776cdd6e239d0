// Stand-in for the client's update installer (HOSTS.md item 10). The stand-in server hands this exe
// out under the name FENVIVIA-Setup-<version>.exe; the updater runs it with no arguments, so the
// version it "installs" is read from its own file name (or from the first argument when given).
using System;
using System.IO;
using System.Reflection;

namespace StubInstaller
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            int dash = name.LastIndexOf('-');
            string version = args.Length > 0 && args[0].Length > 0 ? args[0]
                : dash >= 0 ? name.Substring(dash + 1) : "unknown";
            Console.WriteLine("Installing FENVIVIA version " + version);
            return 0;
        }
    }
}
