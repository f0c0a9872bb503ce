using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace OfflineHost
{
    /// <summary>
    /// The Win32 window, heap, version and COM calls the manager makes, plus the named events it
    /// uses to talk to other managers. The imports name the Windows DLLs; on Linux the exe's
    /// config maps them to a native stand-in library with dllmap.
    /// </summary>
    public static class UnManaged
    {
        #region Window Messages
        /// <summary>
        /// Returns the same id (0xC000 - 0xFFFF) to every caller that registers the same name,
        /// or 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Posts a message without waiting. hWnd 0xFFFF (HWND_BROADCAST) posts to every top-level
        /// window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sends a message and waits until the window has handled it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public enum WM : int
        {
            CLOSE = 0x0010
        }
        #endregion

        #region Window Handling
        /// <summary>
        /// Finds a window by class name and/or title. A null string matches any.
        /// Returns IntPtr.Zero when there is no such window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        public const int SW_HIDE = 0;

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public const int GWL_STYLE = -16;
        public const int WS_CAPTION = 0x00C00000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, ref RECT lpRect, bool bErase);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);
        #endregion

        #region Events
        /// <summary>
        /// Events handed out by CreateEvent/OpenEvent, by name. They stay referenced here so the
        /// handles given to the callers stay open and the name stays known.
        /// </summary>
        private static readonly Dictionary<string, EventWaitHandle> namedEvents = new Dictionary<string, EventWaitHandle>();
        private static readonly List<EventWaitHandle> unnamedEvents = new List<EventWaitHandle>();

        /// <summary>
        /// Creates the event, or opens it when an event of that name exists already (the reset
        /// mode and state are then those of the existing event), as Win32 CreateEvent does.
        /// The handle is made by an EventWaitHandle rather than imported from kernel32, because
        /// only a runtime-made handle can be waited on in every runtime (Mono cannot wait on a
        /// handle it did not make).
        /// </summary>
        /// <returns>The event's handle, to be set as a WaitHandle's SafeWaitHandle</returns>
        public static SafeWaitHandle CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName)
        {
            lock (namedEvents)
            {
                EventWaitHandle ev = FindEvent(lpName);
                if (ev == null)
                {
                    ev = new EventWaitHandle(bInitialState, bManualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset, lpName);
                    KeepEvent(lpName, ev);
                }
                return ev.SafeWaitHandle;
            }
        }

        /// <summary>
        /// Opens an existing named event, as Win32 OpenEvent does. When there is none the handle
        /// returned is invalid (IsInvalid), as the NULL handle Win32 returns: Set or WaitOne on it
        /// throws an IOException. It holds INVALID_HANDLE_VALUE (-1), not NULL, because Mono
        /// crashes on a NULL handle instead of throwing.
        /// </summary>
        public static SafeWaitHandle OpenEvent(uint dwDesiredAccess, bool bInheritHandle, string lpName)
        {
            lock (namedEvents)
            {
                EventWaitHandle ev = FindEvent(lpName);
                if (ev == null && lpName != null && EventWaitHandle.TryOpenExisting(lpName, out ev))
                    KeepEvent(lpName, ev);
                return ev != null ? ev.SafeWaitHandle : new SafeWaitHandle(new IntPtr(-1), false);
            }
        }

        private static EventWaitHandle FindEvent(string name)
        {
            EventWaitHandle ev;
            // A caller that disposed its wait handle closed the shared handle with it.
            if (name != null && namedEvents.TryGetValue(name, out ev) && !ev.SafeWaitHandle.IsClosed)
                return ev;
            return null;
        }

        private static void KeepEvent(string name, EventWaitHandle ev)
        {
            if (name != null)
                namedEvents[name] = ev;
            else
                unnamedEvents.Add(ev);
        }
        #endregion

        #region Heap
        [DllImport("kernel32.dll", EntryPoint = "GetProcessHeap")]
        private static extern IntPtr GetProcessHeapNative();

        [DllImport("kernel32.dll", EntryPoint = "HeapAlloc")]
        private static extern IntPtr HeapAllocNative(IntPtr hHeap, uint dwFlags, UIntPtr dwBytes);

        /// <summary>
        /// The process heap's handle, as a number of pointer width (callers wrap it in an IntPtr).
        /// </summary>
        public static long GetProcessHeap()
        {
            return GetProcessHeapNative().ToInt64();
        }

        /// <summary>
        /// Allocates from a heap; the address comes back as a number of pointer width (callers
        /// wrap it in an IntPtr), 0 on failure. 0x00000008 is HEAP_ZERO_MEMORY.
        /// </summary>
        public static long HeapAlloc(IntPtr hHeap, uint dwFlags, int dwBytes)
        {
            return HeapAllocNative(hHeap, dwFlags, new UIntPtr((uint)dwBytes)).ToInt64();
        }

        /// <summary>
        /// Frees a block that HeapAlloc gave.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool HeapFree(IntPtr hHeap, uint dwFlags, IntPtr lpMem);
        #endregion

        #region File Version
        // The ANSI variants: VerQueryValue hands back the strings as ANSI text, which the callers
        // read with Marshal.PtrToStringAnsi.

        /// <summary>
        /// Size of the buffer GetFileVersionInfo needs, 0 when the file has no version resource.
        /// </summary>
        [DllImport("version.dll", CharSet = CharSet.Ansi)]
        public static extern int GetFileVersionInfoSize(string lptstrFilename, IntPtr lpdwHandle);

        [DllImport("version.dll", CharSet = CharSet.Ansi)]
        public static extern bool GetFileVersionInfo(string lptstrFilename, int dwHandle, int dwLen, IntPtr lpData);

        /// <summary>
        /// Points lplpBuffer into the block read by GetFileVersionInfo: "\" gives the
        /// VS_FIXEDFILEINFO, "\VarFileInfo\Translation" the language/code page pairs,
        /// "\StringFileInfo\040904B0\ProductName" a string. False when the path is not there.
        /// </summary>
        [DllImport("version.dll", CharSet = CharSet.Ansi)]
        public static extern bool VerQueryValue(IntPtr pBlock, string lpSubBlock, ref IntPtr lplpBuffer, ref int puLen);
        #endregion

        #region COM
        [Flags]
        public enum CLSCTX : uint
        {
            InprocServer = 0x1,
            InprocHandler = 0x2,
            InprocAll = InprocServer | InprocHandler
        }

        public static class IID
        {
            /// <summary>
            /// A field, not readonly, because it is passed by ref.
            /// </summary>
            public static Guid IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        }

        /// <summary>
        /// Creates a COM object. Returns an HRESULT; on failure ppv is null.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true)]
        public static extern int CoCreateInstance(ref Guid rclsid, [MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter, CLSCTX dwClsContext, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv);

        /// <summary>
        /// The COMM Server's setup interface. Each method returns an HRESULT; a failure
        /// is thrown as an exception (COMException).
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DE8CD04C-81B3-4B41-96FE-E46AC171EE60")]
        public interface ICommSetup
        {
            /// <summary>
            /// Loads the configuration file.
            /// </summary>
            void Load([MarshalAs(UnmanagedType.BStr)] string filename);

            /// <summary>
            /// Writes the current configuration to the file.
            /// </summary>
            void Save([MarshalAs(UnmanagedType.BStr)] string filename);

            /// <summary>
            /// Closes the current configuration.
            /// </summary>
            void Close();

            /// <summary>
            /// True while the server can take requests.
            /// </summary>
            bool IsValid { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
        }
        #endregion
    }
} // namespace OfflineHost
