using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TYPEATTR = System.Runtime.InteropServices.ComTypes.TYPEATTR;
using IMPLTYPEFLAGS = System.Runtime.InteropServices.ComTypes.IMPLTYPEFLAGS;
using FUNCDESC = System.Runtime.InteropServices.ComTypes.FUNCDESC;

namespace Presentation.Helpers
{

    /// <summary>
    /// Attaches to ANY COM event source discovered by reading the coclass's TypeInfo
    /// via IProvideClassInfo (or IDispatch.GetTypeInfo) Ś equivalent to what C# does
    /// automatically at compile time, but works for COM objects created at runtime.
    ///
    /// Usage:
    ///   using var sink = new ComEventSink(comObj);
    ///   sink.Attach("OnHTMLFileCreate", handler);
    ///   sink.Attach("OnDlFileComplete", handler);
    ///
    /// Disposing detaches everything.
    /// </summary>
    internal class ComEventSink : IDisposable
    {
        // ?? IProvideClassInfo Ś get ITypeInfo for the coclass ?????????????????????

        [ComImport, Guid("00020400-0000-0000-C000-000000000046"),
         InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDispatchGetTypeInfo
        {
            /// <summary>
            /// Declared with the IDispatch IID but as an IUnknown-based interface, so the slots
            /// follow IUnknown: GetTypeInfoCount first, then the GetTypeInfo slot, called here as
            /// QueryTypeInfo.
            /// </summary>
            [PreserveSig] int GetTypeInfoCount(out int pctinfo);
            /// <summary>
            /// PreserveSig hands back the HRESULT instead of throwing, so a failing object just
            /// yields no type info and the caller checks for a nonzero value.
            /// </summary>
            [PreserveSig] int QueryTypeInfo([In] int iTInfo, [In] int lcid,
                                            out ITypeInfo ppTInfo);
        }

        [ComImport, Guid("B196B283-BAB4-101A-B69C-00AA00341D07"),
         InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IProvideClassInfo
        {
            /// <summary>
            /// Without PreserveSig, a failing HRESULT throws, and the outer catch in
            /// discoverSourceInterface turns that into "nothing discovered".
            /// </summary>
            void GetClassInfo(out ITypeInfo ppTI);
        }

        // ?? Internal state ????????????????????????????????????????????????????????

        private readonly object _comObject;
        private bool _disposed = false;
        /// <summary>
        /// Guid.Empty means no source interface was found; Attach and IsDiscovered rely on this
        /// sentinel.
        /// </summary>
        private Guid _sourceIid = Guid.Empty;

        // Maps event name ? DISPID
        private readonly Dictionary<string, int> _nameToDispId
            = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        // Handlers attached per dispid (for cleanup)
        private readonly List<AttachedEvent> _attachedEvents = new List<AttachedEvent>();

        /// <summary>
        /// Keeps the exact delegate instance passed in, because ComEventsHelper.Remove needs the
        /// same delegate to unhook it.
        /// </summary>
        private struct AttachedEvent
        {
            public int DispId;
            public Delegate Handler;
        }

        // ?? Constructor Ś discover the source interface and its events ???????????

        public ComEventSink(object comObject)
        {
            _comObject = comObject ?? throw new ArgumentNullException(nameof(comObject));
            // Discovery runs once, here. If it fails, the object is still built, and every Attach
            // call returns false.
            discoverSourceInterface();
        }

        private void discoverSourceInterface()
        {
            ITypeInfo classTypeInfo = null;

            // Get ITypeInfo for the coclass from the COM object itself
            try
            {
                // Try IProvideClassInfo first (object knows its own type info)
                if (_comObject is IProvideClassInfo provCls)
                    provCls.GetClassInfo(out classTypeInfo);

                // Only reached when IProvideClassInfo is missing or returned no info.
                if (classTypeInfo == null)
                {
                    // IDispatch.GetTypeInfo fallback
                    if (_comObject is IDispatchGetTypeInfo disp)
                    {
                        int hr = disp.QueryTypeInfo(0, 0, out classTypeInfo);
                        // On failure, drop any partial out value so the null check below returns
                        // early.
                        if (hr != 0) classTypeInfo = null;
                    }
                }

                // No type info means no events; _sourceIid stays Guid.Empty.
                if (classTypeInfo == null) return;

                // Walk the coclass attributes to find the source [default,source] interface
                IntPtr coClassAttrPtr = IntPtr.Zero;
                try
                {
                    // A TYPEATTR pointer must go back through ReleaseTypeAttr on the same
                    // ITypeInfo, which the finally block does.
                    classTypeInfo.GetTypeAttr(out coClassAttrPtr);
                    if (coClassAttrPtr == IntPtr.Zero) return;

                    TYPEATTR ca = (TYPEATTR)Marshal.PtrToStructure(coClassAttrPtr, typeof(TYPEATTR));

                    // Only the first implemented interface flagged as source is used, even if it
                    // is not marked default, because of the break below.
                    for (int i = 0; i < ca.cImplTypes; i++)
                    {
                        classTypeInfo.GetImplTypeFlags(i, out IMPLTYPEFLAGS flags);
                        if ((flags & IMPLTYPEFLAGS.IMPLTYPEFLAG_FSOURCE) != 0)
                        {
                            // Found the source interface reference
                            classTypeInfo.GetRefTypeOfImplType(i, out int hRef);
                            classTypeInfo.GetRefTypeInfo(hRef, out ITypeInfo eventIfaceInfo);

                            // Read all event dispids from the source interface
                            readEventDispIds(eventIfaceInfo);
                            break;
                        }
                    }
                }
                finally
                {
                    // Runs even on the early return at the zero-pointer check, but does nothing
                    // because the pointer is zero then.
                    if (coClassAttrPtr != IntPtr.Zero && classTypeInfo != null)
                        classTypeInfo.ReleaseTypeAttr(coClassAttrPtr);
                }
            }
            catch { }
        }

        private void readEventDispIds(ITypeInfo eventTypeInfo)
        {
            IntPtr attrPtr = IntPtr.Zero;
            try
            {
                eventTypeInfo.GetTypeAttr(out attrPtr);
                if (attrPtr == IntPtr.Zero) return;

                TYPEATTR attr = (TYPEATTR)Marshal.PtrToStructure(attrPtr, typeof(TYPEATTR));
                // _sourceIid is set before any names are read, so a later failure still leaves it
                // nonzero with a partial or empty name map.
                _sourceIid = attr.guid;

                for (int i = 0; i < attr.cFuncs; i++)
                {
                    IntPtr funcDescPtr = IntPtr.Zero;
                    try
                    {
                        // Each FUNCDESC is released inside the loop, so a throw on one entry does
                        // not leak the descriptors already read.
                        eventTypeInfo.GetFuncDesc(i, out funcDescPtr);
                        if (funcDescPtr == IntPtr.Zero) continue;

                        FUNCDESC fd = (FUNCDESC)Marshal.PtrToStructure(funcDescPtr,
                                                                       typeof(FUNCDESC));

                        eventTypeInfo.GetDocumentation(fd.memid,
                                                       out string name, out _, out _, out _);

                        // If two events share a name (compared ignoring case), the later one
                        // overwrites the earlier DISPID.
                        if (!string.IsNullOrEmpty(name))
                            _nameToDispId[name] = fd.memid;
                    }
                    finally
                    {
                        if (funcDescPtr != IntPtr.Zero)
                            eventTypeInfo.ReleaseFuncDesc(funcDescPtr);
                    }
                }
            }
            finally
            {
                if (attrPtr != IntPtr.Zero)
                    eventTypeInfo.ReleaseTypeAttr(attrPtr);
            }
        }

        // ?? Attach / Detach ???????????????????????????????????????????????????????

        /// <summary>
        /// Attach a handler to a named COM event.
        /// Returns false if the event name was not discovered from TypeInfo.
        /// </summary>
        public bool Attach(string eventName, Delegate handler)
        {
            // Both checks fail quietly and return false, so callers can try names without catching
            // exceptions.
            if (_sourceIid == Guid.Empty) return false;
            if (!_nameToDispId.TryGetValue(eventName, out int dispId)) return false;

            try
            {
                // Combine can throw for objects that do not support the connection point; that is
                // reported as false and nothing is recorded.
                ComEventsHelper.Combine(_comObject, _sourceIid, dispId, handler);
                _attachedEvents.Add(new AttachedEvent { DispId = dispId, Handler = handler });
                return true;
            }
            catch { return false; }
        }

        /// <summary>Detach all handlers attached by this sink.</summary>
        public void DetachAll()
        {
            // Each removal is tried on its own, so one failure does not stop the rest from being
            // detached.
            foreach (var ev in _attachedEvents)
            {
                try { ComEventsHelper.Remove(_comObject, _sourceIid, ev.DispId, ev.Handler); }
                catch { }
            }
            _attachedEvents.Clear();
        }

        /// <summary>The discovered source interface GUID.</summary>
        public Guid SourceInterfaceIid => _sourceIid;

        /// <summary>Whether the source interface was successfully discovered.</summary>
        public bool IsDiscovered => _sourceIid != Guid.Empty;

        /// <summary>All discovered event names and their DISPIDs.</summary>
        public IReadOnlyDictionary<string, int> DiscoveredEvents => _nameToDispId;

        // ?? Message pump helper (optional) ????????????????????????????????????????

        /// <summary>
        /// Pump the WPF Dispatcher message queue once, allowing COM events to be
        /// delivered on the UI thread. Call this periodically while waiting for events.
        /// </summary>
        public static void DoEvents()
        {
            // Outside a WPF application there is no dispatcher to pump, so this does nothing.
            if (System.Windows.Application.Current?.Dispatcher == null) return;

            var frame = new System.Windows.Threading.DispatcherFrame();
            // Queued at Background priority, which runs after higher-priority work already
            // waiting, so PushFrame handles that work and then exits.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Windows.Threading.DispatcherOperationCallback(
                    _ => { frame.Continue = false; return null; }), null);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        // ?? IDisposable ???????????????????????????????????????????????????????????

        public void Dispose()
        {
            // A second Dispose does nothing. The COM object is not released here; the caller owns
            // it.
            if (!_disposed)
            {
                DetachAll();
                _disposed = true;
            }
        }
    }
}
