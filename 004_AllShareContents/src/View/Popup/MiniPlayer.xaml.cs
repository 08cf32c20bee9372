/*
 * Hosts a mini player popup and connects its view model to the control's lifetime, its window size
 * and its timeline slider. On load it takes the view model from DataContext, marks it playing and
 * gives it the video element. On unload it stops playback and detaches that element. When the
 * layout resizes, it resizes the enclosing modal window to fit. Mouse capture on the slider
 * brackets a drag and writes the final position back on release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using AllShareContents.ViewModel.Popup;
using UI;
using UI.Dialogs;
using UI.Controls;
using AllShare;
using System.Windows.Threading;
using UI.ViewUtil;

namespace AllShareContents.View.Popup
{
    /// <summary>
    /// MiniPlayer.xaml 에 대한 상호 작용 논리
    /// </summary>
    public partial class MiniPlayer : System.Windows.Controls.UserControl
    {
        #region Fields (1) 

        /// <summary>
        /// Set from DataContext in Loaded; stays null if DataContext is another type, and Unloaded
        /// then does nothing.
        /// </summary>
        private MiniPlayerPopupViewModel viewModel;

        #endregion Fields 

        #region Constructors (1) 

        public MiniPlayer()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Event Handlers (6) 

        private void MiniPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel = this.DataContext as MiniPlayerPopupViewModel;
            if (viewModel == null)
                return;

            viewModel.IsPlaying = true;

            // Unloaded clears this reference again, so the view model is bound to this video
            // element only while the control is loaded.
            viewModel.VideoPlayerView = ui_VideoView;
        }

        private void MiniPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // Stop is requested only when the player is not already STOPPED, and this happens
                // before the video view is detached.
                if (viewModel.PlayState != AllShare.Media.Player.PlayerState.STOPPED)
                {
                    viewModel.COMMAND_MiniPlayerStop();
                }

                viewModel.IsPlaying = false;
                viewModel.VideoPlayerView = null;
            }
        }

        private void ui_buttonImagePlayNext_Click(object sender, RoutedEventArgs e)
        {
            viewModel.COMMAND_MiniPlayerPlayNext();
        }

        private void ui_panelLayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double _WIdth = ui_panelLayoutRoot.ActualWidth;
            double _Height = ui_panelLayoutRoot.ActualHeight;

            DependencyObject __ParentContainer = UI.ViewUtil.Helper.FindByParentType(this, typeof(System.Windows.Window));

            // Resizing happens only when the nearest parent Window is a ModalWindowFrame; any
            // other host is left alone.
            ModalWindowFrame parentWindow = __ParentContainer is ModalWindowFrame ? __ParentContainer as ModalWindowFrame : null;
            if (parentWindow != null)
            {
                // The window is the content size plus the frame's shadow size plus 2; for example,
                // 320x180 content with a 10x10 shadow gives a 332x192 window.
                parentWindow.Width = (parentWindow.shadowsizeWidth + _WIdth + 2);
                parentWindow.Height = (parentWindow.shadowsizeHeight + _Height + 2);
            }
        }

        private void ui_sliderTimeline_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!(sender is SliderBufferCtrl))
                return;

            SliderBufferCtrl sliderBufferCtrl = sender as SliderBufferCtrl;

            if (sliderBufferCtrl.DataContext is MiniPlayerPopupViewModel == false)
                return;

            MiniPlayerPopupViewModel _playerViewModel = sliderBufferCtrl.DataContext as MiniPlayerPopupViewModel;


            // Set while the slider holds mouse capture; LostMouseCapture clears it.
            _playerViewModel.IsSliderDragStarted = true;
        }

        private void ui_sliderTimeline_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!(sender is SliderBufferCtrl))
                return;

            SliderBufferCtrl sliderBufferCtrl = sender as SliderBufferCtrl;

            if (sliderBufferCtrl.DataContext is MiniPlayerPopupViewModel == false)
                return;

            MiniPlayerPopupViewModel _playerViewModel = sliderBufferCtrl.DataContext as MiniPlayerPopupViewModel;

            // The drag flag is cleared first, then the slider's value at release is written to
            // MediaPosition.
            _playerViewModel.IsSliderDragStarted = false;

            _playerViewModel.MediaPosition = sliderBufferCtrl.Value;
        }

        #endregion Event Handlers 
    }
}
