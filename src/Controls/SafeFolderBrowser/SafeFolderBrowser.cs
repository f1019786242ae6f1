/*
 * Lets the user pick a folder through the Windows shell browse dialog, or through the WinForms
 * FolderBrowserDialog when running on Mono. Each boolean property reads or toggles one bit of
 * publicOptions through SetOptionField; ShowDialog ORs those bits with the fixed privateOptions to
 * form the BROWSEINFO flags. ShowDialog resolves a root item list from StartLocation and runs
 * SHBrowseForFolder with FolderCallback as the callback. It then converts the returned item list
 * to a path, stores it in directoryPath, and frees both item lists through the shell's IMalloc.
 * DirectoryPath is therefore both the preselected folder going in and the chosen folder coming
 * out. Win32API holds the COM interface, structure, constants and Shell32 imports this relies on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using SyriFen.Library;
using SyriFen.Controls.SafeFolderBrowser;

namespace SyriFen.Controls.SafeFolderBrowser {

    [ToolboxBitmapAttribute( typeof( SafeFolderBrowser ) )]
    public sealed class SafeFolderBrowser: System.ComponentModel.Component {

        /// <summary>
        /// Each value is passed as the nFolder argument to SHGetSpecialFolderLocation to pick the
        /// dialog's root; the default, Desktop, is 0.
        /// </summary>
        public enum FolderID {

            Desktop = 0,
            Printers = 4,
            MyDocuments = 5,
            Favorites = 6,
            Recent = 8,
            SendTo = 9,
            StartMenu = 11,
            MyComputer = 17,
            NetworkNeighborhood = 18,
            Templates = 21,
            MyPictures = 39,
            NetAndDialUpConnections = 49,
        }

        /// <summary>
        /// Path buffer length in characters, used both for the unmanaged display-name buffer and
        /// for the StringBuilder that receives the chosen path.
        /// </summary>
        private static readonly int MAX_PATH = 260;
        /// <summary>
        /// Bits match Shell32.BffStyles; the initial 3 sets RestrictToFilesystem and
        /// RestrictToDomain, so OnlyFilesystem starts true and ShowNetworkFolders starts false.
        /// </summary>
        private int publicOptions = 3;

        /// <summary>
        /// 64 is BffStyles.NewDialogStyle; it is always ORed into the flags, and no property can
        /// clear it.
        /// </summary>
        private readonly int privateOptions = 64;
        private FolderID startLocation;
        /// <summary>
        /// Read through LocalizationHelper from the Messages resources when each instance is
        /// created.
        /// </summary>
        private string descriptionText = LocalizationHelper.LoadString( "rs_please_select_a_folder_below", ResourceHelper.GetResourceManager() );
        private string directoryPath = string.Empty ;

        /// <summary>
        /// Sets or clears the given bits in publicOptions; mask may be any combination of BffStyles
        /// values.
        /// </summary>
        void SetOptionField ( int mask, bool turnOn ) {
            if ( turnOn )
                this.publicOptions |= mask;
            else
                this.publicOptions &= ~mask;
            return;
        }

        [
        DefaultValue( true ),
        Description( "Only return file system directories. If the user selects folders that are not part of the file system, the OK button is grayed." ),
        Category( "Navigation" )
        ]
        public bool OnlyFilesystem {
            get { return ( this.publicOptions & 1 ) != 0; }
            set { this.SetOptionField( 1, value ); }
        }

        /// <summary>
        ///     Show available folders from the domain down, default value is False
        /// </summary>
        [
        DefaultValue( false ),
        Description( "Include network folders below the domain level in the dialog box's tree view control." ),
        Category( "Navigation" )
        ]
        public bool ShowNetworkFolders {
            // Inverted: when bit 2 (RestrictToDomain) is set, network folders are hidden, so the
            // setter stores !value.
            get { return ( this.publicOptions & 2 ) == 0; }
            set { this.SetOptionField( 2, !value ); }
        }

        [
        Description( "Only return file system ancestors. An ancestor is a subfolder that is beneath the root folder in the namespace hierarchy. If the user selects an ancestor of the root folder that is not part of the file system, the OK button is grayed." ),
        Category( "Navigation" ),
        DefaultValue( false )
        ]
        public bool OnlySubfolders {
            get { return ( this.publicOptions & 8 ) != 0; }
            set { this.SetOptionField( 8, value ); }
        }

        [
        Description( "Include an edit control in the browse dialog box that allows the user to type the name of an item." ),
        DefaultValue( false )
        ]
        public bool ShowTextBox {
            get { return ( this.publicOptions & 16 ) != 0; }
            set { this.SetOptionField( 16, value ); }
        }

        [
        Description( "If the user types an invalid name into the edit box, the browse dialog box will call the application's BrowseCallbackProc with the BFFM_VALIDATEFAILED message. This flag is ignored if ShowTextBox is false." ),
        DefaultValue( false )
        ]
        public bool ValidateUserInput {
            get { return ( this.publicOptions & 32 ) != 0; }
            set { this.SetOptionField( 32, value ); }
        }

        [
        Category( "Selection Target" ),
        Description( "Only return computers. If the user selects anything other than a computer, the OK button is grayed." ),
        DefaultValue( false )
        ]
        public bool SelectComputer {
            // 4096, 8192 and 16384 are BffStyles.BrowseForComputer, BrowseForPrinter and
            // BrowseForEverything; nothing here prevents more than one of them from being set.
            get { return ( this.publicOptions & 4096 ) != 0; }
            set { this.SetOptionField( 4096, value ); }
        }

        [
        Description( "Only return printers. If the user selects anything other than a printer, the OK button is grayed." ),
        Category( "Selection Target" ),
        DefaultValue( false )
        ]
        public bool SelectPrinter {
            get { return ( this.publicOptions & 8192 ) != 0; }
            set { this.SetOptionField( 8192, value ); }
        }

        [
        Category( "Selection Target" ),
        Description( "The browse dialog box will display files as well as folders." ),
        DefaultValue( false )
        ]
        public bool SelectFiles {
            get { return ( this.publicOptions & 16384 ) != 0; }
            set { this.SetOptionField( 16384, value ); }
        }

        [
        Description( "Contains the directory path of the folder the user picked." )
        ]
        public string DirectoryPath {
            get {
                // A non-empty path is returned only after a PathDiscovery FileIOPermission demand
                // for it succeeds; an empty path is returned without any demand.
                if ( !string.IsNullOrEmpty( this.directoryPath ) )
                    new FileIOPermission( FileIOPermissionAccess.PathDiscovery, this.directoryPath ).Demand();
                return this.directoryPath;
            }
            // A path set before ShowDialog becomes the initial selection, via FolderCallback on
            // Windows or SelectedPath on Mono.
            set { this.directoryPath = value; }
        }

        /// <summary>
        ///     the root folder from where to start browsing
        /// </summary>
        [
        DefaultValue( typeof( FolderID ), "0" ),
        Description( "Location of the root folder from which to start browsing. Only the specified folder and any subfolders beneath it in the namespace hierarchy will appear in the dialog box." ),
        Category( "Navigation" )
        ]
        public FolderID StartLocation {
            get { return this.startLocation; }
            set {
                // Changing the root requires permission for all windows; a failed demand throws
                // before the field is changed.
                new UIPermission( UIPermissionWindow.AllWindows ).Demand();
                this.startLocation = value;
            }
        }

        [
        Description( "Description to be displayed above the folders tree view. It can provide instructions for selecting a folder." ),
        DefaultValue( "Please select a folder below:" )
        ]
        public string Description {
            get { return this.descriptionText; }
            set {
                new UIPermission( UIPermissionWindow.AllWindows ).Demand();
                this.descriptionText = ( value == null ) ? string.Empty : value;
            }
        }

        // return a ref to the shells OLE memory manager.
        private static Win32API.IMalloc GetSHMalloc ( ) {
            // Returns the shell's allocator, which is the one that must release item lists handed
            // out by SHGetSpecialFolderLocation and SHBrowseForFolder.
            Win32API.IMalloc malloc;
            Win32API.Shell32.SHGetMalloc( out malloc );
            return malloc;
        }


        public DialogResult ShowDialog ( )
        {
            // With no owner, the dialog is parented to the window returned by
            // Win32Utility.GetActiveWindow.
            return this.ShowDialog( null );
        }

        // the callback, used to set the selected path

        public int FolderCallback(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr lpData )
        {
            uint message = uMsg;
            // Only message 1 (Shell32.BFFM_INITIALIZED) is acted on; the method returns 1 in every
            // case.
            if ( message != 1u )
                return 1;
            // Sends 1130, the value of Shell32.BFFM_SETEXPANDED (WM_USER + 106), with wParam 1 and
            // the stored path, once the dialog has finished initializing.
            if ( this.directoryPath != null && this.directoryPath.Length != 0 )
                Win32Utility.SendMessage( hwnd, 1130u, (IntPtr)1u, directoryPath );
            return 1;
        }


        public DialogResult ShowDialog ( IWin32Window owner ) {
            // Mono has no shell (Shell32.DLL) to browse with; its own folder dialog picks the folder.
            if ( Type.GetType( "Mono.Runtime" ) != null ) {
                using ( var dialog = new FolderBrowserDialog() ) {
                    dialog.Description = this.descriptionText;
                    dialog.SelectedPath = this.directoryPath;
                    // Any result other than OK maps to Cancel and leaves directoryPath unchanged.
                    if ( dialog.ShowDialog( owner ) != DialogResult.OK )
                        return DialogResult.Cancel;
                    this.directoryPath = dialog.SelectedPath;
                    return DialogResult.OK;
                }
            }
            IntPtr root;
            IntPtr ownerHandle = owner == null ? Win32Utility.GetActiveWindow() : owner.Handle;
            Win32API.Shell32.SHGetSpecialFolderLocation( ownerHandle, (int)this.startLocation, out root );
            // A zero root means the start folder could not be resolved; the method cancels before
            // anything is allocated, so the finally block is not reached.
            if ( root == IntPtr.Zero )
                return DialogResult.Cancel;
            int dwFlags = this.publicOptions | this.privateOptions;
            // Always true, because privateOptions holds bit 64; the new dialog style needs OLE
            // initialized on the thread, which OleRequired ensures.
            if ( ( dwFlags & 64 ) != 0 )
                System.Windows.Forms.Application.OleRequired();
            // Declared outside the try so the finally block can tell whether the dialog returned
            // an item list that must be freed.
            IntPtr selectedPidl = IntPtr.Zero;
            try {
                var bi = new Win32API.Shell32.BROWSEINFO();
                // MAX_PATH characters of the system character size are allocated; the
                // buffer is freed right after the call.
                IntPtr pszDisplayName = Marshal.AllocHGlobal( SafeFolderBrowser.MAX_PATH * Marshal.SystemDefaultCharSize );
                bi.pidlRoot = root;
                bi.hwndOwner = ownerHandle;
                bi.pszDisplayName = pszDisplayName;
                bi.lpszTitle = this.descriptionText;
                bi.ulFlags = dwFlags;
                // Gives the dialog FolderCallback, which preselects directoryPath when the dialog
                // initializes.
                bi.lpfn = new Win32API.Shell32.BFFCALLBACK( FolderCallback );
                // Blocks until the user closes the dialog; a zero result means the user cancelled.
                selectedPidl = Win32API.Shell32.SHBrowseForFolder( ref bi );
                Marshal.FreeHGlobal( pszDisplayName );
                if ( selectedPidl == IntPtr.Zero )
                    return DialogResult.Cancel;
                var lpBuffer = new StringBuilder( SafeFolderBrowser.MAX_PATH );
                // A zero result means the item has no file system path, such as a printer or a
                // computer; the method then reports Cancel and directoryPath keeps its old value.
                if ( Win32API.Shell32.SHGetPathFromIDList( selectedPidl, lpBuffer ) == 0 )
                    return DialogResult.Cancel;
                this.directoryPath = lpBuffer.ToString();
            }
            finally {
                // Runs on every exit after the root was obtained, including the early Cancel
                // returns, so the root and any selected item list are released through the shell
                // allocator.
                Win32API.IMalloc malloc = SafeFolderBrowser.GetSHMalloc();
                malloc.Free( root );
                if ( selectedPidl != IntPtr.Zero )
                    malloc.Free( selectedPidl );
            }
            return DialogResult.OK;
        }
    }
}

namespace SyriFen.Controls.SafeFolderBrowser {

    /// <summary>
    /// Interop declarations for the shell browse dialog: the COM allocator interface, the
    /// BROWSEINFO structure, message and style constants, and Shell32 entry points.
    /// </summary>
    internal class Win32API {

        /// <summary>
        /// COM IMalloc, declared with PreserveSig so each method returns its native value instead
        /// of raising exceptions for failure codes.
        /// </summary>
        [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
        [Guid( "00000002-0000-0000-C000-000000000046" )]
        public interface IMalloc {

            [MethodImpl( MethodImplOptions.PreserveSig )]
            IntPtr Alloc( [In] int cb );

            [MethodImpl( MethodImplOptions.PreserveSig )]
            IntPtr Realloc( [In] IntPtr pv, [In] int cb );

            [MethodImpl( MethodImplOptions.PreserveSig )]
            void Free( [In] IntPtr pv );

            [MethodImpl( MethodImplOptions.PreserveSig )]
            int GetSize( [In] IntPtr pv );

            [MethodImpl( MethodImplOptions.PreserveSig )]
            int DidAlloc( IntPtr pv );

            [MethodImpl( MethodImplOptions.PreserveSig )]
            void HeapMinimize();
        }

        public class Shell32 {
            public const int BFFM_INITIALIZED = 1;
            public const int BFFM_SELCHANGED = 2;
            public const int BFFM_VALIDATEFAILEDA = 3;
            public const int BFFM_VALIDATEFAILEDW = 4;
            public const int BFFM_IUNKNOWN = 5;
            public const int WM_USER = 1024;
            public const int BFFM_SETSELECTIONA = WM_USER + 102;
            public const int BFFM_SETSELECTIONW = WM_USER + 103;
            public const int BFFM_SETEXPANDED = WM_USER + 106;

            /// <summary>
            /// Signature of the dialog callback; SafeFolderBrowser.FolderCallback matches it.
            /// </summary>
            public delegate int BFFCALLBACK( IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr lpData );

            /// <summary>
            /// Field order and sequential layout must match the native BROWSEINFO; lpszTitle is
            /// marshaled as a platform-dependent string pointer.
            /// </summary>
            [StructLayout( LayoutKind.Sequential, Pack = 8 )]
            public struct BROWSEINFO
            {
                public IntPtr hwndOwner;
                public IntPtr pidlRoot;
                public IntPtr pszDisplayName;
                [MarshalAs( UnmanagedType.LPTStr )]
                public string lpszTitle;
                public int ulFlags;
                [MarshalAs( UnmanagedType.FunctionPtr )]
                public BFFCALLBACK lpfn;
                public IntPtr lParam;
                public int iImage;
            }

            /// <summary>
            /// Flag values that publicOptions and privateOptions use as raw numbers.
            /// </summary>
            [Flags]
            public enum BffStyles {

                RestrictToFilesystem = 1,
                RestrictToDomain = 2,
                RestrictToSubfolders = 8,
                ShowTextBox = 16,
                ValidateSelection = 32,
                NewDialogStyle = 64,
                BrowseForComputer = 4096,
                BrowseForPrinter = 8192,
                BrowseForEverything = 16384,
            }

            [DllImport( "Shell32.DLL" )]
            public static extern int SHGetMalloc( out Win32API.IMalloc ppMalloc );

            [DllImport( "Shell32.DLL" )]
            public static extern int SHGetSpecialFolderLocation( IntPtr hwndOwner, int nFolder, out IntPtr ppidl );

            /// <summary>
            /// CharSet.Auto selects the wide or ANSI entry point, so the StringBuilder is filled in
            /// the platform's character set.
            /// </summary>
            [DllImport( "Shell32.DLL", CharSet = CharSet.Auto )]
            public static extern int SHGetPathFromIDList( IntPtr pidl, StringBuilder Path );

            [DllImport( "Shell32.DLL", CharSet = CharSet.Auto )]
            public static extern IntPtr SHBrowseForFolder( ref BROWSEINFO bi );
        }
    }
}
