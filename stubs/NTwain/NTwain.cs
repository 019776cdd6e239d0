// Stand-in for the NTwain TWAIN library (a scanner device; not served here).
// Only the members FENVIVIA.Common's Twain helpers call. One data source, "Folder scanner", delivers the
// image files (by name order) of the folder named by the environment variable FENVIVIA_SCAN_DIR: for each
// file TransferReady, then DataTransferred with the file's own bytes (so its own resolution), then
// SourceDisabled. Events go through the session's SynchronizationContext (Post) when one is set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using NTwain.Data;

namespace NTwain.Data
{
    public enum DataGroups { Control = 1, Image = 2, Audio = 4 }

    public enum ReturnCode { Success = 0, Failure = 1, Busy = 10 }

    public enum ConditionCode { Success = 0, Bummer = 1, FileNotFound = 22 }

    public enum SourceEnableMode { NoUI = 0, ShowUI = 1 }

    public enum CapabilityId { ICapPixelType = 0x101, ICapXResolution = 0x1118, ICapYResolution = 0x1119 }

    public enum PixelType { BlackWhite = 0, Gray = 1, RGB = 2 }

    public struct TWFix32
    {
        public short Whole;
        public ushort Fraction;
    }

    public struct TWStatus
    {
        public ConditionCode ConditionCode;

        public override string ToString() { return ConditionCode.ToString(); }
    }

    public class TWIdentity
    {
        public string ProductName;

        public static TWIdentity CreateFromAssembly(DataGroups supportedGroups, Assembly assembly)
        {
            return new TWIdentity { ProductName = assembly == null ? "" : assembly.GetName().Name };
        }
    }
}

namespace NTwain
{
    /// <summary>TWAIN states; the session's State property holds them as int.</summary>
    public enum State { Invalid = 0, DsmUnloaded = 1, DsmLoaded = 2, DsmOpened = 3, SourceOpened = 4, SourceEnabled = 5, TransferReady = 6, Transferring = 7 }

    public class TransferReadyEventArgs : EventArgs
    {
        public bool CancelAll { get; set; }
    }

