// Stand-in for EO.WebBrowser.Runtime and EO.WebEngine's options (the real browser engine is not served).
// It holds no licence key: AddLicense refuses every key. The options are kept but change nothing,
// since the stand-in runs no scripts and no debugging server.
using System;

namespace EO.WebBrowser
{
    public static class Runtime
    {
        public static int RemoteDebugPort { get; set; }

        public static void AddLicense(string key)
        {
            throw new InvalidOperationException("EO.WebBrowser stand-in: licence key refused (no key is accepted).");
        }
    }
}

namespace EO.WebEngine
{
    public class BrowserOptions
    {
        public bool AllowJavaScriptCloseWindow { get; set; }
        public bool EnableWebSecurity { get; set; }
    }

    public class EngineOptions
    {
        public static EngineOptions Default { get; } = new EngineOptions();

        internal BrowserOptions DefaultBrowserOptions { get; private set; } = new BrowserOptions();

        public void SetDefaultBrowserOptions(BrowserOptions options)
        {
            DefaultBrowserOptions = options;
        }
    }
}
