/*
 * Code-behind for a contents list control, with the value converters and the base list-item view
 * model it uses. Three dependency properties are bound to same-named properties of the
 * DataContext, and any change runs ViewUpdateShareFolderLoading, as do file-scan state events.
 * That method shows or hides the shared-folder scanning panel and enables or disables the
 * sharing-folder buttons. The sharing-folder button opens a modal popup over a clone of the share
 * settings. Add and delete events store the edited model in settingModelTemp, which the confirm
 * handler then writes back before reloading main library content. The converters derive
 * visibility, guide text and row height from the current list type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AllShareContents.ViewModel;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore.Util;
using Common.Resources;
using UI.Dialogs;
using UI.ViewUtil;
using Common.Util;
using AllShareSetting.SettingViewModels;
using UI.Controls;
using AllShareCore.Models.Setting;
using AllShareContents.ViewModel.ContentsListViewModels;

namespace AllShareContents.View
{
    /// <summary>
    /// ContentsList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ContentsList : UserControl
    {
        /// <summary>
        /// Defaults to true; unlike the other three properties it has no change callback and is not
        /// bound in the constructor, so it only changes when set from outside.
        /// </summary>
        public static readonly DependencyProperty
            IsContentsManagerProperty = DependencyProperty.Register("IsContentsManager", typeof(bool), typeof(ContentsList), new PropertyMetadata(true));
        
        public bool IsContentsManager
        {
            get
            {
                return (bool)GetValue(IsContentsManagerProperty);
            }
            set
            {
                SetValue(IsContentsManagerProperty, value);
            }
        }

        /// <summary>
        /// Bound to the DataContext's IsMyDMS in the constructor; a change refreshes the scanning
        /// panel through OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsMyDMSProperty = DependencyProperty.Register("IsMyDMS", typeof(bool), typeof(ContentsList)
            , new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));

        public bool IsMyDMS
        {
            get
            {
                return (bool)GetValue(IsMyDMSProperty);
            }
            set
            {
                SetValue(IsMyDMSProperty, value);
            }
        }

        /// <summary>
        /// Bound to the DataContext's CurrnetListType; the shared callback makes every list-type
        /// switch re-evaluate the scanning panel and button states.
        /// </summary>
        public static readonly DependencyProperty CurrnetListTypeProperty = DependencyProperty.Register("CurrnetListType"
            , typeof(EContentsListType), typeof(ContentsList)
            , new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));

        public EContentsListType CurrnetListType
        {
            get
            {
                return (EContentsListType)GetValue(CurrnetListTypeProperty);
            }
            set
            {
                SetValue(CurrnetListTypeProperty, value);
            }
        }

        /// <summary>
        /// Bound to the DataContext's StatusDisplayText; the control does not read this value
        /// itself, so the binding acts only as a trigger for ViewUpdateShareFolderLoading whenever
        /// the status text changes.
        /// </summary>
        public static readonly DependencyProperty StatusDisplayTextProperty = DependencyProperty.Register("StatusDisplayText"
            , typeof(string), typeof(ContentsList), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));

        public string StatusDisplayText
        {
            get
            {
                return (string)GetValue(StatusDisplayTextProperty);
            }
            set
            {
                SetValue(StatusDisplayTextProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback for IsMyDMS, CurrnetListType and StatusDisplayText. A null new
        /// value is ignored, which in practice only happens for StatusDisplayText, because boxed
        /// bool and enum values are never null.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }

            ContentsList list = depObj as ContentsList;
            if (list == null)
            {
                return;
            }

            list.ViewUpdateShareFolderLoading();
        }

        #region Event Handler Mode Changed

        /// <summary>
        /// Backing delegate for the explicit OnModeChanged accessors; subscribers are combined here
        /// and invoked by ui_ucMediaList_OnModeChanged.
        /// </summary>
        private EventHandler OnModeChangedHandler;

        public event EventHandler OnModeChanged
        {
            add
            {
                OnModeChangedHandler += value;
            }
            remove
            {
                OnModeChangedHandler -= value;
            }
        }

        /// <summary>
        /// Forwards the inner media list's mode change to this control's subscribers, passing the
        /// original sender through unchanged.
        /// </summary>
        private void ui_ucMediaList_OnModeChanged(object sender, EventArgs e)
        {
            if (OnModeChangedHandler != null)
            {
                OnModeChangedHandler(sender, e);
            }
        }

        /// <summary>
        /// Toggles the inner media list between text mode and the other mode by passing the inverse
        /// of its current state.
        /// </summary>
        public void ChangeMode()
        {
            this.ui_ucMediaList.ChangeMode(!this.ui_ucMediaList.IsCurrentModeText);
        }

        public void ChangeMode(bool isCurrentModeText)
        {
            this.ui_ucMediaList.ChangeMode(isCurrentModeText);
        }
        #endregion

        /// <summary>
        /// The bindings below set only a path, so they resolve against whatever DataContext this
        /// control inherits or is given.
        /// </summary>
        public ContentsList()
        {
            this.InitializeComponent();

            // Adds the shared command binding that opens the library setting popup.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_OpenLibrarySettingPopup);

            this.SetBinding(ContentsList.IsMyDMSProperty
                , new Binding("IsMyDMS"));

            this.SetBinding(ContentsList.CurrnetListTypeProperty
                , new Binding("CurrnetListType"));

            this.SetBinding(ContentsList.StatusDisplayTextProperty
                , new Binding("StatusDisplayText"));

            // Subscription to the scan-state event is deferred to the first Loaded event rather
            // than done here.
            this.Loaded += new RoutedEventHandler(ContentsList_Loaded);
        }

        /// <summary>
        /// Holds the open sharing-folder modal window between opening it and the confirm or cancel
        /// handler closing it; reset to null after closing.
        /// </summary>
        private ModalWindowFrame popup;
        /// <summary>
        /// Edited share settings; stays null until an add or delete event fires, which the confirm
        /// handler uses to decide whether to apply anything.
        /// </summary>
        SettingShareModel settingModelTemp;

        /// <summary>
        /// Opens the sharing-folder setting popup. It does nothing until a local DMS exists and the
        /// file scan has completed, so the settings cannot be edited mid-scan.
        /// </summary>
        private void ui_buttonSharingFolderSetting_Click(object sender, RoutedEventArgs e)
        {
            DMSElementModel myPC = ContentsMainModel.Instance.GetLocalDMS();
            if (myPC == null || !MyDMSServiceHelper.Instance.IsFileScanCompleted)
                return;

            // Clears edits left over from an earlier popup so a confirm without new changes does
            // not re-apply them.
            settingModelTemp = null;

            // Works on a clone of the live share settings, so edits are not applied until confirm
            // copies settingModelTemp back.
            SettingShareModel shareTemp = (SettingShareModel)PlayerMainModel.Instance.SettingInfo.Share.Clone();
            SettingMyPCShareViewModel sharevm = new SettingMyPCShareViewModel(shareTemp);
            SharingFolderSettingPopup pop = new SharingFolderSettingPopup();

            ControlFolderSharing control = pop.FindName("ui_ControlFolderSharing") as ControlFolderSharing;
            if (control != null)
            {
                if (pop.FindName("ui_buttonConfirm") is Button)
                {
                    ((Button)pop.FindName("ui_buttonConfirm")).Click
                        += new RoutedEventHandler(ui_buttonConfirm_Click);
                }

                if (pop.FindName("ui_buttonConfirm") is Button)
                {
                    ((Button)pop.FindName("ui_buttonNo")).Click
                        += new RoutedEventHandler(ui_buttonNo_Click);
                }

                // The add and delete handlers expect to get the ControlFolderSharing back from the
                // event's dataContext, and they return early without it.
                control.dataContext = control;
                control.AddFolderEvent += new ControlFolderSharing.SelectFolderDelegate(ui_controlFolderSharing_AddFolderEvent);
                control.DeleteFolderEvent += new ControlFolderSharing.SelectFolderDelegate(ui_controlFolderSharing_DeleteFolderEvent);

                control.AddFolderEvent += new ControlFolderSharing.SelectFolderDelegate(controlFolder_AddFolderEvent);
                // ShowDialog blocks until the confirm or no handler closes the frame through
                // PopupHelper.
                popup = new ModalWindowFrame(POPUPTYPE.SHARING_FOLDER_SETTING, sharevm, pop);             
                popup.ShowDialog();
            }
        }

        private void controlFolder_AddFolderEvent(object sender, EventArgsEx e)
        {
        }

        /// <summary>
        /// Applies edits only if an add or delete set settingModelTemp, and restarts the scan in
        /// that case. After closing the popup it reloads the library when the share folder changed.
        /// Any exception is logged and swallowed, so the popup may stay open if the failure comes
        /// before Close.
        /// </summary>
        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (settingModelTemp != null)
                {
                    PlayerMainModel.Instance.SettingInfo.Share = this.settingModelTemp;                    
                    PlayerMainModel.Instance.SettingInfo.StartScan();
                }

                PopupHelper.Close(popup, MessageBoxResult.OK);
                popup = null;

                // Checked on the settings now in place, whether those are the applied edits or the
                // untouched originals.
                if (PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged)
                {
                    EContentsListType cur = ContentsMainModel.Instance.CurrnetListType;
                    // Only the three main library types are reloaded in contents mode; other list
                    // types just get the panel refresh below.
                    if (ContentsMainModel.Instance.IsContentsMode)
                    {
                        switch (cur)
                        {
                            case EContentsListType.MainVideo:
                            case EContentsListType.MainPhoto:
                            case EContentsListType.MainAudio:
                                ContentsMainModel.Instance.CMD_LoadMainLiraryContents(cur);
                                break;
                        }
                    }

                    this.ViewUpdateShareFolderLoading();
                }
            }
            catch (Exception err)
            {
                AllShareLogger.OutputDebugString(err.ToString());
            }
        }

        /// <summary>
        /// Cancels the popup without touching settingModelTemp or the live settings.
        /// </summary>
        private void ui_buttonNo_Click(object sender, RoutedEventArgs e)
        {
            PopupHelper.Close(popup, MessageBoxResult.Cancel);
            popup = null;
        }

        /// <summary>
        /// The sender carries the folder path as a string. The handler takes the view model's
        /// temporary share model, removes the folder from it, and keeps that model in
        /// settingModelTemp for confirm to apply.
        /// </summary>
        private void ui_controlFolderSharing_DeleteFolderEvent(object sender, EventArgsEx e)
        {
            ControlFolderSharing control = e.dataContext as ControlFolderSharing;
            if (control == null)
                return;

            SettingMyPCShareViewModel shareVM
                    = control.DataContext as SettingMyPCShareViewModel;
            if (shareVM == null)
            {
                return;
            }

            settingModelTemp = shareVM.SettingShareTemp;
            settingModelTemp.RemoveSharedFolder((string)sender);
        }

        /// <summary>
        /// Mirror of the delete handler: it adds the path given as sender to the view model's
        /// temporary share model and remembers that model for confirm.
        /// </summary>
        private void ui_controlFolderSharing_AddFolderEvent(object sender, EventArgsEx e)
        {
            ControlFolderSharing control = e.dataContext as ControlFolderSharing;
            if (control == null)
                return;

            SettingMyPCShareViewModel shareVM
                    = control.DataContext as SettingMyPCShareViewModel;
            if (shareVM == null)
            {
                return;
            }

            settingModelTemp = shareVM.SettingShareTemp;
            settingModelTemp.AddSharedFolder((string)sender);
        }

        /// <summary>
        /// Unhooks itself first so repeated Loaded events (for example after re-parenting) do not
        /// subscribe to the scan-state event more than once.
        /// </summary>
        private void ContentsList_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(ContentsList_Loaded);

            MyDMSServiceHelper.Instance.FileScanStateChanged
                += new MyDMSServiceHelper.OnPropertyChanged(this.OnPropertyChanged);
        }

        /// <summary>
        /// Instance overload distinct from the static dependency-property callback; it reacts only
        /// to the IsFileScanCompleted notification and ignores other property names.
        /// </summary>
        private void OnPropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "IsFileScanCompleted")
            {
                ViewUpdateShareFolderLoading();
            }
        }

        private void ui_textBlockWebsite_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                string url = (sender as TextBlock).Text;
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    Uri.TryCreate("http://" + url, UriKind.Absolute, out uri);
                }

                if (uri == null || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }

                // Passes the normalised absolute URI to explorer.exe through the shell.
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "explorer.exe";
                process.StartInfo.Arguments = uri.AbsoluteUri;
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch
            {                
            }
        }

        /// <summary>
        /// Hides the scanning panel and re-enables the sharing-folder buttons on this control and
        /// on the device library of the enclosing ContentsMainView.
        /// </summary>
        private void ListUpdateProcessPanel_CloseButtonClick(object sender, EventArgs e)
        {
            this.ui_panelShareFolderUpdate.Visibility = System.Windows.Visibility.Collapsed;
            this.ui_buttonSharingFolderSetting.IsEnabled = true;
            ContentsMainView view = Helper.FindByParentType(this, typeof(ContentsMainView)) as ContentsMainView;
            if (view != null)
            {
                view.ui_Libary.uc_deviceLibrary.SetShareFolderButton(true);
            }
        }

        /// <summary>
        /// Disables the close button as soon as it is clicked; the IsVisibleChanged handler below
        /// re-enables it the next time it becomes visible.
        /// </summary>
        private void ui_ucListUpdateProcessPanel_CloseButtonClick(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }
        }

        /// <summary>
        /// NewValue is the boxed bool from IsVisibleChanged, so its lowered string is "true" only
        /// when the button becomes visible.
        /// </summary>
        private void ui_ucListUpdateProcessPanel_CloseButtonIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null && e.NewValue.ToString().ToLower() == "true")
            {
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Central refresh run on property changes, scan-state changes and share confirm. It reads
        /// the mode flags from the ContentsListViewModel DataContext and does nothing if the
        /// DataContext is another type.
        /// </summary>
        public void ViewUpdateShareFolderLoading()
        {
            ContentsListViewModel viewmodel = this.DataContext as ContentsListViewModel;
            if (viewmodel != null)
            {
                bool isContMode = viewmodel.OnContentsCategorizing;
                bool isMyDMS = viewmodel.IsMyDMS;

                // The debug trace is written only when the status text has no '/' in it.
                if (!ContentsMainModel.Instance.StatusDisplayText.Contains("/"))
                {
                    AllShareLogger.OutputDebugString("VIEW UPDATE ----- " + (MyDMSServiceHelper.Instance.IsFileScanCompleted).ToString()
                        + "," + isMyDMS.ToString() + "," + isContMode.ToString() + ":" + ContentsMainModel.Instance.StatusDisplayText);
                }

                // 폴더 스캔상태
                bool isScan = !MyDMSServiceHelper.Instance.IsFileScanCompleted;
                // The panel appears only while a scan runs and the list is showing my DMS. The
                // media list is given a fresh empty collection at the same time, so stale items
                // are not shown during the scan.
                if (isScan && isMyDMS)
                {
                    this.ui_panelShareFolderUpdate.Visibility = System.Windows.Visibility.Visible;
                    
                    ObservableCollection<ObjectElementViewModel> objs = new ObservableCollection<ObjectElementViewModel>();
                    ContentsMainViewModel.Instance.ContentListVM.MediaListVM.ContentsList = objs;
                }
                else
                {
                    this.ui_panelShareFolderUpdate.Visibility = System.Windows.Visibility.Collapsed;
                }

                // The sharing-folder buttons follow the scan state regardless of IsMyDMS: disabled
                // while scanning, enabled once it completes, both here and on the my-PC share
                // folder library.
                if (!MyDMSServiceHelper.Instance.IsFileScanCompleted)
                {
                    this.ui_buttonSharingFolderSetting.IsEnabled = false;
                    ContentsMainView view = Helper.FindByParentType(this, typeof(ContentsMainView)) as ContentsMainView;
                    if (view != null)
                    {
                        view.ui_Libary.uc_myPCShareFolderLibrary.SetShareFolderButton(false);
                    }
                }
                else
                {
                    this.ui_buttonSharingFolderSetting.IsEnabled = true;
                    ContentsMainView view = Helper.FindByParentType(this, typeof(ContentsMainView)) as ContentsMainView;
                    if (view != null)
                    {
                        view.ui_Libary.uc_myPCShareFolderLibrary.SetShareFolderButton(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expects exactly four values: a contents-mode flag, the list type, a bool and a Visibility.
    /// Anything else yields Collapsed. The third value is only type-checked. With contents mode
    /// off, the main types give Visible when no parameter is given, and InMyPCShareShareFolder
    /// passes the fourth value through when a parameter is given. For example, [false, MainPhoto,
    /// true, Hidden] with a null parameter gives Visible, and the same values with any parameter
    /// give Collapsed.
    /// </summary>
    public class ShareContentsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Visibility retValue = Visibility.Collapsed;

                if (value == null || value.Length != 4)
                {
                    return retValue;
                }

                if (!(value[0] is bool) || !(value[1] is EContentsListType)
                        || !(value[2] is bool) || !(value[3] is Visibility))
                {
                    return retValue;
                }

                bool isContMode = (bool)value[0];

                if (!isContMode)
                {
                    EContentsListType eType = (EContentsListType)value[1];
                    switch (eType)
                    {
                        case EContentsListType.MainVideo:
                        case EContentsListType.MainPhoto:
                        case EContentsListType.MainAudio:
                            if (parameter == null)
                            {
                                retValue = Visibility.Visible;
                            }
                            break;
                    }                    

                    if (eType == EContentsListType.InMyPCShareShareFolder
                        && parameter != null)
                    {
                        retValue = (Visibility)value[3];
                    }
                }

                return retValue;
            }
            catch (Exception e)
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects five values: bool, list type, bool, bool, Visibility. A value other than Collapsed
    /// can only come out for InMyPCShareShareFolder with value[3] false. Then value[4] is returned
    /// if value[2] is false or value[0] is true. For example, [false, InMyPCShareShareFolder, true,
    /// false, Visible] falls through to Collapsed, while setting value[0] to true returns Visible.
    /// </summary>
    public class ContentsSearchVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Visibility retValue = Visibility.Collapsed;

                if (value == null || value.Length != 5)
                {
                    return retValue;
                }

                if (!(value[0] is bool) || !(value[1] is EContentsListType)
                        || !(value[2] is bool) || !(value[3] is bool) || !(value[4] is Visibility))
                {
                    return retValue;
                }

                EContentsListType eType = (EContentsListType)value[1];

                switch (eType)
                {
                    case EContentsListType.InMyPCShareShareFolder:
                        {
                            if (!(bool)value[3])
                            {
                                retValue = (Visibility)value[4];

                                if (!(bool)value[2])
                                {
                                    return retValue;
                                }

                                if ((bool)value[0])
                                {
                                    return retValue;
                                }
                            }
                        }
                        break;
                }

                return Visibility.Collapsed;

            }
            catch (Exception e)
            {
                return Visibility.Collapsed;
            }

        }

        public object[] ConvertBack(object value, Type[] targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Maps the list type to the empty-list guide text. Main video, photo and audio point to the
    /// library setting, the my-PC share folder type points to the share folder setting, and other
    /// types or a non-enum value give an empty string.
    /// </summary>
    public class CurrnetListTypeGuideTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || !(value is EContentsListType))
                {
                    return "";
                }

                EContentsListType currnetListType = (EContentsListType)value;

                string retValue = "";
                switch (currnetListType)
                {
                    case EContentsListType.MainVideo:
                    case EContentsListType.MainPhoto:
                    case EContentsListType.MainAudio:
                        retValue = string.Format(Res.ASH_Content_NoLibraryContents, Res.ASH_Content_LibrarySetting);
                        break;
                    case EContentsListType.InMyPCShareShareFolder:
                        retValue = string.Format(Res.ASH_Content_NoLibraryContents, Res.ASH_Common_ShareFolderSetting);
                        break;
                }

                return retValue;
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Picks a grid row size from three values: contents-mode flag, list type and a bool that is
    /// only type-checked. With contents mode off, the main types get a fixed 23-pixel row and
    /// InMyPCShareShareFolder fills the remaining space (1*). Otherwise, and on bad input, the row
    /// is Auto.
    /// </summary>
    public class ShareContentsPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                GridLength retValue = new GridLength(1, GridUnitType.Auto);

                if (value == null || value.Length != 3)
                {
                    return retValue;
                }

                if (!(value[0] is bool) || !(value[1] is EContentsListType)
                        || !(value[2] is bool))
                {
                    return retValue;
                }

                bool isContMode = (bool)value[0];

                if (!isContMode)
                {
                    EContentsListType eType = (EContentsListType)value[1];
                    switch (eType)
                    {
                        case EContentsListType.MainVideo:
                        case EContentsListType.MainPhoto:
                        case EContentsListType.MainAudio:
                            retValue = new GridLength(23);
                            break;
                        case EContentsListType.InMyPCShareShareFolder:
                            retValue = new GridLength(1, GridUnitType.Star);
                            break;
                    }
                }

                return retValue;
            }
            catch (Exception e)
            {
                return new GridLength(1, GridUnitType.Auto);
            }
        }

        public object[] ConvertBack(object value, Type[] targetType
            , object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
namespace AllShareContents.ViewModel.ContentsListViewModels
{
    /// <summary>
    /// Base for list item view models. Every property returns an empty or default value and
    /// GetModel returns null, so derived types override only what they expose.
    /// </summary>
    public class ObjectElementViewModel : ViewModelBase
    {
        public virtual string ObjectID
        {
            get
            {
                return string.Empty;
            }
        }
        public virtual string Title
        {
            get
            {
                return string.Empty;
            }
        }
        public virtual bool IsParentFolder
        {
            get
            {
                return false;
            }
        }
        public virtual string DeviceUDN
        {
            get
            {
                return string.Empty;
            }
        }
        public virtual string CreatedDate
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Base value 0 for both this and FileSize; derived items supply real values.
        /// </summary>
        public virtual long Duration
        {
            get
            {
                return 0L;
            }
        }

        public virtual long FileSize
        {
            get
            {
                return 0L;
            }
        }

        public virtual string FileLocation
        {
            get
            {
                return string.Empty;
            }
        }
        public virtual string LocalFolderPath
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual AllShareCore.Models.MediaObjectType ObjectType
        {
            get
            {
                return AllShareCore.Models.MediaObjectType.UNKNOWN;
            }
        }

        public virtual AllShare.Media.MediaType MediaElementType
        {
            get
            {
                return AllShare.Media.MediaType.UNKNOWN;
            }
        }

        /// <summary>
        /// Defaults to STOPPED, so items that do not override it never show as playing.
        /// </summary>
        public virtual AllShare.Media.Player.PlayerState PlayState
        {
            get
            {
                return AllShare.Media.Player.PlayerState.STOPPED;
            }
        }

        public virtual string Year
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string Month
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string Day
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string Album
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string Artist
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string Genre
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null in the base, so callers must allow for items with no underlying
        /// MediaElementModel.
        /// </summary>
        public virtual AllShareCore.Models.MediaElementModel GetModel()
        {
            return null;
        }
    }
}
