namespace RC600_Editor.Resources.Languages {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RC600_Editor.Resources.Languages.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_CURRENT_VERSION {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_CURRENT_VERSION", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_HEADER {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_HEADER", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_KEY {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_KEY", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_LOCK_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_LOCK_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_LOCK_BUTTON_TOOLTIP_LOCK {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_LOCK_BUTTON_TOOLTIP_LOCK", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_LOCK_BUTTON_TOOLTIP_UNLOCK {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_LOCK_BUTTON_TOOLTIP_UNLOCK", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_PURCHASE_DATE {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_PURCHASE_DATE", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_SHOW_HIDE {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_SHOW_HIDE", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_UNLOCK_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_UNLOCK_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_LICENCE_DETAILS_USER {
            get {
                return ResourceManager.GetString("ABOUT_LICENCE_DETAILS_USER", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_BUGREPORT_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_NAV_BUGREPORT_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_BUGREPORT_TITLE {
            get {
                return ResourceManager.GetString("ABOUT_NAV_BUGREPORT_TITLE", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_CHECKFORUPDATES_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_NAV_CHECKFORUPDATES_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_CHECKFORUPDATES_TITLE {
            get {
                return ResourceManager.GetString("ABOUT_NAV_CHECKFORUPDATES_TITLE", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_FACEBOOK_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_NAV_FACEBOOK_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_FACEBOOK_TITLE {
            get {
                return ResourceManager.GetString("ABOUT_NAV_FACEBOOK_TITLE", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_HOME_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_NAV_HOME_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_HOME_TITLE {
            get {
                return ResourceManager.GetString("ABOUT_NAV_HOME_TITLE", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_WEB_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_NAV_WEB_TEXT", resourceCulture);
            }
        }
        
        internal static string ABOUT_NAV_WEB_TITLE {
            get {
                return ResourceManager.GetString("ABOUT_NAV_WEB_TITLE", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R1 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R1", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R2 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R2", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R3 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R3", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R4 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R4", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R5 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R5", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R6 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R6", resourceCulture);
            }
        }
        
        internal static string ABOUT_TEXT_R7 {
            get {
                return ResourceManager.GetString("ABOUT_TEXT_R7", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R1 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R1", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R2 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R2", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R3 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R3", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R4 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R4", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R5 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R5", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R6 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R6", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R7 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R7", resourceCulture);
            }
        }
        
        internal static string ABOUT_WARNING_R8 {
            get {
                return ResourceManager.GetString("ABOUT_WARNING_R8", resourceCulture);
            }
        }
        
        internal static string ACTIVE_DRIVE_TASK_TEXT {
            get {
                return ResourceManager.GetString("ACTIVE_DRIVE_TASK_TEXT", resourceCulture);
            }
        }
        
        internal static string ACTIVE_DRIVE_TASK_TITLE {
            get {
                return ResourceManager.GetString("ACTIVE_DRIVE_TASK_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP00_TEXT {
            get {
                return ResourceManager.GetString("ALERT_BACKUP00_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP00_TITLE {
            get {
                return ResourceManager.GetString("ALERT_BACKUP00_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP01_TEXT {
            get {
                return ResourceManager.GetString("ALERT_BACKUP01_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP01_TITLE {
            get {
                return ResourceManager.GetString("ALERT_BACKUP01_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP02_TEXT {
            get {
                return ResourceManager.GetString("ALERT_BACKUP02_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP02_TITLE {
            get {
                return ResourceManager.GetString("ALERT_BACKUP02_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP03_TEXT {
            get {
                return ResourceManager.GetString("ALERT_BACKUP03_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_BACKUP03_TITLE {
            get {
                return ResourceManager.GetString("ALERT_BACKUP03_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_BUTTON_CANCEL {
            get {
                return ResourceManager.GetString("ALERT_BUTTON_CANCEL", resourceCulture);
            }
        }
        
        internal static string ALERT_BUTTON_CLOSE {
            get {
                return ResourceManager.GetString("ALERT_BUTTON_CLOSE", resourceCulture);
            }
        }
        
        internal static string ALERT_BUTTON_NO {
            get {
                return ResourceManager.GetString("ALERT_BUTTON_NO", resourceCulture);
            }
        }
        
        internal static string ALERT_BUTTON_OK {
            get {
                return ResourceManager.GetString("ALERT_BUTTON_OK", resourceCulture);
            }
        }
        
        internal static string ALERT_BUTTON_UPDATE {
            get {
                return ResourceManager.GetString("ALERT_BUTTON_UPDATE", resourceCulture);
            }
        }
        
        internal static string ALERT_BUTTON_YES {
            get {
                return ResourceManager.GetString("ALERT_BUTTON_YES", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKFORUPDATES01_TEXT {
            get {
                return ResourceManager.GetString("ALERT_CHECKFORUPDATES01_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKFORUPDATES01_TITLE {
            get {
                return ResourceManager.GetString("ALERT_CHECKFORUPDATES01_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKFORUPDATES02_TEXT {
            get {
                return ResourceManager.GetString("ALERT_CHECKFORUPDATES02_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKFORUPDATES02_TITLE {
            get {
                return ResourceManager.GetString("ALERT_CHECKFORUPDATES02_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKUNLOCKSTATUS01_TEXT {
            get {
                return ResourceManager.GetString("ALERT_CHECKUNLOCKSTATUS01_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKUNLOCKSTATUS01_TITLE {
            get {
                return ResourceManager.GetString("ALERT_CHECKUNLOCKSTATUS01_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKUNLOCKSTATUS02_TEXT {
            get {
                return ResourceManager.GetString("ALERT_CHECKUNLOCKSTATUS02_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_CHECKUNLOCKSTATUS02_TITLE {
            get {
                return ResourceManager.GetString("ALERT_CHECKUNLOCKSTATUS02_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_CONNECT01_TEXT {
            get {
                return ResourceManager.GetString("ALERT_CONNECT01_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_CONNECT01_TITLE {
            get {
                return ResourceManager.GetString("ALERT_CONNECT01_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_CONNECT02_TEXT {
            get {
                return ResourceManager.GetString("ALERT_CONNECT02_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_CONNECT02_TITLE {
            get {
                return ResourceManager.GetString("ALERT_CONNECT02_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_SYNC_PUSH_COMPLETE_TEXT {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_SYNC_PUSH_COMPLETE_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_SYNC_PUSH_COMPLETE_TITLE {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_SYNC_PUSH_COMPLETE_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_SYNC_PUSH_TEXT {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_SYNC_PUSH_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_SYNC_PUSH_TITLE {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_SYNC_PUSH_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_UNSAVED_SELECTED_TEXT {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_UNSAVED_SELECTED_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_UNSAVED_TARGET_TEXT {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_UNSAVED_TARGET_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_UPDATE_TARGETS_TEXT {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_UPDATE_TARGETS_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_UPDATE_TARGETS_TITLE {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_UPDATE_TARGETS_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_UPDATE_TEXT {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_UPDATE_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_MEMMAN_UPDATE_TITLE {
            get {
                return ResourceManager.GetString("ALERT_MEMMAN_UPDATE_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE01_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE01_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE01_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE01_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE02_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE02_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE02_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE02_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE03_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE03_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE03_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE03_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE04_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE04_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE04_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE04_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE05_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE05_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE05_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE05_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE06_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE06_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PURCHASE06_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PURCHASE06_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_PUSH_TO_RC600_MEMORY_TEXT {
            get {
                return ResourceManager.GetString("ALERT_PUSH_TO_RC600_MEMORY_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_PUSH_TO_RC600_TITLE {
            get {
                return ResourceManager.GetString("ALERT_PUSH_TO_RC600_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_QUIT_TEXT {
            get {
                return ResourceManager.GetString("ALERT_QUIT_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_QUIT_TITLE {
            get {
                return ResourceManager.GetString("ALERT_QUIT_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_RESTORE01_TEXT {
            get {
                return ResourceManager.GetString("ALERT_RESTORE01_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_RESTORE01_TITLE {
            get {
                return ResourceManager.GetString("ALERT_RESTORE01_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_RESTORE02_TEXT {
            get {
                return ResourceManager.GetString("ALERT_RESTORE02_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_RESTORE02_TITLE {
            get {
                return ResourceManager.GetString("ALERT_RESTORE02_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_SYNC_PULL_TEXT {
            get {
                return ResourceManager.GetString("ALERT_SYNC_PULL_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_SYNC_PULL_TITLE {
            get {
                return ResourceManager.GetString("ALERT_SYNC_PULL_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_SYNC_PUSH_TEXT {
            get {
                return ResourceManager.GetString("ALERT_SYNC_PUSH_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_SYNC_PUSH_TITLE {
            get {
                return ResourceManager.GetString("ALERT_SYNC_PUSH_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_UNLICENCE_TEXT {
            get {
                return ResourceManager.GetString("ALERT_UNLICENCE_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_UNLICENCE_TITLE {
            get {
                return ResourceManager.GetString("ALERT_UNLICENCE_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_UNSAVED_CHANGES_TITLE {
            get {
                return ResourceManager.GetString("ALERT_UNSAVED_CHANGES_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_WARNING_TITLE {
            get {
                return ResourceManager.GetString("ALERT_WARNING_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_BOUNCE_TEXT {
            get {
                return ResourceManager.GetString("ALERT_WAV_BOUNCE_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_BOUNCE_TITLE {
            get {
                return ResourceManager.GetString("ALERT_WAV_BOUNCE_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_DELETE_TEXT {
            get {
                return ResourceManager.GetString("ALERT_WAV_DELETE_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_DELETE_TITLE {
            get {
                return ResourceManager.GetString("ALERT_WAV_DELETE_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_EXPORT_TEXT {
            get {
                return ResourceManager.GetString("ALERT_WAV_EXPORT_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_EXPORT_TITLE {
            get {
                return ResourceManager.GetString("ALERT_WAV_EXPORT_TITLE", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_IMPORT_TEXT {
            get {
                return ResourceManager.GetString("ALERT_WAV_IMPORT_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_PASTE_TEXT {
            get {
                return ResourceManager.GetString("ALERT_WAV_PASTE_TEXT", resourceCulture);
            }
        }
        
        internal static string ALERT_WAV_PASTE_TITLE {
            get {
                return ResourceManager.GetString("ALERT_WAV_PASTE_TITLE", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_ABOUT_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_ABOUT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_ADDINSTRUMENT_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_ADDINSTRUMENT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_BOUNCE_TRACK_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_BOUNCE_TRACK_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_BOUNCE_TRACKS_HERE_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_BOUNCE_TRACKS_HERE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_COPY_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_COPY_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_CROP_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_CROP_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_DELETE_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_DELETE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_EXPORT_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_EXPORT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_IMPORT_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_IMPORT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_LOOP_PLAYBACK_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_LOOP_PLAYBACK_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_LOOP_SELECT_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_LOOP_SELECT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_PASTE_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_PASTE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_PAUSE_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_PAUSE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_PLAY_ALL_TEXT {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_PLAY_ALL_TEXT", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_PLAY_SELECTED_TEXT {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_PLAY_SELECTED_TEXT", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_PLAY_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_PLAY_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_REFRESH_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_REFRESH_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_STOP_ALL_TEXT {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_STOP_ALL_TEXT", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_STOP_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_STOP_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_WAV_EDIT_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_WAV_EDIT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_BUTTON_WAV_INFO_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_BUTTON_WAV_INFO_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_DEMO_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_DEMO_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_LABEL {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_LABEL", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_MEMORY_LIST_PICKER_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_MEMORY_LIST_PICKER_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_MEMORY_LIST_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_MEMORY_LIST_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_TRACK_LABEL {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_TRACK_LABEL", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_TRACK_POSITION_TOOLTIP {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_TRACK_POSITION_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string AUDIOMANAGER_USE_TRACK_PLAYLEVEL_LABEL {
            get {
                return ResourceManager.GetString("AUDIOMANAGER_USE_TRACK_PLAYLEVEL_LABEL", resourceCulture);
            }
        }
        
        internal static string BUSY_INDICATOR_DEFAULT_TEXT {
            get {
                return ResourceManager.GetString("BUSY_INDICATOR_DEFAULT_TEXT", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_HEADLINE {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_HEADLINE", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_COMMUNITY_MEMBERS {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_COMMUNITY_MEMBERS", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_COMMUNITY_RESOURCES {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_COMMUNITY_RESOURCES", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_DESCRIPTION {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_DOWNLOAD {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_DOWNLOAD", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_DOWNLOADS {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_DOWNLOADS", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_MEMBER_TOTAL_DOWNLOADS {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_MEMBER_TOTAL_DOWNLOADS", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_PRICE {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_PRICE", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_PURCHASE {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_PURCHASE", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_RESOURCES {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_RESOURCES", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_URL_DEMONSTRATION {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_URL_DEMONSTRATION", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_LABEL_URL_DOWNLOAD {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_LABEL_URL_DOWNLOAD", resourceCulture);
            }
        }
        
        internal static string COMMUNITY_PAGE_STRAPLINE {
            get {
                return ResourceManager.GetString("COMMUNITY_PAGE_STRAPLINE", resourceCulture);
            }
        }
        
        internal static string CONNECTIONSTATUS_FOLDER {
            get {
                return ResourceManager.GetString("CONNECTIONSTATUS_FOLDER", resourceCulture);
            }
        }
        
        internal static string CONNECTIONSTATUS_LOOPER {
            get {
                return ResourceManager.GetString("CONNECTIONSTATUS_LOOPER", resourceCulture);
            }
        }
        
        internal static string DEMO_MODE {
            get {
                return ResourceManager.GetString("DEMO_MODE", resourceCulture);
            }
        }
        
        internal static string Dialog_LocalBackup_Message {
            get {
                return ResourceManager.GetString("Dialog_LocalBackup_Message", resourceCulture);
            }
        }
        
        internal static string Dialog_Title_Restore {
            get {
                return ResourceManager.GetString("Dialog_Title_Restore", resourceCulture);
            }
        }
        
        internal static string DOCS_OWNER_MANUAL_505 {
            get {
                return ResourceManager.GetString("DOCS_OWNER_MANUAL_505", resourceCulture);
            }
        }
        
        internal static string DOCS_OWNER_MANUAL_600 {
            get {
                return ResourceManager.GetString("DOCS_OWNER_MANUAL_600", resourceCulture);
            }
        }
        
        internal static string DOCS_PARAM_GUIDE_505 {
            get {
                return ResourceManager.GetString("DOCS_PARAM_GUIDE_505", resourceCulture);
            }
        }
        
        internal static string DOCS_PARAM_GUIDE_600 {
            get {
                return ResourceManager.GetString("DOCS_PARAM_GUIDE_600", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_BROWSE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DRUMPAD_BROWSE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_BROWSE_MIDI_DESCRIPTION {
            get {
                return ResourceManager.GetString("DRUMPAD_BROWSE_MIDI_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_BROWSE_TOOLTIP {
            get {
                return ResourceManager.GetString("DRUMPAD_BROWSE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_COPY_TRACK {
            get {
                return ResourceManager.GetString("DRUMPAD_COPY_TRACK", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_DELETE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DRUMPAD_DELETE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_DELETE_TOOLTIP {
            get {
                return ResourceManager.GetString("DRUMPAD_DELETE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_DELETE_TRACK {
            get {
                return ResourceManager.GetString("DRUMPAD_DELETE_TRACK", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_DESELECT {
            get {
                return ResourceManager.GetString("DRUMPAD_DESELECT", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_EXPORT_MIDI {
            get {
                return ResourceManager.GetString("DRUMPAD_EXPORT_MIDI", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_FILE_INFO_TOOLTIP {
            get {
                return ResourceManager.GetString("DRUMPAD_FILE_INFO_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_GROOVE_PART {
            get {
                return ResourceManager.GetString("DRUMPAD_GROOVE_PART", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_IMPORT_MIDI {
            get {
                return ResourceManager.GetString("DRUMPAD_IMPORT_MIDI", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_NEW_TRACK {
            get {
                return ResourceManager.GetString("DRUMPAD_NEW_TRACK", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_PASTE_TRACK {
            get {
                return ResourceManager.GetString("DRUMPAD_PASTE_TRACK", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_QUANTIZE {
            get {
                return ResourceManager.GetString("DRUMPAD_QUANTIZE", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_RELOAD_TRACK {
            get {
                return ResourceManager.GetString("DRUMPAD_RELOAD_TRACK", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_REMOVE_SELECTED {
            get {
                return ResourceManager.GetString("DRUMPAD_REMOVE_SELECTED", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_RENAME_TRACK {
            get {
                return ResourceManager.GetString("DRUMPAD_RENAME_TRACK", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_RHYTHM_FILE_LABEL {
            get {
                return ResourceManager.GetString("DRUMPAD_RHYTHM_FILE_LABEL", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_SAVE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DRUMPAD_SAVE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_SAVE_TOOLTIP {
            get {
                return ResourceManager.GetString("DRUMPAD_SAVE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_SHIFT_DOWN {
            get {
                return ResourceManager.GetString("DRUMPAD_SHIFT_DOWN", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_SHIFT_UP {
            get {
                return ResourceManager.GetString("DRUMPAD_SHIFT_UP", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_SYNC_PULL {
            get {
                return ResourceManager.GetString("DRUMPAD_SYNC_PULL", resourceCulture);
            }
        }
        
        internal static string DRUMPAD_SYNC_PUSH {
            get {
                return ResourceManager.GetString("DRUMPAD_SYNC_PUSH", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_AREYOUSURE {
            get {
                return ResourceManager.GetString("GENERAL_TERM_AREYOUSURE", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_BEAT {
            get {
                return ResourceManager.GetString("GENERAL_TERM_BEAT", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_BPM {
            get {
                return ResourceManager.GetString("GENERAL_TERM_BPM", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_CANCEL {
            get {
                return ResourceManager.GetString("GENERAL_TERM_CANCEL", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_CLEAR {
            get {
                return ResourceManager.GetString("GENERAL_TERM_CLEAR", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_CONFIRM {
            get {
                return ResourceManager.GetString("GENERAL_TERM_CONFIRM", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_DELETE {
            get {
                return ResourceManager.GetString("GENERAL_TERM_DELETE", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_EDIT {
            get {
                return ResourceManager.GetString("GENERAL_TERM_EDIT", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_GENRE {
            get {
                return ResourceManager.GetString("GENERAL_TERM_GENRE", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_KIT {
            get {
                return ResourceManager.GetString("GENERAL_TERM_KIT", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_MEMORY_ID {
            get {
                return ResourceManager.GetString("GENERAL_TERM_MEMORY_ID", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_MEMORY_NAME {
            get {
                return ResourceManager.GetString("GENERAL_TERM_MEMORY_NAME", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_METRONOME {
            get {
                return ResourceManager.GetString("GENERAL_TERM_METRONOME", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_MUTE {
            get {
                return ResourceManager.GetString("GENERAL_TERM_MUTE", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_PATTERN {
            get {
                return ResourceManager.GetString("GENERAL_TERM_PATTERN", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_REFRESH {
            get {
                return ResourceManager.GetString("GENERAL_TERM_REFRESH", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_RELOAD {
            get {
                return ResourceManager.GetString("GENERAL_TERM_RELOAD", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_REMOVE {
            get {
                return ResourceManager.GetString("GENERAL_TERM_REMOVE", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_SAVE {
            get {
                return ResourceManager.GetString("GENERAL_TERM_SAVE", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_SOLO {
            get {
                return ResourceManager.GetString("GENERAL_TERM_SOLO", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_VARIATION {
            get {
                return ResourceManager.GetString("GENERAL_TERM_VARIATION", resourceCulture);
            }
        }
        
        internal static string GENERAL_TERM_VELOCITY {
            get {
                return ResourceManager.GetString("GENERAL_TERM_VELOCITY", resourceCulture);
            }
        }
        
        internal static string HelloWorld {
            get {
                return ResourceManager.GetString("HelloWorld", resourceCulture);
            }
        }
        
        internal static string HOME_BROWSE_FOR_FOLDER {
            get {
                return ResourceManager.GetString("HOME_BROWSE_FOR_FOLDER", resourceCulture);
            }
        }
        
        internal static string HOME_CLICK_TO_UNLOCK {
            get {
                return ResourceManager.GetString("HOME_CLICK_TO_UNLOCK", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECT_TO_LOCATION {
            get {
                return ResourceManager.GetString("HOME_CONNECT_TO_LOCATION", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECT_TO_LOOPER {
            get {
                return ResourceManager.GetString("HOME_CONNECT_TO_LOOPER", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECTED_FOLDER_IS505_TOOLTIP {
            get {
                return ResourceManager.GetString("HOME_CONNECTED_FOLDER_IS505_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECTED_FOLDER_IS600_TOOLTIP {
            get {
                return ResourceManager.GetString("HOME_CONNECTED_FOLDER_IS600_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECTED_TO_FOLDER {
            get {
                return ResourceManager.GetString("HOME_CONNECTED_TO_FOLDER", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECTED_TO_LOOPER {
            get {
                return ResourceManager.GetString("HOME_CONNECTED_TO_LOOPER", resourceCulture);
            }
        }
        
        internal static string HOME_CONNECTION_STATUS {
            get {
                return ResourceManager.GetString("HOME_CONNECTION_STATUS", resourceCulture);
            }
        }
        
        internal static string HOME_CREATE_BACKUP {
            get {
                return ResourceManager.GetString("HOME_CREATE_BACKUP", resourceCulture);
            }
        }
        
        internal static string HOME_DISCONNECTED_R1 {
            get {
                return ResourceManager.GetString("HOME_DISCONNECTED_R1", resourceCulture);
            }
        }
        
        internal static string HOME_DISCONNECTED_R2 {
            get {
                return ResourceManager.GetString("HOME_DISCONNECTED_R2", resourceCulture);
            }
        }
        
        internal static string HOME_DISCONNECTED_R3 {
            get {
                return ResourceManager.GetString("HOME_DISCONNECTED_R3", resourceCulture);
            }
        }
        
        internal static string HOME_DISCONNECTED_R4 {
            get {
                return ResourceManager.GetString("HOME_DISCONNECTED_R4", resourceCulture);
            }
        }
        
        internal static string HOME_DISCONNECTED_R5 {
            get {
                return ResourceManager.GetString("HOME_DISCONNECTED_R5", resourceCulture);
            }
        }
        
        internal static string HOME_GENERATE_FOLDER_DOCUMENTATION {
            get {
                return ResourceManager.GetString("HOME_GENERATE_FOLDER_DOCUMENTATION", resourceCulture);
            }
        }
        
        internal static string HOME_IS_IN_DEMO_MODE {
            get {
                return ResourceManager.GetString("HOME_IS_IN_DEMO_MODE", resourceCulture);
            }
        }
        
        internal static string HOME_LOCATION_NOTES {
            get {
                return ResourceManager.GetString("HOME_LOCATION_NOTES", resourceCulture);
            }
        }
        
        internal static string HOME_LOCATION_NOTES_PLACEHOLDER {
            get {
                return ResourceManager.GetString("HOME_LOCATION_NOTES_PLACEHOLDER", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_ABOUT_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_ABOUT_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_AUDIO_EDITOR_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_AUDIO_EDITOR_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_COMMUNITY_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_COMMUNITY_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_DRUMPAD_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_DRUMPAD_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_HELP_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_HELP_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_MEMORY_EDITOR_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_MEMORY_EDITOR_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_MEMORY_MANAGER_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_MEMORY_MANAGER_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_SETLIST_MANAGER_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_SETLIST_MANAGER_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_SYSTEM_EDITOR_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_SYSTEM_EDITOR_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_WAV_STUDIO_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_WAV_STUDIO_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NAV_WHATSNEW_LABEL {
            get {
                return ResourceManager.GetString("HOME_NAV_WHATSNEW_LABEL", resourceCulture);
            }
        }
        
        internal static string HOME_NOT_CONNECTED {
            get {
                return ResourceManager.GetString("HOME_NOT_CONNECTED", resourceCulture);
            }
        }
        
        internal static string HOME_PAGE_HEADLINE {
            get {
                return ResourceManager.GetString("HOME_PAGE_HEADLINE", resourceCulture);
            }
        }
        
        internal static string HOME_PAGE_STRAPLINE {
            get {
                return ResourceManager.GetString("HOME_PAGE_STRAPLINE", resourceCulture);
            }
        }
        
        internal static string HOME_RESTORE_FROM_BACKUP {
            get {
                return ResourceManager.GetString("HOME_RESTORE_FROM_BACKUP", resourceCulture);
            }
        }
        
        internal static string HOME_SELECT_A_LOCATION {
            get {
                return ResourceManager.GetString("HOME_SELECT_A_LOCATION", resourceCulture);
            }
        }
        
        internal static string HOME_SELECT_FROM_HISTORY {
            get {
                return ResourceManager.GetString("HOME_SELECT_FROM_HISTORY", resourceCulture);
            }
        }
        
        internal static string HOME_SYNC_TO_LOOPER_AVAILABLE_TOOLTIP {
            get {
                return ResourceManager.GetString("HOME_SYNC_TO_LOOPER_AVAILABLE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string HOME_USB_CONNECT_TOOLTIP {
            get {
                return ResourceManager.GetString("HOME_USB_CONNECT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string HOME_USB_DISCONNECT_TOOLTIP {
            get {
                return ResourceManager.GetString("HOME_USB_DISCONNECT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_DUTCH {
            get {
                return ResourceManager.GetString("LANGUAGE_DUTCH", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_ENGLISH {
            get {
                return ResourceManager.GetString("LANGUAGE_ENGLISH", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_FINNISH {
            get {
                return ResourceManager.GetString("LANGUAGE_FINNISH", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_FRENCH {
            get {
                return ResourceManager.GetString("LANGUAGE_FRENCH", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_GERMAN {
            get {
                return ResourceManager.GetString("LANGUAGE_GERMAN", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_ITALIAN {
            get {
                return ResourceManager.GetString("LANGUAGE_ITALIAN", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_POLISH {
            get {
                return ResourceManager.GetString("LANGUAGE_POLISH", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_PORTUGUESE {
            get {
                return ResourceManager.GetString("LANGUAGE_PORTUGUESE", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_SPANISH {
            get {
                return ResourceManager.GetString("LANGUAGE_SPANISH", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_BUTTON_ROUTEMAP_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_BUTTON_ROUTEMAP_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_BUTTON_TASKMODE_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_BUTTON_TASKMODE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_BUTTON_XML_EDIT_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_BUTTON_XML_EDIT_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MANUAL_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MANUAL_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MANUAL_BUTTON_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MANUAL_BUTTON_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MEMORY_NAME_LABEL {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MEMORY_NAME_LABEL", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_ADD {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_ADD", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_CLEAR_ALL {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_CLEAR_ALL", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_COMPARE {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_COMPARE", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_COPY_LOCATION {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_COPY_LOCATION", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_DELETE_ALL_WAVS {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_DELETE_ALL_WAVS", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_DELETE_ALL_WAVS_DIALOG {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_DELETE_ALL_WAVS_DIALOG", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_FACTORY_RESET {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_FACTORY_RESET", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_PASTE_LOCATION {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_PASTE_LOCATION", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_REMOVE {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_REMOVE", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_RENAME {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_RENAME", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_RUN {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_RUN", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_SET_FIRST {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_SET_FIRST", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_SHIFT_DOWN {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_SHIFT_DOWN", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_SHIFT_UP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_SHIFT_UP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_SYNC_PULL {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_SYNC_PULL", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_MENU_SYNC_PUSH {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_MENU_SYNC_PUSH", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_PARAM_GUIDE_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_PARAM_GUIDE_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_PARAM_GUIDE_BUTTON_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_PARAM_GUIDE_BUTTON_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_PICK_LOCATION_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_PICK_LOCATION_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_RENAME_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_RENAME_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_REVERT_CHANGES_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_REVERT_CHANGES_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SAVE_ALL_LOCATIONS_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SAVE_ALL_LOCATIONS_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SAVE_LOCATION_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SAVE_LOCATION_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SELECTED_MEMORY_CHANGED_TO {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SELECTED_MEMORY_CHANGED_TO", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SONG_NOTES_ASSIGNNOTE_DISPLAYNAME {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SONG_NOTES_ASSIGNNOTE_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SONG_NOTES_GROUPNAME {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SONG_NOTES_GROUPNAME", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SONG_NOTES_NOTE_DISPLAYNAME {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SONG_NOTES_NOTE_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SONG_NOTES_TRACKNOTE_DISPLAYNAME {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SONG_NOTES_TRACKNOTE_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SYNC_PULL_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SYNC_PULL_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_SYNC_PUSH_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_SYNC_PUSH_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_TIME_SIGNATURE_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_TIME_SIGNATURE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYEDITOR_TRACK_DISPLAYNAME {
            get {
                return ResourceManager.GetString("MEMORYEDITOR_TRACK_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_ACTIONTARGETS_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_ACTIONTARGETS_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_EMPTY_BASKET_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_EMPTY_BASKET_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_EMPTY_BASKET_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_EMPTY_BASKET_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_RESTORE_BASKET_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_RESTORE_BASKET_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_RESTORE_BASKET_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_RESTORE_BASKET_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_SAVE_BASKET_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_SAVE_BASKET_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_SAVE_BASKET_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_SAVE_BASKET_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_SYNC_PUSH_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_SYNC_PUSH_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_TOGGLE_SELECT_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_TOGGLE_SELECT_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_UPDATE_TARGETS_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_UPDATE_TARGETS_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_BUTTON_UPDATE_TARGETS_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_BUTTON_UPDATE_TARGETS_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_COPY_ALL_SETTINGS {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_COPY_ALL_SETTINGS", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_ASSIGNS {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_ASSIGNS", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_CONTROL_PEDALS {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_CONTROL_PEDALS", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_EQ {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_EQ", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_INPUT_FX {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_INPUT_FX", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_LOOP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_LOOP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_TRACK_FX {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_TRACK_FX", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_HEADER_VALUE_BASKET_GENERAL_SETTINGS {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_HEADER_VALUE_BASKET_GENERAL_SETTINGS", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_INCLUDE_ALL_WAV_FILES {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_INCLUDE_ALL_WAV_FILES", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_INCLUDE_ASSIGN_NOTES {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_INCLUDE_ASSIGN_NOTES", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_INCLUDE_SONG_NOTES {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_INCLUDE_SONG_NOTES", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_INCLUDE_TRACK_NOTES {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_INCLUDE_TRACK_NOTES", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_INCLUDE_WAV_FILES {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_INCLUDE_WAV_FILES", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_LABEL_MASTER_TEMPO_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_LABEL_MASTER_TEMPO_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_LABEL_TARGETS_TEXT {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_LABEL_TARGETS_TEXT", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_MEMORY_LIST_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_MEMORY_LIST_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MEMORYMANAGER_PICK_LOCATION_TOOLTIP {
            get {
                return ResourceManager.GetString("MEMORYMANAGER_PICK_LOCATION_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string MENU_HELP {
            get {
                return ResourceManager.GetString("MENU_HELP", resourceCulture);
            }
        }
        
        internal static string MENU_OTHER_SCREENS {
            get {
                return ResourceManager.GetString("MENU_OTHER_SCREENS", resourceCulture);
            }
        }
        
        internal static string MENU_QUIT {
            get {
                return ResourceManager.GetString("MENU_QUIT", resourceCulture);
            }
        }
        
        internal static string MENU_SCREENS {
            get {
                return ResourceManager.GetString("MENU_SCREENS", resourceCulture);
            }
        }
        
        internal static string PAGENAME_ABOUT {
            get {
                return ResourceManager.GetString("PAGENAME_ABOUT", resourceCulture);
            }
        }
        
        internal static string PAGENAME_AUDIO_MANAGER {
            get {
                return ResourceManager.GetString("PAGENAME_AUDIO_MANAGER", resourceCulture);
            }
        }
        
        internal static string PAGENAME_COMMUNITY {
            get {
                return ResourceManager.GetString("PAGENAME_COMMUNITY", resourceCulture);
            }
        }
        
        internal static string PAGENAME_DRUMPAD {
            get {
                return ResourceManager.GetString("PAGENAME_DRUMPAD", resourceCulture);
            }
        }
        
        internal static string PAGENAME_HELP {
            get {
                return ResourceManager.GetString("PAGENAME_HELP", resourceCulture);
            }
        }
        
        internal static string PAGENAME_HOME {
            get {
                return ResourceManager.GetString("PAGENAME_HOME", resourceCulture);
            }
        }
        
        internal static string PAGENAME_LOG {
            get {
                return ResourceManager.GetString("PAGENAME_LOG", resourceCulture);
            }
        }
        
        internal static string PAGENAME_MEMORY_EDITOR {
            get {
                return ResourceManager.GetString("PAGENAME_MEMORY_EDITOR", resourceCulture);
            }
        }
        
        internal static string PAGENAME_MEMORY_MANAGER {
            get {
                return ResourceManager.GetString("PAGENAME_MEMORY_MANAGER", resourceCulture);
            }
        }
        
        internal static string PAGENAME_SETLIST_MANAGER {
            get {
                return ResourceManager.GetString("PAGENAME_SETLIST_MANAGER", resourceCulture);
            }
        }
        
        internal static string PAGENAME_SETTINGS {
            get {
                return ResourceManager.GetString("PAGENAME_SETTINGS", resourceCulture);
            }
        }
        
        internal static string PAGENAME_SYSTEM_EDITOR {
            get {
                return ResourceManager.GetString("PAGENAME_SYSTEM_EDITOR", resourceCulture);
            }
        }
        
        internal static string PAGENAME_VIDEO {
            get {
                return ResourceManager.GetString("PAGENAME_VIDEO", resourceCulture);
            }
        }
        
        internal static string PAGENAME_WAV_STUDIO {
            get {
                return ResourceManager.GetString("PAGENAME_WAV_STUDIO", resourceCulture);
            }
        }
        
        internal static string PAGENAME_WHATSNEW {
            get {
                return ResourceManager.GetString("PAGENAME_WHATSNEW", resourceCulture);
            }
        }
        
        internal static string PAGETITLE_ABOUT {
            get {
                return ResourceManager.GetString("PAGETITLE_ABOUT", resourceCulture);
            }
        }
        
        internal static string REORDER_MEMORIES_TEXT1 {
            get {
                return ResourceManager.GetString("REORDER_MEMORIES_TEXT1", resourceCulture);
            }
        }
        
        internal static string REORDER_MEMORIES_TEXT2 {
            get {
                return ResourceManager.GetString("REORDER_MEMORIES_TEXT2", resourceCulture);
            }
        }
        
        internal static string REORDER_MEMORIES_TEXT3 {
            get {
                return ResourceManager.GetString("REORDER_MEMORIES_TEXT3", resourceCulture);
            }
        }
        
        internal static string REORDER_MEMORIES_TITLE1 {
            get {
                return ResourceManager.GetString("REORDER_MEMORIES_TITLE1", resourceCulture);
            }
        }
        
        internal static string REORDER_MEMORIES_TITLE2 {
            get {
                return ResourceManager.GetString("REORDER_MEMORIES_TITLE2", resourceCulture);
            }
        }
        
        internal static string REORDER_MEMORIES_TITLE3 {
            get {
                return ResourceManager.GetString("REORDER_MEMORIES_TITLE3", resourceCulture);
            }
        }
        
        internal static string SECTIONGROUP_BUTTON_ACTION_TOOLTIP {
            get {
                return ResourceManager.GetString("SECTIONGROUP_BUTTON_ACTION_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string SETLIST_LOADED_LOGMESSAGE {
            get {
                return ResourceManager.GetString("SETLIST_LOADED_LOGMESSAGE", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_BUTTON_BROWSE_TOOLTIP {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_BUTTON_BROWSE_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_DROP_HERE_LABEL {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_DROP_HERE_LABEL", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_FOLDER_REQUIRED_LABEL {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_FOLDER_REQUIRED_LABEL", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MEMORY_LIST_TOOLTIP {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MEMORY_LIST_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_CLEAR_SELECTED {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_CLEAR_SELECTED", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_COPY_LOCATION {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_COPY_LOCATION", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_COPY_SELECTED {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_COPY_SELECTED", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_DELETE {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_DELETE", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_DELETE_ALL {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_DELETE_ALL", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_DELETE_SELECTED {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_DELETE_SELECTED", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_FACTORY_RESET {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_FACTORY_RESET", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_LOAD_SELECTED {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_LOAD_SELECTED", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_LOAD_SETLIST {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_LOAD_SETLIST", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_PASTE_LOCATION {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_PASTE_LOCATION", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_PASTE_LOCATIONS {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_PASTE_LOCATIONS", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_REINDEX_LIST {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_REINDEX_LIST", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_RENAME {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_RENAME", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SELECT_ALL {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SELECT_ALL", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SHIFT_DOWN {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SHIFT_DOWN", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SHIFT_UP {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SHIFT_UP", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SHOW_IN_AUDIO_MANAGER {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SHOW_IN_AUDIO_MANAGER", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SHOW_IN_MEMORY_EDITOR {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SHOW_IN_MEMORY_EDITOR", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SYNC_PULL {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SYNC_PULL", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_SYNC_PUSH {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_SYNC_PUSH", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_MENU_TOGGLE_SELECT {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_MENU_TOGGLE_SELECT", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_PICK_LOCATION_TOOLTIP {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_PICK_LOCATION_TOOLTIP", resourceCulture);
            }
        }
        
        internal static string SETLISTMANAGER_PLACEHOLDER_DESCRIPTION {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_PLACEHOLDER_DESCRIPTION", resourceCulture);
            }
        }

        internal static string SETLISTMANAGER_PLACEHOLDER_LOCATION {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_PLACEHOLDER_LOCATION", resourceCulture);
            }
        }

        internal static string SETLISTMANAGER_PLACEHOLDER_SETLISTNAME {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_PLACEHOLDER_SETLISTNAME", resourceCulture);
            }
        }

        internal static string SETLISTMANAGER_SETLIST_EMPTY_LABEL {
            get {
                return ResourceManager.GetString("SETLISTMANAGER_SETLIST_EMPTY_LABEL", resourceCulture);
            }
        }

        internal static string SETTINGS_ASSOCIATED_EDITOR_WAV_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_ASSOCIATED_EDITOR_WAV_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_ASSOCIATED_EDITOR_XML_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_ASSOCIATED_EDITOR_XML_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_AUTO_CONNECT_ON_START_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_AUTO_CONNECT_ON_START_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_AUTO_CONNECT_ON_START_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_AUTO_CONNECT_ON_START_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_AUTO_CONNECT_TO_LOOPER_ON_START_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_AUTO_CONNECT_TO_LOOPER_ON_START_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_AUTO_CONNECT_TO_LOOPER_ON_START_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_AUTO_CONNECT_TO_LOOPER_ON_START_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_BACKUP_LOCATION_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_BACKUP_LOCATION_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_BACKUP_LOCATION_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_BACKUP_LOCATION_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_BASKETVALUES_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_BASKETVALUES_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_CHECK_FOR_UPDATES_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_CHECK_FOR_UPDATES_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_CHECK_FOR_UPDATES_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_CHECK_FOR_UPDATES_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_DOCUMENT_BASKET_ONLY {
            get {
                return ResourceManager.GetString("SETTINGS_DOCUMENT_BASKET_ONLY", resourceCulture);
            }
        }

        internal static string SETTINGS_DOCUMENT_BASKET_ONLY_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_DOCUMENT_BASKET_ONLY_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_ENABLE_LOGGING_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_ENABLE_LOGGING_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_ENABLE_LOGGING_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_ENABLE_LOGGING_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_ASSOCIATED_EDITORS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_ASSOCIATED_EDITORS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_BASKETVALUES_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_BASKETVALUES_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_CONNECTION_SETTINGS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_CONNECTION_SETTINGS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_GENERAL_SETTINGS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_GENERAL_SETTINGS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_LOGGING_SETTINGS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_LOGGING_SETTINGS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_THEME_LANGAUGE_SETTINGS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_THEME_LANGAUGE_SETTINGS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_THEME_LANGUAGE_SETTINGS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_THEME_LANGUAGE_SETTINGS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LABEL_USER_RHYTHM_PATTERNS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_USER_RHYTHM_PATTERNS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_LOG_FOLDER_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_LOG_FOLDER_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_ON_CONNECT_GOTO_SCREEN_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_ON_CONNECT_GOTO_SCREEN_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_OPEN_LOG_FOLDER_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_OPEN_LOG_FOLDER_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_PERFORM_INTEGRITY_CHECKS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_PERFORM_INTEGRITY_CHECKS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_PERFORM_INTEGRITY_CHECKS_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_PERFORM_INTEGRITY_CHECKS_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_SELECT_EDITOR_LAST_ACTIVE_MEMORY_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_SELECT_EDITOR_LAST_ACTIVE_MEMORY_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_SELECT_EDITOR_LAST_ACTIVE_MEMORY_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_SELECT_EDITOR_LAST_ACTIVE_MEMORY_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_SELECT_LOOPER_LAST_ACTIVE_MEMORY_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_SELECT_LOOPER_LAST_ACTIVE_MEMORY_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_SELECT_LOOPER_LAST_ACTIVE_MEMORY_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_SELECT_LOOPER_LAST_ACTIVE_MEMORY_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_SHOW_VALUE_KEYS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_SHOW_VALUE_KEYS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_SHOW_VALUE_KEYS_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_SHOW_VALUE_KEYS_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_SYNC_SECTIONS_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_SYNC_SECTIONS_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_SYNC_SECTIONS_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_SYNC_SECTIONS_TOOLTIP", resourceCulture);
            }
        }

        internal static string SETTINGS_THEME_TOGGLE_LIGHT_DARK_TEXT {
            get {
                return ResourceManager.GetString("SETTINGS_THEME_TOGGLE_LIGHT_DARK_TEXT", resourceCulture);
            }
        }

        internal static string SETTINGS_USER_RHYTHM_PATTERNS_TOOLTIP {
            get {
                return ResourceManager.GetString("SETTINGS_USER_RHYTHM_PATTERNS_TOOLTIP", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_BUTTON_SAVE_TOOLTIP {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_BUTTON_SAVE_TOOLTIP", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_BUTTON_SYNC_PULL {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_BUTTON_SYNC_PULL", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_BUTTON_SYNC_PUSH {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_BUTTON_SYNC_PUSH", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_LABEL {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_LABEL", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_NOTES_PLACEHOLDER {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_NOTES_PLACEHOLDER", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_NOTES_TOOLTIP {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_NOTES_TOOLTIP", resourceCulture);
            }
        }

        internal static string SYSTEMEDITOR_VALUES_CHANGED_LABEL {
            get {
                return ResourceManager.GetString("SYSTEMEDITOR_VALUES_CHANGED_LABEL", resourceCulture);
            }
        }

        internal static string TINTCOLOR_BLACK {
            get {
                return ResourceManager.GetString("TINTCOLOR_BLACK", resourceCulture);
            }
        }

        internal static string TINTCOLOR_BLUE {
            get {
                return ResourceManager.GetString("TINTCOLOR_BLUE", resourceCulture);
            }
        }

        internal static string TINTCOLOR_GRAY {
            get {
                return ResourceManager.GetString("TINTCOLOR_GRAY", resourceCulture);
            }
        }

        internal static string TINTCOLOR_GREEN {
            get {
                return ResourceManager.GetString("TINTCOLOR_GREEN", resourceCulture);
            }
        }

        internal static string TINTCOLOR_ORANGE {
            get {
                return ResourceManager.GetString("TINTCOLOR_ORANGE", resourceCulture);
            }
        }

        internal static string TINTCOLOR_RED {
            get {
                return ResourceManager.GetString("TINTCOLOR_RED", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_BUTTON_ADD_WAV_TOOLTIP {
            get {
                return ResourceManager.GetString("WAVSTUDIO_BUTTON_ADD_WAV_TOOLTIP", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_BARS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_BARS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_BEATS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_BEATS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_BEATS_IN_BAR {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_BEATS_IN_BAR", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_IMPORT_WAV_FILE {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_IMPORT_WAV_FILE", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_OPEN_FOLDER_ON_CREATION {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_OPEN_FOLDER_ON_CREATION", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_OUTPUT_FILENAME {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_OUTPUT_FILENAME", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_OUTPUT_FOLDER {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_OUTPUT_FOLDER", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_PLAY_WAV_ON_CREATION {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_PLAY_WAV_ON_CREATION", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_REFRESH_AVAILABLE_WAVS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_REFRESH_AVAILABLE_WAVS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_LABEL_SHOW_BEATS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_LABEL_SHOW_BEATS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_ALTER_PITCH {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_ALTER_PITCH", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_BEAT_FROM {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_BEAT_FROM", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_BEAT_TO {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_BEAT_TO", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_BEATS_IN_BAR {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_BEATS_IN_BAR", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_BPM {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_BPM", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_NEW_BPM {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_NEW_BPM", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_NUM_BARS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_NUM_BARS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_NUM_BEATS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_NUM_BEATS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_SEMITONE_DOWN {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_SEMITONE_DOWN", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_SEMITONE_UP {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_SEMITONE_UP", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_SHOW_HIDE_BEATS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_SHOW_HIDE_BEATS", resourceCulture);
            }
        }

        internal static string WAVSTUDIO_TOOLTIP_SLICE_BARS {
            get {
                return ResourceManager.GetString("WAVSTUDIO_TOOLTIP_SLICE_BARS", resourceCulture);
            }
        }
    }
}
