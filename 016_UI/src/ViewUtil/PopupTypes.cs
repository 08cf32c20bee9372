using System;

namespace UI.ViewUtil
{
    /// <summary>
    /// Kind of popup that ModalWindowFrame hosts; it picks the title, owner and size rules.
    /// The comment after a member names the other spellings callers used for the same popup.
    /// </summary>
    public enum POPUPTYPE
    {
        DEFAULT_POPUP,                  // DEFAULT, OK, NOTICE, NOTIFY, MsgBox_OK, ASH, TwoButtons, POPUP_TYPE_YESNO, MESSAGE_ONLY, CUSTOM_CONFIRM, POPUP_COMMON_REMOVE, NOTICEDEVICESEND
        ADDPLAYLIST,                    // ADD_CONTENTS_TO_PLAYER
        PROGRAM_INFO,                   // ProgramInfo
        HELP,
        UPDATE,
        SETTING,                        // Setting, POPUPTYPE_SETTING, BOTTOMSTATUSBAR
        SERVERS_SETTING,
        SERVERS_SETTING_POPUP,
        PHOTO_SLIDE,                    // PHOTO_SLIDESHOW_SETTING, SLIDESETTING
        FILE_INFO,                      // FILEINFO, FileInfo, FileInfoItem, POPUP_INFO
        MULTI_FILE_INFO,                // MULTIFILEINFO, MultiFileInfoItem, POPUP_MULTIINFO
        DEVICE_INFO_POPUP,              // DEVICEINFO_POPUP, DEVICEINFOPOPUP, ASHDEVICEINFO, UCPopup_DEVICE_INFO
        SELECT_SENDING_DEVICE,          // POPUPTYPE_PLAY_CURRENT_ON_PLAYER
        SEND_ALLCONTENTS_TOPLAYER,      // POPUPTYPE_SEND_ALL_TO_PLAYER
        SEND_SELECTCONTENTS_TOPLAYER,   // POPUPTYPE_SEND_SELECTED_TO_PLAYER
        SEND_TODEVICE,                  // SEND_TO_DEVICE
        SEND_CONTENTS_TOPLAYERSCREEN,   // SEND_CONTENTS_TO_PLAYER
        SENDING_DEVICE,
        SHARING_FOLDER_SETTING,         // SHARFOLDERSETTING
        MY_DEVICE_SHARING_SETTING,
        NETWORK_INFOMATION,             // NetworkInfoPopup
        LIBRARY_SETTING,
        MINI_PLAYER,                    // DEFAULTBUTTONLESS
        KIES_MEDIA_FOLDER,              // POPUPTYPE_KIESDEFAULTFOLDER, SHOWKIESDEFAULTFOLDER
        SHARE_FOLDER_UPDATE,
        NETWORK_DISCONNECT,             // NetworkCheckPopup
        ALLSHARE_DOWNLOAD,              // POPUPTYPE_DOWNLOAD
        REMOTE_REQUEST,
        SHARING_SETTING_NOTICE,         // NoticePopup_SharingSetting
        ADDFILE_NOTICE,                 // DRAGDROPFILELIST
        DEVICE_CONN_WIZARD,             // DeviceConnectionWizard
    }

    /// <summary>
    /// Button group of DefaultPopupContent. NONE keeps its default, a single OK button.
    /// </summary>
    public enum POPUPOPTION
    {
        NONE,       // COMMON_POPUP
        OK,         // BTN_OK, BUTTON_OK, Yes
        YESNO,      // BLANKNOTSHOWN, BUTTON_OK_CANCEL, CHECK, OPTION_NONE: those callers test for Yes
        OKCANCEL,   // OK_CANCEL
    }

    /// <summary>
    /// Page of the main window that Helper.ChangedVisibleControlFromMainView shows; also the
    /// local player's page mode.
    /// </summary>
    public enum PAGETYPE
    {
        PLAYER,             // Player, DETAIL, CONTROL
        PLAYER_MAIN_VIEW,   // PlayerMain, MAIN, HOME, AllShare, NORMAL_PLAYER, PAGETYPE_NONE
        CONTENTSMANAGER,    // ContentsMain, CONTENTS, Contents_Manager_PAGE, PAGE_TOP
    }

    /// <summary>
    /// Topic that the help window opens at.
    /// </summary>
    public enum HELPPOPUPTYPE
    {
        BASIC,
        FAQ,
        FIREWALL_PC,
        PC_SUPPORT,
        CAMERA_SUPPORT,
        MOBILE_SUPPORT,
    }

    public enum SETTIONPOPUPMODE
    {
        MODE_EDITSERVERNAME,
    }

    /// <summary>
    /// Carries the data context of the control that raised a folder event.
    /// </summary>
    public class EventArgsEx : EventArgs
    {
        public object dataContext;
    }
}
