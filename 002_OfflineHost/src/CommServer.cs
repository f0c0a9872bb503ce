/*
 * Wraps a COM component created in-process from a fixed class id, plus a top-level window found by
 * title, and lets a host load, save and close its configuration file. The COM object is created
 * lazily by Connect and kept in m_server; Load, SaveAs, IsValid and Close all go through Connect
 * first. Load records the file name so that a later Save can write back to it. AttachWindow takes
 * over an existing window through NativeWindow, reparents it into the host and strips its caption,
 * and DetachWindow reverses those steps. Close also closes any window of a fixed class name,
 * whether or not one is attached.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OfflineHost
{
    /// <summary>
    /// Derives from NativeWindow so it can adopt a window it did not create; Handle stays
    /// IntPtr.Zero until AttachWindow succeeds, and Attached reads exactly that.
    /// </summary>
    public class CommServer : NativeWindow
    {
        #region Member Variables
        /// <summary>
        /// Created the first time Connect runs and then reused. Once set, it is never reset to null.
        /// </summary>
        private UnManaged.ICommSetup m_server = null;
        /// <summary>
        /// Stays null until the first Load, which sets it before calling the COM load, so it keeps
        /// the name even if that call throws; SaveAs never changes it.
        /// </summary>
        private string configFilename;
        #endregion

        #region Constructor
        public CommServer()
        {
        }
        #endregion

        #region Public Member Functions
        /// <summary>
        /// Loads the COMM Server config file with the specified
        /// filename
        /// </summary>
        /// <param name="filename">Filename to Load</param>
        /// <returns>True - successful, False - Unable to Load</returns>
        public bool Load(string filename)
        {
            try
            {
                // Connect creates the COM object on first use; false means creation failed and has
                // already been logged.
                if (!Connect())
                    return false;

                if (m_server != null)
                {
                    this.configFilename = filename;
                    m_server.Load(filename);
                }
            }
            catch (System.Exception ex)
            {
                string msg = "Unable to load '";
                msg += filename;
                msg += "'";
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, msg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save the current COMM Server configuration file
        /// as the specified filename.
        /// </summary>
        /// <param name="filename">Filename to save file as</param>
        /// <returns>True - Saved successfully, False - unable to save</returns>
        public bool SaveAs(string filename)
        {
            // Connect catches its own exceptions, so calling it outside the try is enough here; a
            // saved-as name does not become the target of later Save calls.
            if (!Connect())
                return false;

            try
            {
                if (m_server != null)
                {
                    m_server.Save(filename);
                }
            }
            catch (System.Exception ex)
            {
                string msg = "Unable to save '";
                msg += filename;
                msg += "'";
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, msg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the current file
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            try
            {
                // With no Load yet this field is null, and the Length access throws into the
                // catch, so the result is false just as for an empty name.
                if (this.configFilename.Length > 0)
                    return this.SaveAs(this.configFilename);
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Closes the COMM Server
        /// </summary>
        public void Close()
        {
            // IsValid runs Connect, so if no COM object exists yet, one is created here before
            // being checked.
            if (this.IsValid && m_server != null)
            {
                m_server.Close();
            }

            // Send message to the window to make sure the app is closed
            string className = "XpressCommServerFrame";
            // Matches a top-level window by class name with any title; SendMessage waits until
            // that window has handled WM_CLOSE.
            IntPtr hwnd = UnManaged.FindWindowEx(IntPtr.Zero, IntPtr.Zero, className, null);
            if (!hwnd.Equals(IntPtr.Zero))
            {
                UnManaged.SendMessage(hwnd, (int)UnManaged.WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Validity of the COMM Server
        /// </summary>
        public bool IsValid
        {
            get
            {
                // False when the COM object cannot be created; otherwise the answer comes from the
                // component's own IsValid.
                if (this.Connect())
                {
                    if (m_server == null)
                        return false;

                    return m_server.IsValid;
                }
                return false;
            }
        }
        #endregion

        #region Private Member functions
        private bool Connect()
        {
            try
            {
                // Creation happens once, and later calls return here with the same object.
                if (m_server != null)
                    return true;

                Guid clsid = new Guid("86BAB7CB-374C-4C8A-B1BA-AB53CF028670");
                object comServer;
                // Success is judged by the out object, not the returned status: a null object
                // leads to the log below, and an object without ICommSetup makes the cast throw
                // into the catch.
                UnManaged.CoCreateInstance(ref clsid, null, UnManaged.CLSCTX.InprocAll, ref UnManaged.IID.IUnknown, out comServer);
                m_server = (UnManaged.ICommSetup)comServer;

                if (m_server == null)
                {
                    Helper.LogException(new System.Exception("CoCreateInstance Failed"), Define.LOG_LEVEL.WARNING, "Unable to connect to COMM Server.");
                }
            }
            catch (System.Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to connect to COMM Server.");
                return false;
            }

            return (m_server != null);
        }
        #endregion

        #region Window Handling
        public bool AttachWindow(IntPtr parentHandle)
        {
            try
            {
                // A second attach is a no-op that reports success without searching again.
                if (this.Attached)
                    return true;

                // The window must already exist with exactly this title, because nothing here
                // starts it; the first match wins.
                IntPtr hwnd = UnManaged.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "Server Configuration");
                if (!hwnd.Equals(IntPtr.Zero))
                {
                    // From here on Handle refers to the found window, so Attached is true even if
                    // a later step throws.
                    this.AssignHandle(hwnd);

                    UnManaged.SetParent(this.Handle, parentHandle);

                    int style = UnManaged.GetWindowLong(Handle, UnManaged.GWL_STYLE);
                   
                    // Removing WS_CAPTION drops the title bar so the window sits inside the host;
                    // DetachWindow adds it back.
                    style &= ~UnManaged.WS_CAPTION;

                    UnManaged.SetWindowLong(this.Handle, UnManaged.GWL_STYLE, style);
                    return true;
                }

                // Reached only when no window matched; logs, then falls through to return false.
                Helper.LogException(new System.Exception(), Define.LOG_LEVEL.WARNING, "Unable to find to COMM Server window.");
            }
            catch (System.Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to attach to COMM Server window.");
                return false;

            }
            
            return false;
        }
        #endregion Window Handling
        
        #region Cleanup
        public void DetachWindow()
        {
            try
            { 
                if (this.Attached)
                {  
                    // Undoes AttachWindow: restore the caption, hide, then give the window back to
                    // the desktop before releasing the handle, so it does not reappear as a
                    // visible top-level window.
                    int style = UnManaged.GetWindowLong(Handle, UnManaged.GWL_STYLE);
                    style |= UnManaged.WS_CAPTION;
                    UnManaged.SetWindowLong(this.Handle, UnManaged.GWL_STYLE, style);

                    UnManaged.ShowWindow(Handle, UnManaged.SW_HIDE);
                    UnManaged.SetParent(this.Handle, IntPtr.Zero);
                    // After ReleaseHandle, Handle is IntPtr.Zero, so Attached turns false and a
                    // later AttachWindow searches again.
                    this.ReleaseHandle();
                    this.AssignHandle(IntPtr.Zero);
                }
            }
            catch (System.Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to detach from COMM Server window.");
            }
        }
        public bool Attached
        {
            get
            {
                return !this.Handle.Equals(IntPtr.Zero);
            }
        }
        #endregion Cleanup
   }
}
