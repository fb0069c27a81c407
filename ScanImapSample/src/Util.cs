/*
 * Keeps the sample's settings as named values under one current-user registry key, shows exception
 * messages in error boxes, and adds form helpers. EnableCloseButton grays or enables the last item
 * of a form's system menu. It records that choice per form name in a shared dictionary. A Resize
 * handler, attached on the first call for a name, re-grays the item while the recorded flag is
 * false. PopulateEnum fills a combo box with every value of an enum type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;


namespace ScanImapSample
{
	/// <summary>
	/// Summary description for Util.
	/// </summary>
	public static class Util
	{
        #region Win32 imports

        [DllImport( "User32" )]
        private static extern int RemoveMenu( IntPtr hMenu, int nPosition, int wFlags );

        [DllImport( "User32" )]
        private static extern IntPtr GetSystemMenu( IntPtr hWnd, bool bRevert );

        [DllImport( "User32" )]
        private static extern bool EnableMenuItem( IntPtr hMenu, IntPtr hMenuItem, int nEnable );

        [DllImport( "User32" )]
        private static extern IntPtr GetMenuItemID( IntPtr hMenu, int nPos );

        [DllImport( "User32" )]
        private static extern int GetMenuItemCount( IntPtr hMenu );

        private const int MF_BYCOMMAND = 0x0;
        private const int MF_ENABLED = 0x0;
        private const int MF_GRAYED = 0x1;

        #endregion

        #region Registry persistency
        /// <summary>
        /// CreateSubKey opens the key or creates it if absent. Any exception while writing is
        /// caught and ignored, so the call never throws.
        /// </summary>
        public static void SaveProperty( string keyName, object value ) {
            // Create or open the sample's settings key
            try {
                using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"SOFTWARE\ComponentPro\Samples\SampleScanImap" ) )
                    key.SetValue( keyName, value );
            }
            catch {
            }
        }

        /// <summary>
        /// Because CreateSubKey is used, a first read creates the empty key. If the value is
        /// missing or the registry throws, defaultValue is returned.
        /// </summary>
        public static object GetProperty( string keyName, object defaultValue ) {
            try {
                using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"SOFTWARE\ComponentPro\Samples\SampleScanImap" ) )
                    return key.GetValue( keyName, defaultValue );
            }
            catch {
                return defaultValue;
            }
        }
        public static object GetProperty( string keyName ) {
            return GetProperty( keyName, null );
        }
        /// <summary>
        /// The stored value is turned into text and parsed, so a stored string "42" yields 42. A
        /// missing value yields defaultValue, and text that fails to parse also yields
        /// defaultValue.
        /// </summary>
        public static int GetIntProperty( string keyName, int defaultValue ) {
            try {
                using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"SOFTWARE\ComponentPro\Samples\SampleScanImap" ) )
                    return Int32.Parse( key.GetValue( keyName, defaultValue ).ToString() );
            }
            catch {
                return defaultValue;
            }
        }
        #endregion

        public static void ShowError( Exception exc ) {
            // Only the direct inner exception's message is preferred; deeper nesting is not
            // followed.
            if ( exc.InnerException != null )
                System.Windows.Forms.MessageBox.Show( System.String.Format( "An error occurred: {0}", exc.InnerException.Message ), "Error" );
            else
                System.Windows.Forms.MessageBox.Show( System.String.Format( "An error occurred: {0}", exc.Message ), "Error" );
        }

        public static void ShowError( Exception exc, String msg ) {
            if ( exc.InnerException != null )
                System.Windows.Forms.MessageBox.Show( System.String.Format( "{0}. An error occurred: {1}", msg, exc.InnerException.Message ), "Error" );
            else
                System.Windows.Forms.MessageBox.Show( System.String.Format( "{0}. An error occurred: {1}", msg, exc.Message ), "Error" );
        }

        #region Form helpers
        /// <summary>
        /// Maps a form's Name to whether its close item should be enabled, so forms sharing a Name
        /// share one entry.
        /// </summary>
        private static Dictionary<string, bool> _closeEnabled = new Dictionary<string, bool>();
        private static void EnableCloseButtonInt( Form form, bool enable ) {
            IntPtr hMenu = GetSystemMenu( form.Handle, false );
            int menuItemCount = GetMenuItemCount( hMenu );
            // Position menuItemCount - 1 is the last system-menu item, and its command ID goes to
            // EnableMenuItem with flag 0 to enable or 1 to gray.
            IntPtr close = GetMenuItemID( hMenu, menuItemCount - 1 );
            EnableMenuItem( hMenu, close, enable ? MF_ENABLED : MF_GRAYED );
        }

        public static void EnableCloseButton( Form form, bool enable ) {
            Util.EnableCloseButtonInt( form, enable );

            // The first call for a name stores the flag and attaches the Resize handler. Later
            // calls only update the flag, so the handler is attached once per name.
            if ( !_closeEnabled.ContainsKey( form.Name ) ) {
                lock (_closeEnabled) {
                    _closeEnabled.Add( form.Name, enable );
                    form.Resize += new EventHandler( form_Resize );
                }
            }
            else {
                _closeEnabled[form.Name] = enable;
            }
        }

        private static void form_Resize( object sender, EventArgs e ) {
            Form f = (Form) sender;
            // Re-applies the grayed state after each resize while the stored flag is false;
            // nothing happens when it is true.
            if ( !_closeEnabled[f.Name] ) {
                Util.EnableCloseButtonInt( f, false );
            }
        }

        public static void PopulateEnum(Type enumType, ComboBox ddl) {
            foreach ( object a in Enum.GetValues( enumType ) ) {
                ddl.Items.Add( a );
            }
        }
        #endregion
    }
}
