/*
 * Turns player error codes into message text for the user. PlayerResource fills a static
 * dictionary of twelve codes on the first FindResource call, pairing each code with its name and a
 * resource message, and returns an empty ErrorResource for any other code.
 * PlayerErrors.DisplayErrorPopup builds its own text for each code instead of using that
 * dictionary. It queues a modal notice on the application dispatcher, so it can be called from any
 * thread and returns before the popup appears.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using UI.Dialogs;
using UI.ViewUtil;


namespace AllShareCore
{
    public static class PlayerResource
    {
        /// <summary>
        /// Filled once by CreateDictionary; IsCreated keeps a second fill from happening, which
        /// matters because Dictionary.Add throws on a key that is already present.
        /// </summary>
        private static Dictionary<AllShare.Media.Player.ErrorCode, ErrorResource> Dictionary = new Dictionary<AllShare.Media.Player.ErrorCode, ErrorResource>();
        private static bool IsCreated = false;
        /// <summary>
        /// Always returns true, which FindResource stores in IsCreated. The six DMR_ entries join
        /// their message and the network-status text directly with no separator, unlike
        /// DisplayErrorPopup, which puts a line break between them.
        /// </summary>
        private static bool CreateDictionary()
        { 
            Dictionary.Add(AllShare.Media.Player.ErrorCode.UNKNOWN, new ErrorResource("UNKNOWN", Common.Resources.Res.ASH_Popup_PlayFailed_UnknownProblem));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.INVALID_STATE, new ErrorResource("INVALID_STATE", Common.Resources.Res.ASH_Popup_RemotePlayFailed_INVALID_STATE));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.INVALID_MEDIA_INFO, new ErrorResource("INVALID_MEDIA_INFO", Common.Resources.Res.ASH_Popup_RemotePlayFailed_INVALID_MEDIA_INFO));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.NONE_SPEAKER, new ErrorResource("NONE_SPEAKER", Common.Resources.Res.ASH_Popup_RemotePlayFailed_NONE_SPEAKER));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.NOT_SUPPORTED_MEDIA, new ErrorResource("NOT_SUPPORTED_MEDIA", Common.Resources.Res.ASH_Popup_RemotePlayFailed_NOT_SUPPORTED_MEDIA));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.MEDIA_NOT_EXIST, new ErrorResource("MEDIA_NOT_EXIST", Common.Resources.Res.ASH_Popup_RemotePlayFailed_MEDIA_NOT_EXIST));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.DMR_SETMEDIA_ERROR, new ErrorResource("DMR_SETMEDIA_ERROR", Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_SETMEDIA_ERROR + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.DMR_PLAY_ERROR, new ErrorResource("DMR_PLAY_ERROR", Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_PLAY_ERROR + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.DMR_PAUSE_ERROR, new ErrorResource("DMR_PAUSE_ERROR", Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_PAUSE_ERROR + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.DMR_STOP_ERROR, new ErrorResource("DMR_STOP_ERROR", Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_STOP_ERROR + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.DMR_SEEK_ERROR, new ErrorResource("DMR_SEEK_ERROR", Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_SEEK_ERROR + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS));
            Dictionary.Add(AllShare.Media.Player.ErrorCode.DMR_SETVOLUME_ERROR, new ErrorResource("DMR_SETVOLUME_ERROR", Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_SETVOLUME_ERROR + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS));
            return true;
        }

        public static ErrorResource FindResource(AllShare.Media.Player.ErrorCode code)
        {
            if( IsCreated == false)
            {
                IsCreated = CreateDictionary();
            }

            if( Dictionary.ContainsKey(code) == true )
            {
                return Dictionary[code];
            }

            // Codes outside the twelve, such as SETMEDIA_ERROR or DOWNLOAD_MEDIA_ERROR, get a
            // resource with empty name and message rather than null, so callers need no null
            // check.
            return new ErrorResource("","");
        }
    }

    public static class PlayerErrors
    {
        /// <summary>
        /// BeginInvoke queues the lambda and returns at once; the popup runs on the dispatcher's
        /// thread, and ShowDialog keeps that callback waiting until the user closes it. Most cases
        /// show the title, a line break and the code's message, and most DMR_ cases add another
        /// line break and the network-status hint. Example: title "Movie" with DMR_STOP_ERROR shows
        /// Movie, then the stop-error text, then the network-status text, each on its own line.
        /// </summary>
        public static void DisplayErrorPopup(AllShare.Media.Player.ErrorCode code, string title)
        {
            // 20120315 강제종료막기 위해 try/catch문 추가   
            Application.Current.Dispatcher.BeginInvoke( new Action(
                () =>
                { 
                    // Any exception from building or showing a popup is caught and logged, so it
                    // does not propagate out of the dispatcher callback.
                    try
                    {
                        switch( code )
                        {
                            // Unlike most cases, the text leaves out the title and uses the
                            // no-sound-device message rather than the NONE_SPEAKER remote text
                            // that PlayerResource holds.
                            case AllShare.Media.Player.ErrorCode.NONE_SPEAKER:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, Common.Resources.Res.ASH_Popup_PlayFailed_NoAvailableSoundDevice, POPUPOPTION.NONE, true, new DefaultPopupContent()).ShowDialog();   //"NONE_SPEAKER":"No sound output" 
                                break;
                            // Two codes share one popup: the title, the cannot-download text and
                            // the network-status hint.
                            case AllShare.Media.Player.ErrorCode.SETMEDIA_ERROR:
                            case AllShare.Media.Player.ErrorCode.DOWNLOAD_MEDIA_ERROR:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_PlayFailed_CannotDownloadMedia + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true, new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_PAUSE_ERROR:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_PAUSE_ERROR + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true, new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_PLAY_ERROR:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_PLAY_ERROR + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_SEEK_ERROR:
                                // Shows only the seek-error text, with no title or network hint.
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_SEEK_ERROR, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_PAUSE_FAILED:
                                // DMR_PAUSE_FAILED shows the same text as DMR_PLAY_ERROR, not the
                                // pause-error text used for DMR_PAUSE_ERROR.
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_PLAY_ERROR + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_SETMEDIA_ERROR:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_SETMEDIA_ERROR + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            // No network hint here, unlike most DMR_ cases; the title is followed
                            // only by the not-allowed-to-play text.
                            case AllShare.Media.Player.ErrorCode.DMR_SET_CONTENT_TYPE_ERROR:
                                //if mime is not allowed
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_NotAllowToPlay, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_SETVOLUME_ERROR:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_SETVOLUME_ERROR + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.DMR_STOP_ERROR:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_STOP_ERROR + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            // INVALID_MEDIA_INFO, INVALID_STATE, MEDIA_NOT_EXIST,
                            // MEDIA_NOT_READABLE and the two unsupported-media codes show the
                            // title and one message line, with no network-status hint.
                            case AllShare.Media.Player.ErrorCode.INVALID_MEDIA_INFO:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_INVALID_MEDIA_INFO, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.INVALID_STATE:
                                // Uses the DMR_INVALID_STATE resource, which is a different
                                // resource from the INVALID_STATE text that PlayerResource maps to
                                // the same code.
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_DMR_INVALID_STATE, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.MEDIA_NOT_EXIST:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_RemotePlayFailed_MEDIA_NOT_EXIST, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.MEDIA_NOT_READABLE:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_CannotPlayRemoveFile, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            case AllShare.Media.Player.ErrorCode.MEDIA_NOT_SUPPORTED:
                            // MEDIA_NOT_SUPPORTED and NOT_SUPPORTED_MEDIA both map to the
                            // unknown-format message.
                            case AllShare.Media.Player.ErrorCode.NOT_SUPPORTED_MEDIA:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_CannotPlayUnknownFormat, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                break;
                            // Any other code, UNKNOWN included, gets the generic unknown-problem
                            // text. This is the only branch that logs, writing the title and the
                            // enum name of the code. The log line is written only after the dialog
                            // closes, because ShowDialog blocks first.
                            default:
                                new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, title + "\n" + Common.Resources.Res.ASH_Popup_PlayFailed_UnknownProblem, POPUPOPTION.NONE, true,  new DefaultPopupContent()).ShowDialog();
                                Common.Util.AllShareLogger.OutputDebugString("[Playback Error] " + title + ":" + code.ToString());
                                break;
                                
                        }

 
                    }
                    catch(Exception e)
                    {
                        // Only the exception message is logged, not its stack trace or the code
                        // that was being shown.
                        Common.Util.AllShareLogger.OutputDebugString("[DisplayErrorPopup Error] " + e.Message );
                    }
                }), null);
        }
    }
}
