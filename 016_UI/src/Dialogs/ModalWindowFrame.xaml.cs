/*
 * Wraps a caller-supplied UserControl in a popup window whose title, owner, size and saved state
 * depend on a POPUPTYPE value. Every public constructor chains down to the private one, which
 * picks and disables the owner and records this window as the last modal window. The (type,
 * childelement) constructor then sets the title and inserts the child, and later overloads add a
 * DataContext, a title or DefaultPopupContent messages. The window starts transparent; when the
 * child loads, a deferred callback sizes it, centres it over the main window and shows it. Closing
 * hands control back to the owner.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Threading;
using UI.Controls;
using UI.ViewUtil;
using Common.Resources;

namespace UI.Dialogs
{
	/// <summary>
	/// ModalWindowFrame.xaml에 대한 상호 작용 논리 
	/// </summary>
	public partial class ModalWindowFrame : Window
	{
        #region private properties
        /// <summary>
        /// Decides the title, owner, sizing and size saving. Another frame reads this value from
        /// the last modal window when it picks an owner for a new popup. It is set only in the
        /// (type, childelement) constructor, after the private constructor has run.
        /// </summary>
        private UI.ViewUtil.POPUPTYPE _currentPopupType;
        /// <summary>
        /// The hosted content must be non-null, because InitializePopup passes it to Grid.SetRow,
        /// which throws ArgumentNullException for null.
        /// </summary>
        private UserControl childElement = null;

        private double leftPosition = 0.0f;
        private double topPosition = 0.0f;

        private bool isFirst = false;

        /// <summary>
        /// Added to the child's width and height when the window size is computed in
        /// childElement_Loaded.
        /// </summary>
        public int shadowsizeWidth = 30;
        public int shadowsizeHeight = 49;

        /// <summary>
        /// The close button sets this to Cancel before it closes the window.
        /// </summary>
        private MessageBoxResult _returnPopupResult;
        private bool _isResize = false;	// Add for resize
        #endregion

        #region public properties
        public Button CloseButton
        {
            get
            {
                return ui_buttonClose;
            }
        }

        public MessageBoxResult ReturnPopupResult
		{
            get { return _returnPopupResult; }
            set { _returnPopupResult = value; }
        }

        public bool? ReturnCheckValue { get; set; }

        // define isResize for Resize
        public bool IsResize
        {
            get
            {
                return _isResize;
            }
            set
            {
                _isResize = value;

                // Each assignment of true adds another FrameResizeCtrl that spans both rows;
                // assigning false leaves any existing one in place.
                if (_isResize == true)
                {
                    FrameResizeCtrl frc = new FrameResizeCtrl();
                    ui_panelResize.Children.Add(frc);
                    Grid.SetRowSpan(frc, 2);
                }
            }
        }
        #endregion

        #region private constructor
        private ModalWindowFrame(UI.ViewUtil.POPUPTYPE type)
        {
            InitializeComponent();

            // The window stays invisible until the deferred callback in childElement_Loaded has
            // sized and centred it, so it never appears at a default position first.
            this.Opacity = 0.0f;
            
            ui_panelTitle.DataContext = this;

            // Dragging the title panel moves the whole window.
            ui_panelTitle.MouseMove
                += new System.Windows.Input.MouseEventHandler(ui_paenlDragLayer_MouseMove);
            
			var lastWindow = (Window)Application.Current.MainWindow.GetValue(DependencyProperties.LastModalWindowProperty);

			// REMOTE_REQUEST and MINI_PLAYER popups are not owned by the last modal window
			if (type != POPUPTYPE.REMOTE_REQUEST && type != POPUPTYPE.MINI_PLAYER)
			{
				// The new popup is owned by the main window when no modal window is open or when
				// the last one is a SETTING or SHARING_FOLDER_SETTING frame; otherwise it stacks
				// on top of the last modal window.
				if (lastWindow != null && lastWindow is ModalWindowFrame
					&& ((lastWindow as ModalWindowFrame)._currentPopupType == POPUPTYPE.SETTING || 
						(lastWindow as ModalWindowFrame)._currentPopupType == POPUPTYPE.SHARING_FOLDER_SETTING))
					this.Owner = Application.Current.MainWindow;
				else if (lastWindow == null)
                    this.Owner = Application.Current.MainWindow;
				else
					this.Owner = lastWindow;

                // fix modal popup losing focus
                this.Owner.IsEnabled = false;

                // Window.GetWindow(this) returns this window, so it becomes the new last modal
                // window; OnClosing and childElement_Unloaded later step the property back to the
                // owner.
                Application.Current.MainWindow.SetValue(DependencyProperties.LastModalWindowProperty, Window.GetWindow(this));
            }

            // A minimized main window is restored to the state saved in LastWindowStateProperty
            // before the popup appears.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized == true)
            {
                Application.Current.MainWindow.WindowState
                    = (WindowState)Application.Current.MainWindow.GetValue(DependencyProperties.LastWindowStateProperty);
            }

            this.Loaded += new RoutedEventHandler(ModalWindowFrame_Loaded);
        }

        /// <summary>
        /// Marks the device connection wizard as running and as having run at least once; OnClosing
        /// clears only the running flag. The handler unhooks itself, so it runs only once.
        /// </summary>
        void ModalWindowFrame_Loaded(object sender, RoutedEventArgs e)
        {
            if (_currentPopupType == POPUPTYPE.DEVICE_CONN_WIZARD)
            {
                Application.Current.MainWindow.SetValue(DependencyProperties.IsDeviceConnectionWizardRunning, true);
                Application.Current.MainWindow.SetValue(DependencyProperties.IsDeviceConnectionWizardRunOnceOrMore, true);
            }

            this.Loaded -= new RoutedEventHandler(ModalWindowFrame_Loaded);
        }
        #endregion

        #region public constructors
        /// <summary>
        /// Chains to (type, childelement), so the title and child are already in place when
        /// DataContext is set. A SETTING popup keeps the child's own DataContext and ignores data.
        /// </summary>
        public ModalWindowFrame(POPUPTYPE type, object data, UserControl childelement)
            : this(type, childelement)
        {
            if (type != POPUPTYPE.SETTING)
            {
                childElement.DataContext = data;
            }
        }

        public ModalWindowFrame(POPUPTYPE type, object data, UserControl childelement, string title)
            : this(type, data, childelement)
        {
            // Overrides the title chosen by the type switch.
            Title = title;
        }

        public ModalWindowFrame(POPUPTYPE type, object data, UserControl childelement, string title,
            double left,
            double top,
            bool IsFirst)
            : this(type, data, childelement, title)
        {
            leftPosition = left;
            topPosition = top;
            isFirst = IsFirst;
        }
        /// <summary>
        /// Sets the type first, then picks a resource title for it. DEFAULT_POPUP, MINI_PLAYER and
        /// any type not listed keep whatever title is already set.
        /// </summary>
        public ModalWindowFrame(POPUPTYPE type, UserControl childelement)
            : this(type)
		{
            _currentPopupType = type;
            childElement = childelement;

            switch (_currentPopupType)
            {
                case POPUPTYPE.ADDPLAYLIST:
                    Title = Res.ASH_Common_AddContents;
                    break;
                case POPUPTYPE.PROGRAM_INFO:
                    Title = Res.ASH_Common_AllShareInfo;
                    break;
                case POPUPTYPE.HELP:
                    Title = Res.ASH_Common_AllShareHelp;
                    break;
                case POPUPTYPE.UPDATE:
                    Title = Res.ASH_Common_Update;
                    break;
                case POPUPTYPE.SETTING:
                    Title = Res.ASH_Common_Setting;
                    break;
                case POPUPTYPE.SERVERS_SETTING:
                    Title = Res.ASH_Player_EditServer;
                    break;
                case POPUPTYPE.SERVERS_SETTING_POPUP:
                    Title = Res.ASH_Setting_Edit;
                    break;
                case POPUPTYPE.PHOTO_SLIDE:
                    Title = Res.ASH_Player_EditServer;
                    break;
                case POPUPTYPE.FILE_INFO:
                    Title = Res.ASH_Content_RegistrationInfo;
                    break;
                case POPUPTYPE.MULTI_FILE_INFO:
                    Title = Res.ASH_Content_RegistrationInfo;
                    break;
                case POPUPTYPE.SELECT_SENDING_DEVICE:
                    Title = Res.ASH_Player_PlayInDevice;
                    break;
                case POPUPTYPE.SEND_ALLCONTENTS_TOPLAYER:
                    Title = Res.ASH_Common_SendToPlayListAllItem;
                    break;
                case POPUPTYPE.SEND_SELECTCONTENTS_TOPLAYER:
                    Title = Res.ASH_Common_SendToPlayListSelectItem;
                    break;
                case POPUPTYPE.SEND_TODEVICE:
                    Title = Res.ASH_Popup_SendToDevice;
                    break;
                case POPUPTYPE.SEND_CONTENTS_TOPLAYERSCREEN:
                    Title = Res.ASH_Content_AddToPlayList;
                    break;
                case POPUPTYPE.SENDING_DEVICE:
                    Title = Res.ASH_Content_Transfer;
                    break;
                case POPUPTYPE.SHARING_FOLDER_SETTING:
                    Title = Res.ASH_Common_ShareFolderSetting;
                    break;
                case POPUPTYPE.MY_DEVICE_SHARING_SETTING:
                    Title = Res.ASH_Setting_MyPcShare;
                    break;
                case POPUPTYPE.DEFAULT_POPUP:
                    // DEFAULT_POPUP gets no title here and is activated instead; the message
                    // overloads below set the title after this switch runs.
                    Activate();
                    break;
                case POPUPTYPE.NETWORK_INFOMATION:
                    Title = Res.ASH_Common_NetworkInfo;
                    break;
                case POPUPTYPE.LIBRARY_SETTING:
                    Title = Res.ASH_Content_ConnectionDeviceViewContent;
                    break;
                case POPUPTYPE.MINI_PLAYER:
                    // the mini player stays on top
                    Topmost = true;
                    break;
                case POPUPTYPE.KIES_MEDIA_FOLDER:
                    this.Title = Res.ASH_Setting_SetKiesSaveFolder;
                    break;
                case POPUPTYPE.SHARE_FOLDER_UPDATE:
                    this.Title = Res.ASH_Popup_Notice;
                    break;
                case POPUPTYPE.NETWORK_DISCONNECT:
                    this.Title = Res.ASH_Popup_Notice;
                    break;
                // for remote support
                case POPUPTYPE.ALLSHARE_DOWNLOAD:
                    this.Title = Res.ASH_Common_Update;
                    break;
                case POPUPTYPE.REMOTE_REQUEST:
                    this.Title = Res.ASH_Popup_Notice;
                    break;
                case POPUPTYPE.SHARING_SETTING_NOTICE:
                    this.Title = Res.ASH_Popup_Notice;
                    break;
                case POPUPTYPE.ADDFILE_NOTICE:
                    this.Title = Res.ASH_Popup_Notice;
                    break;
                case POPUPTYPE.DEVICE_CONN_WIZARD:
                    this.Title = Res.ASH_Popup_DeviceConnectionWizard;
                    break;
                default:
                    break;
            }
            // Inserts the child and hooks its Loaded and Unloaded handlers, which drive the sizing
            // and the size saving.
            InitializePopup();
        }

        /// <summary>
        /// The title and messages are applied after the switch and override its title. The messages
        /// reach the child only when it is a DefaultPopupContent; any other child ignores them.
        /// </summary>
        public ModalWindowFrame(POPUPTYPE type, string title, string mainMessage, POPUPOPTION popupOption, UserControl childelement)
            : this(type, childelement)
        {
            Title = title;
            DefaultPopupContent popup = childElement as DefaultPopupContent;
            if (popup != null)
            {
                popup.MainMessage = mainMessage;
                popup.PopupOption = popupOption;
            }
            
        }

        public ModalWindowFrame(POPUPTYPE type, string title, string mainMessage, string subMessabe, POPUPOPTION popupOption, UserControl childelement)
            : this(type, childelement)
        {
            Title = title;
            DefaultPopupContent popup = childElement as DefaultPopupContent;
            if (popup != null)
            {
                popup.MainMessage = mainMessage;
                popup.SubMessage = subMessabe;
                popup.PopupOption = popupOption;
            }
        }

        /// <summary>
        /// Chains through the five-argument message overload and then adds the icon flag, but only
        /// for a DefaultPopupContent child.
        /// </summary>
        public ModalWindowFrame(POPUPTYPE type, string title, string mainMessage, POPUPOPTION popupOption, bool isUseMessageIcon, UserControl childelement)
            : this(type, title, mainMessage, popupOption, childelement)
        {
			DefaultPopupContent popup = childElement as DefaultPopupContent;
			if (popup != null)
			{
                popup.IsUseMessageIcon = isUseMessageIcon;
            }
        }

        /// <summary>
        /// Uses the same chain as above; the check box settings are applied only to a
        /// DefaultPopupContent child.
        /// </summary>
        public ModalWindowFrame(POPUPTYPE type, string title, string mainMessage, POPUPOPTION popupOption, bool defaultCheckValue, string checkBoxMessage, UserControl childelement)
            : this(type, title, mainMessage, popupOption, childelement)
        {
			DefaultPopupContent popup = childElement as DefaultPopupContent;
			if (popup != null)
			{
				popup.UseDefaultCheckBox = defaultCheckValue;
				popup.CheckBoxMessage = checkBoxMessage;
			}
        }
        #endregion

        private void InitializePopup()
        {
            // The child goes into row 1 of the content panel.
            Grid.SetRow(childElement, 1);
            ui_panelContent.Children.Add(childElement);
            childElement.Loaded += new RoutedEventHandler(childElement_Loaded);
            childElement.Unloaded += new RoutedEventHandler(childElement_Unloaded);
        }

        /// <summary>
        /// Works out the window size from the child, then hands the final size, the minimum size,
        /// the centring and the reveal to a dispatcher callback.
        /// </summary>
        void childElement_Loaded(object sender, RoutedEventArgs e)
        {
           DPIFunctions.GetScale(this);
            SizePosition size = null;
            double width = 0;
            double height = 0;

            // These setting popups use the child's explicit Width and Height plus the shadow
            // margins; for example, a 600×400 child gives a 630×449 window.
            if (_currentPopupType == POPUPTYPE.SETTING || _currentPopupType == POPUPTYPE.LIBRARY_SETTING || _currentPopupType == POPUPTYPE.MY_DEVICE_SHARING_SETTING)
            {
                width = (((sender as UserControl).Width + shadowsizeWidth));
                height = (sender as UserControl).Height + shadowsizeHeight;
            } else if (_currentPopupType == POPUPTYPE.ADDPLAYLIST)
            {
                // Reuses the size that childElement_Unloaded saved on the main window, or falls
                // back to 900×500 when nothing has been saved yet.
                size = ReflectionHelper.GetPropertyValue(Application.Current.MainWindow, "AddContentPopupSize") as SizePosition;
                if (size == null)
                {
                    width = 900;
                    height = 500;
                }
                else
                {
                    width = size.Width;
                    height = size.Height;
                }
                // The deferred callback later replaces these minimums with the final size.
                this.MinWidth = 600;
                this.MinHeight = 400;
                

            }
            else
            {
                // Making the window 1000×1000 and forcing a layout pass lets the child measure
                // itself against a large area, so its DesiredSize reflects its content.
                this.Width = 1000;
                this.Height = 1000;
                UpdateLayout();
                UserControl control = sender as UserControl;
                control.UpdateLayout();
                // An unset Width is NaN, which fails the > 0 test, so the measured DesiredSize is
                // used instead; Height is handled the same way.
                if ((control.Width != double.NaN) && (control.Width > 0))
                {
                    width = control.Width + shadowsizeWidth;
                }
                else
                {
                    width = control.DesiredSize.Width + shadowsizeWidth;
                }
                if ((control.Height != double.NaN) && (control.Height > 0))
                {
                    height = control.Height + shadowsizeHeight;
                }
                else
                {
                    height = control.DesiredSize.Height + shadowsizeHeight;
                }
            }

            Height = height;
            Width = width;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // this logic is added to make the height in a normal way even the taskBar is changed its size later

                this.Height = height;
                this.Width = width;


                // The computed size becomes the minimum, so the user cannot shrink the window
                // below its initial size.
                this.MinHeight = height;
                this.MinWidth = width;


                double MainWindowWidth = Application.Current.MainWindow.ActualWidth;
                if (Application.Current.MainWindow.ActualWidth == double.NaN)
                {
                    MainWindowWidth = Application.Current.MainWindow.Width;
                }

                double MainWindowHeight = Application.Current.MainWindow.ActualHeight;
                if (Application.Current.MainWindow.ActualHeight == double.NaN)
                {
                    MainWindowHeight = Application.Current.MainWindow.Height;
                }

                // The window falls back to position 10,10 when the main window's size is NaN.
                int left = 10;
                int top = 10;

                if (!double.IsNaN(MainWindowWidth))
                {
                    // Centres the popup over the main window. A main window 1200 wide at Left 100
                    // and a popup 630 wide give |1200 - 630| / 2 + 100 = 385. Because of the
                    // absolute value, a popup wider than the main window is still placed to the
                    // right of the main window's left edge.
                    left = Convert.ToInt32(Math.Abs(
                        MainWindowWidth
                        - width) / 2
                        + Application.Current.MainWindow.Left);
                }

                if (!double.IsNaN(MainWindowHeight))
                {
                    top = Convert.ToInt32(Math.Abs(
                        MainWindowHeight
                        - height) / 2
                        + Application.Current.MainWindow.Top);
                }

                // Change Position
                Left = left;
                Top = top;

                // The window becomes visible only now that it is sized and placed.
                this.Opacity = 1.0f;
            }));
        }

        void childElement_Unloaded(object sender, RoutedEventArgs e)
        {

            // The handler unhooks itself, so it runs once per frame.
            childElement.Unloaded -= new RoutedEventHandler(childElement_Unloaded);
            if (_currentPopupType == POPUPTYPE.ADDPLAYLIST)
            {
                // Saves the final ADDPLAYLIST size and position; the next ADDPLAYLIST popup reads
                // its width and height back from this.
                UI.ViewUtil.SizePosition size = new SizePosition(this.ActualWidth, this.ActualHeight, this.Top, this.Left);
                ReflectionHelper.SetPropertyValue(Application.Current.MainWindow, "AddContentPopupSize", size);
            }

            // Steps LastModalWindowProperty back one level, to this window's owner, when this
            // window is still the current last modal.
            Window lastModal = null;
            if (Application.Current.MainWindow != null)
                lastModal = (Window)Application.Current.MainWindow.GetValue(UI.ViewUtil.DependencyProperties.LastModalWindowProperty);
            if (lastModal != null && lastModal == this)
            {
                if (lastModal.Owner != null)
                {
                    Application.Current.MainWindow.SetValue(UI.ViewUtil.DependencyProperties.LastModalWindowProperty, lastModal.Owner);
                }
            }
        }


        private void ui_paenlDragLayer_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove throws unless the left mouse button is down, hence the check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Enables or disables the close button. Posting the change to the application dispatcher
        /// lets callers on any thread use this, and the change takes effect asynchronously.
        /// </summary>
        public void SetReady(bool ready)
        {
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ui_buttonClose.IsEnabled = ready;
            }));

        }

        public event EventHandler closeBtnClicked;

        /// <summary>
        /// Subscribers are notified once and then cleared, so a later close click does not raise
        /// the event again; the result is always Cancel.
        /// </summary>
        private void ui_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            if (closeBtnClicked != null)
            {
                closeBtnClicked(this, new EventArgs());
                closeBtnClicked = null;
            }

            ReturnPopupResult = MessageBoxResult.Cancel;
			Close();
        }

        /// <summary>
        /// Runs after base.OnClosing, so any Closing handlers have already been called.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (this.Owner != null)
            {
                // The owner is enabled only while the main window still owns at least one window,
                // and LastModalWindowProperty falls back to the owner.
                this.Owner.IsEnabled = !(Application.Current.MainWindow.OwnedWindows.Count == 0);
                Application.Current.MainWindow.SetValue(DependencyProperties.LastModalWindowProperty, this.Owner);
            }

			// Clears only the running flag; IsDeviceConnectionWizardRunOnceOrMore stays true.
			if (_currentPopupType == POPUPTYPE.DEVICE_CONN_WIZARD)
			{
				Application.Current.MainWindow.SetValue(DependencyProperties.IsDeviceConnectionWizardRunning, false);
			}
        }

    }
}
