namespace RALLEVEL.Launcher.Properties {
    using System;
    
    
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon CheckedIcon {
            get {
                object obj = ResourceManager.GetObject("CheckedIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon DownloadIcon {
            get {
                object obj = ResourceManager.GetObject("DownloadIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] Font_Tahoma {
            get {
                object obj = ResourceManager.GetObject("Font_Tahoma", resourceCulture);
                return ((byte[])(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_bg {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnAddLevel_bg {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnAddLevel_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnAddLevel_bg_hover {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnAddLevel_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnCancel_bg {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnCancel_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnCancel_bg_hover {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnCancel_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnRemoveLevel_bg {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnRemoveLevel_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnRemoveLevel_bg_hover {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnRemoveLevel_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnSave_bg {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnSave_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_c_btnSave_bg_hover {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_c_btnSave_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LevelrotationEditorDialog_ListBox_bg {
            get {
                object obj = ResourceManager.GetObject("LevelrotationEditorDialog_ListBox_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnConfigActionmaps_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnConfigActionmaps_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnConfigActionmaps_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnConfigActionmaps_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnDxDiag_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnDxDiag_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnDxDiag_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnDxDiag_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnExit_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnExit_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnExit_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnExit_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnLaunchRallevel_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnLaunchRallevel_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnLaunchRallevel_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnLaunchRallevel_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnLevelRotation_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnLevelRotation_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnLevelRotation_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnLevelRotation_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnProfileBackup_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnProfileBackup_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnProfileBackup_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnProfileBackup_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnProfileRestore_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnProfileRestore_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnProfileRestore_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnProfileRestore_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnServerConfig_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnServerConfig_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnServerConfig_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnServerConfig_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnServerLaunch_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnServerLaunch_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnServerLaunch_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnServerLaunch_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnTestJoystick_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnTestJoystick_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnTestJoystick_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnTestJoystick_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnVerifyBuild_bg {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnVerifyBuild_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MainForm_c_btnVerifyBuild_bg_hover {
            get {
                object obj = ResourceManager.GetObject("MainForm_c_btnVerifyBuild_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ServerConfigDialog_bg {
            get {
                object obj = ResourceManager.GetObject("ServerConfigDialog_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ServerConfigDialog_c_btnCancel_bg {
            get {
                object obj = ResourceManager.GetObject("ServerConfigDialog_c_btnCancel_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ServerConfigDialog_c_btnCancel_bg_hover {
            get {
                object obj = ResourceManager.GetObject("ServerConfigDialog_c_btnCancel_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ServerConfigDialog_c_btnSave_bg {
            get {
                object obj = ResourceManager.GetObject("ServerConfigDialog_c_btnSave_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ServerConfigDialog_c_btnSave_bg_hover {
            get {
                object obj = ResourceManager.GetObject("ServerConfigDialog_c_btnSave_bg_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap TextBox_bg {
            get {
                object obj = ResourceManager.GetObject("TextBox_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
