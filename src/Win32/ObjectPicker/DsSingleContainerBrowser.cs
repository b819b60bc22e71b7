/*
 * Wraps the native directory container browser dialog. One DsBrowseInfo struct holds every
 * setting: the constructor and the properties write into it, and ShowDialog passes it by reference
 * to DsBrowseForContainerW, which writes the chosen path back into the same struct for Path to
 * read. The root path and the password live in unmanaged memory owned by this object and are freed
 * on Dispose or finalization. While the dialog runs, the native side calls OnBffCallback, which
 * hides tree items that FilterFunc rejects and enables or disables OK through EnableOkFunc. Set
 * properties and callbacks before ShowDialog, since they are read only during that call.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Obrotro.Windows;

using Forms = System.Windows.Forms;

namespace Obrotro.Win32.ObjectPicker
{
    public class DsSingleContainerBrowser : IDialogHostComponent, IDisposable
    {
        /// <summary>
        /// Fills the struct with defaults: X500 paths with the object class returned, no owner,
        /// root, credentials or tree title, and the caption from resources. EntireDirectory and
        /// ExpandOnOpen are turned on.
        /// </summary>
        public DsSingleContainerBrowser()
        {
            // allocate space for Path
            _dsBrowseInfo.Path = new string(new char[MAX_PATH]);
            // Path and ObjectClass are preallocated to MAX_PATH (256) characters because the
            // native call writes its result into these buffers; the size fields count characters,
            // not bytes.
            _dsBrowseInfo.PathSize = MAX_PATH;


            // alocate space for Object class
            _dsBrowseInfo.ObjectClass = new string(new char[MAX_PATH]);
            _dsBrowseInfo.ObjectClassSize = MAX_PATH;

            // clear owner
            _dsBrowseInfo.DlgOwner = IntPtr.Zero;

            // return full format
            _dsBrowseInfo.Flags = Dsbi.ReturnFormat | Dsbi.ReturnObjectClass;

            _dsBrowseInfo.DlgCaption = Properties.Resources.ObjectPickerCaption;
            _dsBrowseInfo.TreeViewTitle = null;
            _dsBrowseInfo.RootPath = IntPtr.Zero;
            _dsBrowseInfo.UserName = null;
            _dsBrowseInfo.Password = IntPtr.Zero;

            _dsBrowseInfo.ReturnFormat = AdsFormat.X500;

            // set callback
            _dsBrowseInfo.Callback = OnBffCallback;

            _dsBrowseInfo.LParam = IntPtr.Zero;

            // Marshal.SizeOf measures the marshalled layout of DsBrowseInfo, and StructSize tells
            // the native side which layout it receives.
            _dsBrowseInfo.StructSize = Marshal.SizeOf(_dsBrowseInfo);

            // These go through SetFlag, so their bits are added to the ReturnFormat and
            // ReturnObjectClass flags set above instead of replacing them.
            EntireDirectory = true;
            ExpandOnOpen = true;
        }

        ~DsSingleContainerBrowser()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only unmanaged buffers are released here, so the same work is valid from both Dispose
        /// and the finalizer; each pointer is reset to zero so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_rootPathPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_rootPathPtr);
                _rootPathPtr = IntPtr.Zero;
            }
            if (_passwordPtr != IntPtr.Zero)
            {
                // The password buffer is zeroed before it is freed so the plain-text copy does not
                // remain in released memory.
                Marshal.ZeroFreeCoTaskMemUnicode(_passwordPtr);
                _passwordPtr = IntPtr.Zero;
            }
        }

        #endregion

        public bool ShowDialog(Forms.IWin32Window parent)
        {
            return ShowDialog(parent.Handle);
        }

        public bool ShowDialog(Visual parent)
        {
            // A visual inside a WPF Window uses that window's handle as the owner; otherwise the
            // handle of the HwndSource that presents it is used.
            var window = Window.GetWindow(parent);
            if (window != null)
            {
                // We can get the handle here because the window has known locations.
                return ShowDialog(new WindowInteropHelper(window).Handle);
            }

            var source = (HwndSource)PresentationSource.FromVisual(parent);
            // This might be null but that's okay because it still positions the dialog relative to (0, 0) in screen
            // coordinates.
            return ShowDialog(source == null ? IntPtr.Zero : source.Handle);
        }

        public bool ShowDialog()
        {
            return ShowDialog(IntPtr.Zero);
        }

        bool IDialogHostComponent.Show(IntPtr parentHandle)
        {
            return ShowDialog(parentHandle);
        }

        private bool ShowDialog(IntPtr parent)
        {
            // The owner handle stays in the shared struct until a later call replaces it.
            _dsBrowseInfo.DlgOwner = parent;
            // The native call writes into Path and ObjectClass and leaves each only as long as what
            // it wrote: both get a full MAX_PATH buffer again before every call.
            Path = Path;
            _dsBrowseInfo.ObjectClass = new string(new char[MAX_PATH]);

            var result = NativeMethods.DsBrowseForContainerW(ref _dsBrowseInfo);
            System.Diagnostics.Trace.WriteLine("The return code is " + result);
            // Only a return of 1 counts as success. Both 0 and -1 give false, and -1 also adds a
            // trace line.
            if (result == 0)
                return false;
            if (result == -1)
                System.Diagnostics.Trace.WriteLine("Some error happened? (DsBrowseForContainerW does not emit a meaningful error code)");
            return result == 1;
        }

        #region Public Properties

        public string Path
        {
            get
            {
                return _dsBrowseInfo.Path;
            }

            set
            {
                // The value is copied into a fresh MAX_PATH buffer so the native call always gets
                // a writable 256-character area. A null, empty or longer-than-256 value leaves the
                // buffer all null characters; a 10-character path fills slots 0 to 9 and the rest
                // stay null.
                char[] buffer = new char[MAX_PATH];
                if (!string.IsNullOrEmpty(value) && value.Length <= MAX_PATH)
                {
                    Array.Copy(value.ToCharArray(), buffer, value.Length);
                }
                _dsBrowseInfo.Path = new string(buffer);
                // PathSize is the buffer length, which is always 256, not the length of the value.
                _dsBrowseInfo.PathSize = _dsBrowseInfo.Path.Length;
            }
        }

        public string RootPath
        {
            get
            {
                if (_rootPathPtr == IntPtr.Zero)
                {
                    return null;
                }
                return Marshal.PtrToStringUni(_rootPathPtr);
            }

            set
            {
                // The previous unmanaged copy is freed before a new one is made; null stores a
                // zero pointer, which leaves the root unset in the struct.
                if (_rootPathPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(_rootPathPtr);
                }
                _rootPathPtr = value == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(value);
                _dsBrowseInfo.RootPath = _rootPathPtr;
            }
        }

        public string DlgCaption
        {
            get
            {
                return _dsBrowseInfo.DlgCaption;
            }

            set
            {
                _dsBrowseInfo.DlgCaption = value;
            }
        }

        public string TreeViewTitle
        {
            get
            {
                return _dsBrowseInfo.TreeViewTitle;
            }

            set
            {
                _dsBrowseInfo.TreeViewTitle = value;
            }
        }

        /// <summary>
        /// The native flags here are negative (NoButtons, NoLines, NoLinesAtRoot, NoRoot), so this
        /// and the next three Show properties invert the value on both get and set.
        /// </summary>
        public bool ShowButtons
        {
            get
            {
                return !GetFlag(Dsbi.NoButtons);
            }

            set
            {
                SetFlag(Dsbi.NoButtons, !value);
            }
        }

        public bool ShowLines
        {
            get
            {
                return !GetFlag(Dsbi.NoLines);
            }

            set
            {
                SetFlag(Dsbi.NoLines, !value);
            }
        }

        public bool ShowLinesAtRoot
        {
            get
            {
                return !GetFlag(Dsbi.NoLinesAtRoot);
            }

            set
            {
                SetFlag(Dsbi.NoLinesAtRoot, !value);
            }
        }

        public bool ShowRoot
        {
            get
            {
                return !GetFlag(Dsbi.NoRoot);
            }

            set
            {
                SetFlag(Dsbi.NoRoot, !value);
            }
        }

        public bool IncludeHidden
        {
            get
            {
                return GetFlag(Dsbi.IncludeHidden);
            }

            set
            {
                SetFlag(Dsbi.IncludeHidden, value);
            }
        }

        public bool ExpandOnOpen
        {
            get
            {
                return GetFlag(Dsbi.ExpandOnOpen);
            }

            set
            {
                SetFlag(Dsbi.ExpandOnOpen, value);
            }
        }

        public bool EntireDirectory
        {
            get
            {
                return GetFlag(Dsbi.EntireDirectory);
            }

            set
            {
                SetFlag(Dsbi.EntireDirectory, value);
            }
        }

        public string UserName
        {
            get
            {
                return _dsBrowseInfo.UserName;
            }

            set
            {
                _dsBrowseInfo.UserName = value;
                // Credentials are flagged as present only when the user name is non-empty, so
                // clearing the name also clears the flag.
                SetFlag(Dsbi.HasCredentials, !string.IsNullOrEmpty(value));
            }
        }

        /// <summary>
        /// Decrypts the SecureString into unmanaged memory that the native call reads during
        /// ShowDialog. The copy stays until it is replaced, cleared with null, or disposed, and any
        /// earlier copy is zeroed and freed first.
        /// </summary>
        public void SetPassword(SecureString password)
        {
            if (_passwordPtr != IntPtr.Zero)
            {
                Marshal.ZeroFreeCoTaskMemUnicode(_passwordPtr);
            }
            _passwordPtr = password == null ? IntPtr.Zero : Marshal.SecureStringToCoTaskMemUnicode(password);
            _dsBrowseInfo.Password = _passwordPtr;
        }

        public FilterCallback FilterFunc { get; set; }

        public EnableOkCallback EnableOkFunc { get; set; }

        private bool GetFlag(Dsbi flag)
        {
            // True only if every bit of flag is set, so a combined mask needs all of its bits.
            return (_dsBrowseInfo.Flags & flag) == flag;
        }

        private void SetFlag(Dsbi flag, bool value)
        {
            // Clears the bits of flag, then ORs them back only when value is true;
            // SetFlag(NoLines, true) adds NoLines and leaves every other bit as it was.
            _dsBrowseInfo.Flags = (_dsBrowseInfo.Flags & ~flag) | (value ? flag : 0);
        }
        #endregion

        #region Private called back implementations
        /// <summary>
        /// Called by the native dialog for each callback message; returning 0 leaves the message to
        /// default handling.
        /// </summary>
        private int OnBffCallback(IntPtr hWnd, uint uMsg, IntPtr lParam, IntPtr lpData)
        {
            if (uMsg == DSBM_QUERYINSERTW)
            {
                if (FilterFunc != null)
                {
                    // lParam points to the item about to be inserted into the tree. The item is
                    // copied out, and when it is hidden it is edited and written back in place.
                    var item = (DsbItem)Marshal.PtrToStructure(lParam, typeof(DsbItem));

                    var isRoot = (item.State & DSBS_ROOT) != 0;
                    // Skip 'root' item unless explicitly granted.
                    var isDomain = item.ObjectClass.IndexOf("domainDNS", StringComparison.OrdinalIgnoreCase) >= 0;

                    // Root items and items whose object class contains domainDNS are always shown
                    // without consulting FilterFunc; any other item is hidden when FilterFunc
                    // returns false.
                    if (!isRoot && !isDomain && !FilterFunc(item.AdsPath, item.DisplayName, item.ObjectClass))
                    {
                        // This code explicitly says hide it.

                        // tell Win32 that state flags are available
                        item.Mask |= DSBF_STATE;

                        // also set hidden state mask
                        item.StateMask |= DSBS_HIDDEN;

                        // hide item
                        item.State |= DSBS_HIDDEN;

                        // And return the struct.
                        Marshal.StructureToPtr(item, lParam, false);

                        // 1 means nonzero, means tell BFF this is a filtered result that should not be displayed.
                        return 1;
                    }
                }
            }

            // BFFM_SELCHANGED
            if (uMsg == BFFM_SELCHANGED && EnableOkFunc != null)
            {
                // On a selection change lParam is read as a UTF-16 string. A zero pointer gives
                // null, which becomes an empty string before EnableOkFunc sees it.
                var item = Marshal.PtrToStringUni(lParam) ?? string.Empty;
                bool toEnable = EnableOkFunc(item);

                // Handle the OK button.
                NativeMethods.SendMessage(hWnd, BFFM_ENABLEOK, toEnable ? (IntPtr)1 : IntPtr.Zero, IntPtr.Zero);
            }

            return 0;
        }
        #endregion

        #region Private data declarations
        IntPtr _rootPathPtr;
        IntPtr _passwordPtr;


        const int MAX_PATH = 256;
        const int DSBM_QUERYINSERTW = 100;
        const int BFFM_SELCHANGED = 2;
        const int WM_USER = 0x400;
        /// <summary>
        /// BFFM_ENABLEOK is 0x400 + 101 = 1125; the wParam sent with it is 1 to enable OK or 0 to
        /// disable it.
        /// </summary>
        const int BFFM_ENABLEOK = WM_USER + 101;

        const int DSBF_STATE = 0x0001;
        const int DSBS_HIDDEN = 0x0002;
        const int DSBS_ROOT = 0x0004;
        /// <summary>
        /// The single struct shared by the constructor, the properties, ShowDialog and the
        /// callback. It also holds the Callback delegate, which keeps that delegate reachable for
        /// as long as this object is.
        /// </summary>
        DsBrowseInfo            _dsBrowseInfo;
        #endregion
    }
}
