/*
 * Holds the root view model that ties together the main frame's player, contents, status bar and
 * sliding popup view models. A shared instance is created on first access under a lock. The
 * constructor takes the player and contents singletons and builds new status bar and popup view
 * models, passing itself to each. IsMyDMSRunnung is true only when the share server is running and
 * the helper's file scan has completed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Common.Util;

using AllShareCore.Models;
using AllShareCore.Util;

using AllShare;
using AllShare.View;
using AllSharePlayer.PlayerViewModels;
using AllShareContents.ViewModel;

using UI;
using UI.ViewUtil;
using AllSharePlayer;
using AllShareCore;

namespace AllShare.ViewModel
{
    public class MainFrameViewModel : ViewModelBase
    {

        #region Properties

        /// <summary>
        /// Computed on every read, and this class raises no change notification for it, so a
        /// binding does not refresh by itself when the server or scan state changes.
        /// </summary>
        public Boolean IsMyDMSRunnung
        {
            get
            {

                if (PlayerMainModel.Instance.SettingInfo.Share.IsServerRunning())
                {
                    if (MyDMSServiceHelper.Instance.IsFileScanCompleted)
                        return true;
                }
                return false;
            }
        }

        PlayerMainViewModel playerMainVM = null;
        public PlayerMainViewModel PlayerMainVM
        {
            get { return this.playerMainVM; }
            set
            {
                // The setters notify every time, even when the same object is assigned again.
                this.playerMainVM = value;
                this.OnPropertyChanged("PlayerMainVM");
            }
        }

        ContentsMainViewModel contentsMainVM = null;
        public ContentsMainViewModel ContentsMainVM
        {
            get { return this.contentsMainVM; }
            set
            {
                this.contentsMainVM = value;
                this.OnPropertyChanged("ContentsMainVM");
            }
        }
        #endregion

        BottomStatusBarViewModel bottomStatusBarVm;

        public BottomStatusBarViewModel BottomStatusBarVM
        {
            get
            {
                return this.bottomStatusBarVm;
            }
            set
            {
                this.bottomStatusBarVm = value;
                this.OnPropertyChanged("BottomStatusBarVM");
            }
        }

        SlidePupupViewModel slidePopupVM;
        public SlidePupupViewModel SlidePopupVM
        {
            get
            {
                return this.slidePopupVM;
            }
            set
            {
                this.slidePopupVM = value;
                this.OnPropertyChanged("SlidePopupVM");
            }
        }

        #region singleton
        static MainFrameViewModel instance = null;
        public static MainFrameViewModel Instance
        {
            get
            {
                // Locking on the type object makes first access create only one instance through
                // this property. The constructor is public, so other code can still create
                // separate instances.
                lock (typeof(MainFrameViewModel))
                {
                    if (MainFrameViewModel.instance == null)
                    {
                        MainFrameViewModel.instance = new MainFrameViewModel();
                    }
                    return MainFrameViewModel.instance;
                }
            }
        }
        #endregion
        /// <summary>
        /// The status bar and popup view models receive this partly built instance. The status
        /// bar's constructor runs before SlidePopupVM is assigned, so SlidePopupVM is still null if
        /// it reads that property during construction.
        /// </summary>
        public MainFrameViewModel()
        {
            this.PlayerMainVM = PlayerMainViewModel.Instance;
            this.ContentsMainVM = ContentsMainViewModel.Instance;
            this.BottomStatusBarVM = new BottomStatusBarViewModel(this);
            this.SlidePopupVM = new SlidePupupViewModel(this);
        }
    }
}
