// Stand-in for EO.WebBrowser.WebView and its event types (the real browser engine is not served).
// Setting Url fetches the page over HTTP with one cookie jar for the whole engine, raising
// BeforeSendHeaders before each request and following redirects itself (Set-Cookie kept in the jar).
// It runs no script: the page's lines of the form _name(args...) are the site's calls into the program;
// Call parses such a line (arguments as JSON) and runs the handler registered under that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace EO.WebBrowser
{
    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);
    public delegate void RequestEventHandler(object sender, RequestEventArgs e);
    public delegate void BeforeContextMenuHandler(object sender, BeforeContextMenuEventArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        internal JSExtInvokeArgs(object[] arguments) { Arguments = arguments; }

        /// <summary>Strings, int (whole numbers), double, bool, null; objects and arrays as JObject / JArray.</summary>
        public object[] Arguments { get; }
    }

    public class RequestCookies
    {
        private readonly CookieCollection cookies;
        internal RequestCookies(CookieCollection cookies) { this.cookies = cookies; }

        public string[] AllKeys => cookies.Cast<Cookie>().Select(c => c.Name).Distinct().ToArray();

        public Cookie Get(string name) => cookies[name];
    }

    public class Request
    {
        internal Request(string url, RequestCookies cookies) { Url = url; Cookies = cookies; }
        public string Url { get; }
        public RequestCookies Cookies { get; }
    }

    public class RequestEventArgs : EventArgs
    {
        internal RequestEventArgs(Request request) { Request = request; }
        public Request Request { get; }
    }

    public class MenuItem
    {
        internal MenuItem(string text, Action run) { Text = text; Run = run; }
        public string Text { get; }
        internal Action Run { get; }
    }

    public class ContextMenu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();
    }

    public class BeforeContextMenuEventArgs : EventArgs
    {
        internal BeforeContextMenuEventArgs(ContextMenu menu) { Menu = menu; }
        public ContextMenu Menu { get; }
    }

    /// <summary>What one load brought: the final address, status and the page's text lines.</summary>
    internal class Page
    {
        public string Url;
        public string Status;
        public List<string> Lines = new List<string>();
    }

    public class WebView
    {
        // One cookie jar for the engine, shared by every view.
        private static readonly CookieContainer Jar = new CookieContainer();
        private static readonly Regex CallLine = new Regex(@"^\s*(_[\w$]*)\s*\((.*)\)\s*;?\s*$", RegexOptions.Singleline);
        private static readonly Regex Tag = new Regex("<[^>]*>");

        private readonly Dictionary<string, JSExtInvokeHandler> functions = new Dictionary<string, JSExtInvokeHandler>();
        private string url;
        private int loadCount;

        public event MouseEventHandler MouseClick;
        public event RequestEventHandler BeforeSendHeaders;
        public event BeforeContextMenuHandler BeforeContextMenu;

        internal WinForm.WebControl Host { get; set; }

        public string Url
        {
            get { return url; }
            set { url = value; RequestLoad(); }
        }

        public void Reload() => RequestLoad();

        public void RegisterJSExtensionFunction(string name, JSExtInvokeHandler handler)
        {
            functions[name] = handler;
        }

        /// <summary>
        /// Unlike EO.WebBrowser, which runs the script in the page, this only shows the code in the
        /// host's status line; nothing is executed.
        /// </summary>
        public void QueueScriptCall(string code)
        {
            Host?.ShowStatus("script: " + code);
        }

        // The load starts once the hosting control is live (as a real browser navigates then), so handlers
        // attached right after setting Url see the first request.
        private void RequestLoad()
        {
            if (Host != null) Host.RequestLoad();
            else StartLoad();
        }

        internal void StartLoad()
        {
            int n = ++loadCount;
            string address = url;
            Host?.ShowStatus("loading " + address);
            Task.Run(() => Fetch(address)).ContinueWith(t =>
            {
                if (n == loadCount) Host?.ShowPage(t.Result);
            });
        }

        private Page Fetch(string address)
        {
            var page = new Page { Url = address };
            try
            {
                Uri uri;
                if (!Uri.TryCreate(address, UriKind.Absolute, out uri)) uri = new Uri(Path.GetFullPath(address));
                for (int hop = 0; ; hop++)
                {
                    page.Url = uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
                    if (uri.IsFile)
                    {
                        var bytes = File.ReadAllBytes(uri.LocalPath);
                        bool pdf = bytes.Length > 4 && Encoding.ASCII.GetString(bytes, 0, 5) == "%PDF-";
                        page.Status = "file";
                        SetContent(page, bytes, pdf ? "application/pdf" : "text/plain", Encoding.UTF8);
                        return page;
                    }
                    BeforeSendHeaders?.Invoke(this, new RequestEventArgs(new Request(uri.AbsoluteUri, new RequestCookies(Jar.GetCookies(uri)))));
                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.CookieContainer = Jar;
                    request.AllowAutoRedirect = false;
                    HttpWebResponse response;
                    try { response = (HttpWebResponse)request.GetResponse(); }
                    catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
                    using (response)
                    {
                        int code = (int)response.StatusCode;
                        string location = response.Headers["Location"];
                        if (code >= 300 && code < 400 && location != null && hop < 20)
                        {
                            uri = new Uri(uri, location);
                            continue;
                        }
                        var body = new MemoryStream();
                        using (var s = response.GetResponseStream()) s.CopyTo(body);
                        // The encoding comes only from the charset of the Content-Type header,
                        // else UTF-8; a charset declared inside the page, which a browser would
                        // honour, is not read.
                        Encoding encoding = Encoding.UTF8;
                        try { if (!string.IsNullOrEmpty(response.CharacterSet)) encoding = Encoding.GetEncoding(response.CharacterSet); }
                        catch (ArgumentException) { }
                        page.Status = "HTTP " + code;
                        SetContent(page, body.ToArray(), response.ContentType ?? "", encoding);
                        return page;
                    }
                }
            }
            catch (Exception e)
            {
                page.Status = "error: " + e.Message;
                return page;
            }
        }

        private static void SetContent(Page page, byte[] bytes, string contentType, Encoding encoding)
        {
            // Where a browser would render an image, PDF or other non-text type, the page here is
            // a single line giving the type and byte count, such as "[image/png, 2048 bytes]"; an
            // empty content type is read as text.
            if (contentType.Length > 0 && !contentType.StartsWith("text/") && !contentType.Contains("json"))
            {
                page.Lines.Add("[" + contentType + ", " + bytes.Length + " bytes]");
                return;
            }
            foreach (var raw in encoding.GetString(bytes).Split('\n'))
            {
                // Markup is only cut out line by line, so text between tags, such as the body of a
                // script or style element, stays as page lines where a browser would hide it.
                var line = WebUtility.HtmlDecode(Tag.Replace(raw, "")).Trim();
                if (line.Length > 0) page.Lines.Add(line);
            }
        }

        internal static bool IsCall(string line) => CallLine.IsMatch(line);

        /// <summary>Runs the handler registered under the line's name with its JSON arguments; returns a status text.</summary>
        internal string Call(string line)
        {
            var m = CallLine.Match(line);
            if (!m.Success) return "not a call: " + line;
            JSExtInvokeHandler handler;
            if (!functions.TryGetValue(m.Groups[1].Value, out handler)) return m.Groups[1].Value + " is not defined";
            object[] args;
            try { args = JArray.Parse("[" + m.Groups[2].Value + "]").Select(ToClr).ToArray(); }
            catch (Exception e) { return "bad arguments: " + e.Message; }
            Host?.ShowStatus("call: " + m.Groups[1].Value);
            handler(this, new JSExtInvokeArgs(args));
            return null;
        }

        private static object ToClr(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Integer:
                    var l = (long)t;
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : (double)l;
                case JTokenType.Float: return (double)t;
                case JTokenType.String: return (string)t;
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return t;
            }
        }

        internal void RaiseMouseClick(MouseEventArgs e) => MouseClick?.Invoke(this, e);

        internal ContextMenu RaiseBeforeContextMenu()
        {
            var menu = new ContextMenu();
            menu.Items.Add(new MenuItem("Reload", Reload));
            BeforeContextMenu?.Invoke(this, new BeforeContextMenuEventArgs(menu));
            return menu;
        }
    }
}