    public class TransferErrorEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
        public ReturnCode ReturnCode { get; internal set; }
        public TWStatus SourceStatus { get; internal set; }
    }

    public class DataTransferredEventArgs : EventArgs
    {
        private readonly byte[] data;

        internal DataTransferredEventArgs(IntPtr nativeData, byte[] data)
        {
            NativeData = nativeData;
            this.data = data;
        }

        public IntPtr NativeData { get; private set; }
        public string FileDataPath { get; internal set; }

        public Stream GetNativeImageStream()
        {
            // The stream holds the file's bytes as they are on disk (PNG, JPEG, TIFF and so on),
            // where NTwain builds a bitmap stream from the native image the driver handed over.
            return NativeData == IntPtr.Zero ? null : new MemoryStream(data, false);
        }
    }

    public class DataSource
    {
        private readonly TwainSession session;
        private readonly Dictionary<CapabilityId, object> caps = new Dictionary<CapabilityId, object>();

        internal DataSource(TwainSession session, string name)
        {
            this.session = session;
            Name = name;
            Capabilities = new Capabilities(this);
        }

        public string Name { get; private set; }
        public Capabilities Capabilities { get; private set; }
        private bool IsOpen { get { return session.CurrentSource == this; } }

        internal object GetCap(CapabilityId id) { object v; return caps.TryGetValue(id, out v) ? v : null; }
        /// <summary>
        /// Any value is stored as given, with no check against what a device supports, and none of
        /// it changes the images delivered: pixel type and resolution come from the files
        /// themselves.
        /// </summary>
        internal ReturnCode SetCap(CapabilityId id, object v)
        {
            if (!IsOpen) return ReturnCode.Failure;
            caps[id] = v;
            return ReturnCode.Success;
        }

        /// <summary>Fails when the folder to scan from does not exist (scanner not ready).</summary>
        public ReturnCode Open()
        {
            if (session.State < (int)State.DsmOpened || !Directory.Exists(ScanDir)) return ReturnCode.Failure;
            session.CurrentSource = this;
            session.State = (int)State.SourceOpened;
            return ReturnCode.Success;
        }

        public ReturnCode Close()
        {
            if (!IsOpen) return ReturnCode.Failure;
            session.CurrentSource = null;
            session.State = (int)State.DsmOpened;
            return ReturnCode.Success;
        }

        /// <summary>Starts delivering the folder's images; returns at once, the pages arrive as events.</summary>
        public ReturnCode Enable(SourceEnableMode mode, bool modal, IntPtr windowHandle)
        {
            // The mode, modal flag and window handle are ignored: no driver dialog appears even
            // for ShowUI, which a real TWAIN source would open.
            if (session.State != (int)State.SourceOpened) return ReturnCode.Failure;
            session.State = (int)State.SourceEnabled;
            string[] exts = { ".png", ".tif", ".tiff", ".jpg", ".jpeg", ".bmp", ".gif" };
            List<string> files = Directory.GetFiles(ScanDir).Where(f => exts.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToList();
            session.Raise(() => Transfer(files, 0));
            return ReturnCode.Success;
        }

        private void Transfer(List<string> files, int index)
        {
            var ready = new TransferReadyEventArgs();
            if (index < files.Count)
            {
                session.State = (int)State.TransferReady;
                session.OnTransferReady(ready);
            }
            if (index >= files.Count || ready.CancelAll)
            {
                if (session.State > (int)State.SourceOpened) session.State = (int)State.SourceOpened;
                session.OnSourceDisabled();
                return;
            }
            session.State = (int)State.Transferring;
            byte[] bytes = null;
            try { bytes = File.ReadAllBytes(files[index]); }
            catch (IOException ex)
            {
                session.OnTransferError(new TransferErrorEventArgs { Exception = ex, ReturnCode = ReturnCode.Failure, SourceStatus = new TWStatus { ConditionCode = ConditionCode.FileNotFound } });
            }
            if (bytes != null)
            {
                IntPtr native = Marshal.AllocHGlobal(bytes.Length);
                try
                {
                    Marshal.Copy(bytes, 0, native, bytes.Length);
                    session.OnDataTransferred(new DataTransferredEventArgs(native, bytes));
                }
                finally { Marshal.FreeHGlobal(native); }
            }
            session.Raise(() => Transfer(files, index + 1));
        }

        private static string ScanDir { get { return Environment.GetEnvironmentVariable("FENVIVIA_SCAN_DIR") ?? ""; } }
    }

    /// <summary>Capability calls of a source; values set are kept and read back.</summary>
    public class Capabilities
    {
        private readonly DataSource ds;

        internal Capabilities(DataSource ds) { this.ds = ds; }

        public ReturnCode SetValue(CapabilityId id, object value) { return ds.SetCap(id, value); }
        public object GetCurrent(CapabilityId id) { return ds.GetCap(id); }
    }

    public class TwainSession : IEnumerable<DataSource>
    {
        private readonly List<DataSource> sources;

        public TwainSession(TWIdentity appId)
        {
            State = (int)NTwain.State.DsmLoaded;
            sources = new List<DataSource> { new DataSource(this, "Folder scanner") };
        }

        public int State { get; internal set; }
        public DataSource CurrentSource { get; internal set; }
        public SynchronizationContext SynchronizationContext { get; set; }

        public event EventHandler<TransferReadyEventArgs> TransferReady;
        public event EventHandler<DataTransferredEventArgs> DataTransferred;
        public event EventHandler<TransferErrorEventArgs> TransferError;
        public event EventHandler SourceDisabled;

        public ReturnCode Open()
        {
            // Always succeeds here; no data source manager is loaded, so the failure a missing
            // TWAIN install would give never occurs.
            if (State < (int)NTwain.State.DsmOpened) State = (int)NTwain.State.DsmOpened;
            return ReturnCode.Success;
        }

        public ReturnCode Close()
        {
            if (CurrentSource != null) CurrentSource.Close();
            State = (int)NTwain.State.DsmLoaded;
            return ReturnCode.Success;
        }

        public void ForceStepDown(int targetState)
        {
            // Only the recorded state and current source change; no TWAIN messages are sent to
            // disable or close the source as NTwain does when stepping down.
            if (targetState < (int)NTwain.State.SourceOpened) CurrentSource = null;
            if (State > targetState) State = targetState;
        }

        internal void Raise(Action action)
        {
            if (SynchronizationContext != null) SynchronizationContext.Post(_ => action(), null);
            else action();
        }

        internal void OnTransferReady(TransferReadyEventArgs e) { TransferReady?.Invoke(this, e); }
        internal void OnDataTransferred(DataTransferredEventArgs e) { DataTransferred?.Invoke(this, e); }
        internal void OnTransferError(TransferErrorEventArgs e) { TransferError?.Invoke(this, e); }
        internal void OnSourceDisabled() { SourceDisabled?.Invoke(this, EventArgs.Empty); }

        public IEnumerator<DataSource> GetEnumerator()
        {
            return State >= (int)NTwain.State.DsmOpened ? sources.GetEnumerator() : Enumerable.Empty<DataSource>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
