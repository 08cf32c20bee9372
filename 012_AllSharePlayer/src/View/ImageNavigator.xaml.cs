/*
 * Shows a thumbnail navigator for a zoomed image. It displays a scaled copy of the main image with
 * a rectangle marking the part visible in the main viewer. Clicks and drags on the thumbnail
 * become new main-image margins, reported through marginChanged, using the ratio between
 * main-image size and thumbnail size. The host builds it with the six-argument constructor and
 * must push new margins, viewer sizes or image sizes back through NaviViewerSizeChanged or
 * NaviReFresh. The control itself can also be dragged around the viewer by its frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace AllSharePlayer.View
{
    /// <summary>
    /// Carries the proposed main-image margin to marginChanged subscribers.
    /// </summary>
    public class MarginChangedEventArgs : EventArgs
    {
        public MarginChangedEventArgs(Thickness _Margin)
        {
            this.margin = _Margin;
        }

        public Thickness margin { get; private set; }
    }

    public partial class ImageNavigator : UserControl
    {
        /// <summary>
        /// Defaults to 0; the callback writes the value into the label as "(N%)".
        /// </summary>
        public static readonly DependencyProperty RateProperty = DependencyProperty.Register(
                "Rate", typeof(int), typeof(ImageNavigator),
                new UIPropertyMetadata(0, new PropertyChangedCallback(OnRatePropertyChanged)));


        public int Rate
        {
            get { return (int)GetValue(RateProperty); }
            set { SetValue(RateProperty, value); }
        }

        /// <summary>
        /// Main-image and viewer sizes in viewer pixels; every ratio below divides by the image
        /// size, so a zero width or height produces infinite or NaN geometry.
        /// </summary>
        private double mainImageWidth, mainImageHeight;
        private double mainViewerWidth, mainViewerHeight;

        private Thickness mainImageMargin;
        private ImageSource mainSource;
        /// <summary>
        /// Shared by two drags in different coordinate spaces: the frame drag stores it relative to
        /// this control and the thumbnail drag relative to the thumbnail image. Each handler uses
        /// it only while its own capture is held.
        /// </summary>
        private Point ptDown;

        public static void OnRatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is View.ImageNavigator)
            {
                ((View.ImageNavigator)d).ui_textlockNaviImageRate.Text = "(" + e.NewValue.ToString() + "%)";
            }
        }

        public event MarginChangedEventHandler marginChanged;
        public event RoutedEventHandler navigatorClose;

        public ImageNavigator()
        {
            InitializeComponent();
        }

        public ImageNavigator(double MainImageWidth, double MainImageHeight, double MainViewerWidth, double MainViewerHeight, ImageSource MainImageSource, Thickness MainImageMargin)
            : this()
        {
            mainImageWidth = MainImageWidth;
            mainImageHeight = MainImageHeight;
            mainViewerWidth = MainViewerWidth;
            mainViewerHeight = MainViewerHeight;
            this.mainImageMargin = MainImageMargin;
            mainSource = MainImageSource;

            // Must run after the fields above are assigned, because it sizes the thumbnail from
            // them.
            ImageNavigatorSetting();

            // Navigator Setting 
            ui_gridNaviBody.Loaded += new RoutedEventHandler(ui_gridNaviBody_Loaded);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Navigator_MouseLeftButtonDown);
            this.MouseMove += new MouseEventHandler(Navigator_MouseMove);
            this.MouseUp += new MouseButtonEventHandler(Navigator_MouseUp);

            // Navigator Photo Setting 
            ui_gridNaviBody.MouseLeftButtonDown += new MouseButtonEventHandler(ui_gridNaviBody_MouseLeftButtonDown);
            ui_gridNaviBody.MouseMove += new MouseEventHandler(ui_gridNaviBody_MouseMove);
            ui_gridNaviBody.MouseLeftButtonUp += new MouseButtonEventHandler(ui_gridNaviBody_MouseLeftButtonUp);

            // Navigator Close 
            ui_buttonNaviClose.Click += new RoutedEventHandler(ui_buttonNaviClose_Click);
        }

        #region 메인 이미지 Navi Setting
        private void ui_buttonNaviClose_Click(object sender, RoutedEventArgs e)
        {
            if (navigatorClose != null) navigatorClose(this, null);
        }
        
        /// <summary>
        /// Scales the main image's negative margins (the part scrolled past the viewer edge) into
        /// thumbnail units, and clamps positive margins to 0. Example: image 2000 wide, thumbnail
        /// 180, viewer 800, left margin -600 gives left 54 and rectangle width 800/2000*180 = 72.
        /// </summary>
        private void NaviViewerSizeChanged()
        {
            double left = mainImageMargin.Left * -1 * ui_imageNaviBackPhoto.Width / mainImageWidth;
            double top = mainImageMargin.Top * -1 * ui_imageNaviBackPhoto.Height / mainImageHeight;
            double right = mainImageMargin.Right * -1 * ui_imageNaviBackPhoto.Width / mainImageWidth;
            double bottom = mainImageMargin.Bottom * -1 * ui_imageNaviBackPhoto.Height / mainImageHeight;
            if (left <= 0)
            {
                left = 0;
            }
            if (top <= 0)
            {
                top = 0;
            }
            if (right <= 0)
            {
                right = 0;
            }
            if (bottom <= 0)
            {
                bottom = 0;
            }
            ui_rectNaviInClipPhoto.Rect = new Rect(left, top, mainViewerWidth / mainImageWidth * ui_imageNaviBackPhoto.Width,
                mainViewerHeight / mainImageHeight * ui_imageNaviBackPhoto.Height);
            // The stroke is clamped to the thumbnail size when the viewer is larger than the
            // image; the clip rectangle above is not clamped.
            ui_rectNaviCliPhotoStroke.Width = (mainViewerWidth * ui_imageNaviBackPhoto.Width / mainImageWidth) >= ui_imageNaviBackPhoto.Width ? ui_imageNaviBackPhoto.Width : (mainViewerWidth * ui_imageNaviBackPhoto.Width / mainImageWidth);
            ui_rectNaviCliPhotoStroke.Height = (mainViewerHeight * ui_imageNaviBackPhoto.Height / mainImageHeight) >= ui_imageNaviBackPhoto.Height ? ui_imageNaviBackPhoto.Height : (mainViewerHeight * ui_imageNaviBackPhoto.Height / mainImageHeight);
            ui_rectNaviCliPhotoStroke.Margin = new Thickness(left, top, 0, 0);
        }

        private void ui_gridNaviBody_Loaded(object sender, RoutedEventArgs e)
        {
            // Adds 6 px of width and 24 px of height to the thumbnail, with a 126 px floor when
            // the thumbnail is under 120 wide or 102 tall.
            double width = ui_imageNaviBackPhoto.Width >= 120 ? ui_imageNaviBackPhoto.Width + 6 : 126 ;
            double height = ui_imageNaviBackPhoto.Height >= 102 ? ui_imageNaviBackPhoto.Height + 24 : 126 ;
            this.Width = width;
            this.Height = height;
            double rightMargin = mainViewerWidth - width - 10;
            double leftMargin = 10;
            double bottomMargin = mainViewerHeight - height - 10;
            double topMargin = 10;
            // Thickness takes left, top, right, bottom, so this sets a left and top that place the
            // control 10 px from the viewer's bottom-right corner. Example: viewer 800x600 and
            // thumbnail 180x120 give a size of 186x144 and a margin of (604, 446, 10, 10).
            this.Margin = new Thickness(rightMargin, bottomMargin, leftMargin, topMargin);

        }

        /// <summary>
        /// Handles each axis separately. If one side has come off its edge while the opposite side
        /// is still negative, the first side is pinned to 0 and the other is set to viewer minus
        /// image. Example: viewer 800, image 2000, left 100 and right -1300 become 0 and -1200.
        /// Pairs of margins that are both negative pass through unchanged.
        /// </summary>
        public void navigatorExceptionCheck(double left, double top, double right, double bottom)
        {
            // 가로/세로로 예외 처리
            if (left >= 0 && right < 0)
            {
                left = 0;
                right = mainViewerWidth - mainImageWidth;
            }
            if (right >= 0 && left < 0)
            {
                right = 0;
                left = mainViewerWidth - mainImageWidth;
            }
            if (top >= 0 && bottom < 0)
            {
                top = 0;
                bottom = mainViewerHeight - mainImageHeight;
            }
            if (bottom >= 0 && top < 0)
            {
                bottom = 0;
                top = mainViewerHeight - mainImageHeight;
            }

            // 이벤트 처리
            if (marginChanged != null) marginChanged(this, new MarginChangedEventArgs(new Thickness(left, top, right, bottom)));
        }

        private void ImageNavigatorSetting()
        {
            double width = 0, height = 0;
            // Landscape or square images get a width of 180 and portrait images a height of 162,
            // with aspect kept. For example, 2000x1500 becomes 180x135.
            if (mainImageWidth >= mainImageHeight)
            {
                width = 180;
                height = 180 * mainImageHeight / mainImageWidth;
            }
            if (mainImageHeight > mainImageWidth)
            {
                height = 162;
                width = 162 * mainImageWidth / mainImageHeight;
            }
            ui_imageNaviBackPhoto.Width = ui_imageNaviClipPhoto.Width = width;
            ui_imageNaviBackPhoto.Height = ui_imageNaviClipPhoto.Height = height;
            NaviViewerSizeChanged();
        }
        #endregion

        #region Navigator Drag 처리
        private void Navigator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the thumbnail area is left to the thumbnail handlers; a press elsewhere
            // starts moving the whole control.
            if (ui_gridNaviBody.IsMouseOver)
            {
                return;
            }
            // ptDown stays fixed during the drag because it is measured in this control's
            // coordinates, which move along with the control.
            ptDown = e.GetPosition(this);
            e.MouseDevice.Capture(this);
        }

        private void Navigator_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.Captured != this) return;
            
            Point ptUp = e.GetPosition(this);
            double deltaX = ptUp.X - ptDown.X;
            double deltaY = ptUp.Y - ptDown.Y;
            double left, right , top , bottom;
            // Shifting left and right by opposite amounts moves the control without changing its
            // width; top and bottom work the same way.
            left = this.Margin.Left + deltaX;
            right = this.Margin.Right - deltaX;
            top = this.Margin.Top + deltaY;
            bottom = this.Margin.Bottom - deltaY;
            // When one side crosses the viewer edge, that side is pinned to 0 and the opposite
            // margin is set from ActualWidth or ActualHeight, so the control stays inside the
            // viewer at its size.
            if (left <= 0 && right > 0)
            {
                left = 0;
                right = mainViewerWidth - ActualWidth;
            }
            if (right <= 0 && left > 0)
            {
                right = 0;
                left = mainViewerWidth - ActualWidth;
            }
            if (top <= 0 && bottom > 0)
            {
                top = 0;
                bottom = mainViewerHeight - ActualHeight;
            }
            if (bottom <= 0 && top > 0)
            {
                bottom = 0;
                top = mainViewerHeight - ActualHeight;
            }

            this.Margin = new Thickness(left, top, right, bottom);

        }

        private void Navigator_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.MouseDevice.Capture(null);
        }
        #endregion

        #region  Navi 이미지 처리
        private void ui_gridNaviBody_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // There is nothing to navigate when the whole image already fits the viewer.
            if (mainViewerWidth >= mainImageWidth && mainViewerHeight >= mainImageHeight) return;
            ptDown = e.GetPosition(ui_imageNaviBackPhoto);

            // 마우스가 눌러진 곳이 중앙에 오게 한다.  
            // 배율 = mainImage size / naviImage size 
            // 이동하려는 거리 = (눌러진 위치 - navi의 가운데 ) * 배율   
            double deltaX = (ptDown.X - ui_imageNaviBackPhoto.Width / 2) * mainImageWidth / ui_imageNaviBackPhoto.Width;
            double deltaY = (ptDown.Y - ui_imageNaviBackPhoto.Height / 2) * mainImageHeight / ui_imageNaviBackPhoto.Height;
            double left = (mainViewerWidth - mainImageWidth) / 2 - deltaX;
            double top = (mainViewerHeight - mainImageHeight) / 2 - deltaY;
            double right = (mainViewerWidth - mainImageWidth) / 2 + deltaX;
            double bottom = (mainViewerHeight - mainImageHeight) / 2 + deltaY;

            // The MouseMove handler below acts only while this capture is held.
            e.MouseDevice.Capture(ui_imageNaviBackPhoto);

            // 이벤트 처리(Margin을 정한다.) 
            navigatorExceptionCheck(left, top, right, bottom);
        }

        private void ui_gridNaviBody_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.Captured != ui_imageNaviBackPhoto) return;

            Point ptTemp = ptDown;
            // ptDown advances on every move, so each delta is incremental and scaled from
            // thumbnail to main-image pixels. Dragging right lowers the left margin, which moves
            // the image left.
            ptDown = e.GetPosition(ui_imageNaviBackPhoto);

            double deltaX = (ptDown.X - ptTemp.X) * mainImageWidth / ui_imageNaviBackPhoto.Width;
            double deltaY = (ptDown.Y - ptTemp.Y) * mainImageHeight / ui_imageNaviBackPhoto.Height;

            // Builds on mainImageMargin, which changes only through NaviViewerSizeChanged or
            // NaviReFresh. The host must pass the new margin back after marginChanged, or each
            // move starts again from the stale margin.
            double left = this.mainImageMargin.Left - deltaX;
            double right = this.mainImageMargin.Right + deltaX;
            double top = this.mainImageMargin.Top - deltaY;
            double bottom = this.mainImageMargin.Bottom + deltaY;

            // 이벤트 처리(Margin을 정한다.) 
            navigatorExceptionCheck(left, top, right, bottom);
        }

        private void ui_gridNaviBody_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.MouseDevice.Capture(null);
        }
        #endregion

        /// <summary>
        /// Redraws only when the clip rectangle is not Rect.Empty; the six-argument constructor
        /// sets it through ImageNavigatorSetting.
        /// </summary>
        public void NaviViewerSizeChanged(Thickness MainImageMargin, double MainViewerWidth, double MainViewerHeight)
        {
            this.mainImageMargin = MainImageMargin;
            this.mainViewerWidth = MainViewerWidth;
            this.mainViewerHeight = MainViewerHeight;

            if (!this.ui_rectNaviInClipPhoto.Rect.IsEmpty)
            {
                NaviViewerSizeChanged();
            }
        }

        /// <summary>
        /// The thumbnail size from construction is kept; only the ratios used for mapping change
        /// with the new image size.
        /// </summary>
        public void NaviReFresh(double MainImageWidth, double MainImageHeight, Thickness MainImageMargin)
        {
            this.mainImageWidth = MainImageWidth;
            this.mainImageHeight = MainImageHeight;
            this.mainImageMargin = MainImageMargin;

            if (!this.ui_rectNaviInClipPhoto.Rect.IsEmpty)
            {
                NaviViewerSizeChanged();
            }
        }
    }
}
