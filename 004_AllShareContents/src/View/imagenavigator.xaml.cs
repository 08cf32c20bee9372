/*
 * Shows a scaled thumbnail of a main image with a rectangle marking the part of the image visible
 * in the main viewer, and lets the user pan the main image from the thumbnail. The constructor
 * stores the main image and viewer sizes and the image margin, sizes the thumbnail and draws the
 * viewport rectangle. Clicks and drags on the thumbnail body become new image margins, which are
 * clamped and raised through marginChanged. Drags elsewhere on the control move the navigator
 * panel itself inside the viewer. The host keeps the stored sizes and margin current through
 * NaviViewerSizeChanged and NaviReFresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AllShareContents.View
{
	/// <summary>
	/// ImageNavigator.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class ImageNavigator : UserControl
	{
		/// <summary>
		/// Main image size, main viewer size and main image margin, all in main-view units; every
		/// scale factor between thumbnail and main image is taken from these.
		/// </summary>
		private double mainImageWidth { get; set; }
		private double mainImageHeight { get; set; }
		private double mainViewerWidth { get; set; }
		private double mainViewerHeight { get; set; }
		private Thickness mainImageMargin { get; set; }
		private ImageSource mainSource { get; set; }

		/// <summary>
		/// Last pointer position, shared by both drags: relative to this control when moving the
		/// panel, relative to the thumbnail image when panning.
		/// </summary>
		private Point ptDown;
		/// <summary>
		/// Percentage shown in the caption text; each change rewrites it as "(N%)".
		/// </summary>
		public static readonly DependencyProperty RateProperty = DependencyProperty.Register("Rate", typeof(int), typeof(ImageNavigator),
			new UIPropertyMetadata(0, new PropertyChangedCallback(OnRatePropertyChanged)));

		public int Rate
		{
			get { return (int)GetValue(RateProperty); }
			set { SetValue(RateProperty, value); }
		}

		public static void OnRatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ImageNavigator)
			{
				ImageNavigator navi = d as ImageNavigator;
				navi.ui_textlockNaviImageRate.Text = "(" + e.NewValue.ToString() + "%)";
			}
		}

		public event MarginChangedEventHandler marginChanged;
		public event RoutedEventHandler navigatorClose;

		public ImageNavigator()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The sizes must be non-zero, since the thumbnail size and the viewport rectangle divide
		/// by them.
		/// </summary>
		public ImageNavigator(double MainImageWidth, double MainImageHeight, double MainViewerWidth, double MainViewerHeight,
			ImageSource MainImageSource, Thickness MainImageMargin)
			: this()
		{
			mainImageWidth = MainImageWidth;
			mainImageHeight = MainImageHeight;
			mainViewerWidth = MainViewerWidth;
			mainViewerHeight = MainViewerHeight;
			mainImageMargin = MainImageMargin;
			mainSource = MainImageSource;

			ImageNavigatorSetting();

			ui_gridNaviBody.Loaded += new RoutedEventHandler(ui_gridNaviBody_Loaded);

			this.MouseLeftButtonDown += new MouseButtonEventHandler(Navigator_MouseLeftButtonDown);
			this.MouseMove += new MouseEventHandler(Navigator_MouseMove);
			this.MouseUp += new MouseButtonEventHandler(Navigator_MouseUp);

			ui_gridNaviBody.MouseLeftButtonDown += new MouseButtonEventHandler(ui_gridNaviBody_MouseLeftButtonDown);
			ui_gridNaviBody.MouseMove += new MouseEventHandler(ui_gridNaviBody_MouseMove);
			ui_gridNaviBody.MouseLeftButtonUp += new MouseButtonEventHandler(ui_gridNaviBody_MouseLeftButtonUp);

			ui_buttonNaviClose.Click += new RoutedEventHandler(ui_buttonNaviClose_Click);
		}

		private void ui_buttonNaviClose_Click(object sender, RoutedEventArgs e)
		{
			if(navigatorClose != null)
				navigatorClose(this, null);
		}

		/// <summary>
		/// Maps the main image margin onto thumbnail coordinates, e.g. margin left -600 on an
		/// 1800-wide image with a 180-wide thumbnail gives x 60; a 900-wide viewer gives a
		/// rectangle 90 wide. The stroke size is capped at the thumbnail size.
		/// </summary>
		private void NaviViewerSizeChanged()
		{
			double _left = mainImageMargin.Left * -1 * ui_imageNaviBackPhoto.Width / mainImageWidth;
			double _top = mainImageMargin.Top * -1 * ui_imageNaviBackPhoto.Height / mainImageHeight;
			double _right = mainImageMargin.Right * -1 * ui_imageNaviBackPhoto.Width / mainImageWidth;
			double _bottom = mainImageMargin.Bottom * -1 * ui_imageNaviBackPhoto.Height / mainImageHeight;

			// A positive margin means the image edge lies inside the viewer, so the rectangle
			// starts at the thumbnail edge.
			if (_left <= 0) _left = 0;
			if (_top <= 0) _top = 0;
			if (_right <= 0) _right = 0;
			if (_bottom <= 0) _bottom = 0;

			ui_rectNaviInClipPhoto.Rect = new Rect(_left, _top,
				mainViewerWidth / mainImageWidth * ui_imageNaviBackPhoto.Width, mainViewerHeight / mainImageHeight * ui_imageNaviBackPhoto.Height);
			ui_rectNaviCliPhotoStroke.Width = mainViewerWidth * ui_imageNaviBackPhoto.Width / mainImageWidth >= ui_imageNaviBackPhoto.Width
				? ui_imageNaviBackPhoto.Width : mainViewerWidth * ui_imageNaviBackPhoto.Width / mainImageWidth;
			ui_rectNaviCliPhotoStroke.Height = mainViewerHeight * ui_imageNaviBackPhoto.Height / mainImageHeight >= ui_imageNaviBackPhoto.Height
				? ui_imageNaviBackPhoto.Height : mainViewerHeight * ui_imageNaviBackPhoto.Height / mainImageHeight;
			ui_rectNaviCliPhotoStroke.Margin = new Thickness(_left, _top, 0, 0);
		}

		/// <summary>
		/// Pads the thumbnail by 6 and 24, with a 126 minimum, e.g. 180x90 gives 186x126, then
		/// docks the panel 10 from the viewer's bottom-right corner.
		/// </summary>
		private void ui_gridNaviBody_Loaded(object sender, RoutedEventArgs e)
		{
			double _width = ui_imageNaviBackPhoto.Width >= 120 ? ui_imageNaviBackPhoto.Width + 6 : 126;
			double _height = ui_imageNaviBackPhoto.Height >= 102 ? ui_imageNaviBackPhoto.Height + 24 : 126;

			this.Width = _width;
			this.Height = _height;

			double _mLeft = mainViewerWidth - _width - 10;
			double _mRight = 10;
			double _mTop = mainViewerHeight - _height - 10;
			double _mBottom = 10;
			this.Margin = new Thickness(_mLeft, _mTop, _mRight, _mBottom);
		}

		/// <summary>
		/// When one side's margin is non-negative and the opposite side's is negative, the image
		/// has been pulled inside the viewer on that side, so it is pinned there. E.g. viewer 800,
		/// image 1200, left 50, right -450 gives left 0, right -400.
		/// </summary>
		public void navigatorExceptionCheck(double left, double top, double right, double bottom)
		{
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

				if(marginChanged != null)
					marginChanged(this, new MarginChangedEventArgs(new Thickness(left, top, right, bottom)));
		}

		/// <summary>
		/// Fits the thumbnail to 180 wide for landscape or square images and 162 tall for portrait,
		/// e.g. 1600x900 gives 180x90 and 900x1600 gives about 91x162.
		/// </summary>
		private void ImageNavigatorSetting()
		{
			double _width = 0, _height = 0;

			if (mainImageWidth >= mainImageHeight)
			{
				_width = 180;
				_height = 180 * mainImageHeight / mainImageWidth;
			}
			if (mainImageHeight > mainImageWidth)
			{
				_height = 162;
				_width = 162 * mainImageWidth / mainImageHeight;
			}

			ui_imageNaviBackPhoto.Width = ui_imageNaviClipPhoto.Width = _width;
			ui_imageNaviBackPhoto.Height = ui_imageNaviClipPhoto.Height = _height;

			NaviViewerSizeChanged();
		}

		/// <summary>
		/// Presses over the thumbnail body are left to the panning handlers.
		/// </summary>
		void Navigator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ui_gridNaviBody.IsMouseOver)
			{
				return;
			}

			ptDown = e.GetPosition(this);
			e.MouseDevice.Capture(this);
		}

		/// <summary>
		/// Moves the panel by the drag delta, pinning it to the viewer edge it crosses, with the
		/// opposite margin set from the viewer size and ActualWidth or ActualHeight.
		/// </summary>
		void Navigator_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.MouseDevice.Captured != this) return;

			Point ptMove = e.GetPosition(this);

			double dx = ptMove.X - ptDown.X;
			double dy = ptMove.Y - ptDown.Y;

			double _mLeft = Margin.Left + dx;
			double _mRight = Margin.Right - dx;
			double _mTop = Margin.Top + dy;
			double _mBottom = Margin.Bottom - dy;
			if (_mLeft <= 0 && _mRight > 0)
			{
				_mLeft = 0;
				_mRight = mainViewerWidth - this.ActualWidth;
			}
			if (_mRight <= 0 && _mLeft > 0)
			{
				_mRight = 0;
				_mLeft = mainViewerWidth - this.ActualWidth;
			}
			if (_mTop <= 0 && _mBottom > 0)
			{
				_mTop = 0;
				_mBottom = mainViewerHeight - this.ActualHeight;
			}

			if (_mBottom <= 0 && _mTop > 0)
			{
				_mBottom = 0;
				_mTop = mainViewerHeight - this.ActualHeight;
			}

			this.Margin = new Thickness(_mLeft, _mTop, _mRight, _mBottom);
		}

		/// <summary>
		/// Ends a panel drag.
		/// </summary>
		void Navigator_MouseUp(object sender, MouseButtonEventArgs e)
		{
			e.MouseDevice.Capture(null);
		}

		/// <summary>
		/// Panning is ignored when the whole image already fits in the viewer.
		/// </summary>
		void ui_gridNaviBody_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if ((mainViewerWidth >= mainImageWidth) && (mainViewerHeight >= mainImageHeight))
			{
				return;
			}
			else
			{
				ptDown = e.GetPosition(ui_imageNaviBackPhoto);

				// Offset of the click from the thumbnail centre, scaled to main image units:
				// thumbnail 180, image 1800, click x 120 gives 300.
				double _dx = (ptDown.X - ui_imageNaviBackPhoto.Width / 2) * mainImageWidth / ui_imageNaviBackPhoto.Width;
				double _dy = (ptDown.Y - ui_imageNaviBackPhoto.Height / 2) * mainImageHeight / ui_imageNaviBackPhoto.Height;

				// Starts from the centred margin and shifts it, so with a 900 viewer, left is -450
				// - 300 = -750 and right is -450 + 300 = -150.
				double _left = (mainViewerWidth - mainImageWidth) / 2 - _dx;
				double _top = (mainViewerHeight - mainImageHeight) / 2 - _dy;
				double _right = (mainViewerWidth - mainImageWidth) / 2 + _dx;
				double _bottom = (mainViewerHeight - mainImageHeight) / 2 + _dy;

				// Capture on the thumbnail image is what enables the following MouseMove panning.
				e.MouseDevice.Capture(ui_imageNaviBackPhoto);

				navigatorExceptionCheck(_left, _top, _right, _bottom);
			}
		}

		void ui_gridNaviBody_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.MouseDevice.Captured != ui_imageNaviBackPhoto) return;

			// ptDown is replaced on every move, so each delta is measured from the previous
			// position, not from the press.
			Point _ptTemp = ptDown;
			ptDown = e.GetPosition(ui_imageNaviBackPhoto);

			double dx = (ptDown.X - _ptTemp.X) * mainImageWidth / ui_imageNaviBackPhoto.Width;		//요건 실제 이미지뷰에서 변화될 양
			double dy = (ptDown.Y - _ptTemp.Y) * mainImageHeight / ui_imageNaviBackPhoto.Height;

			// The delta is applied to the stored margin, which only changes through the two public
			// update methods.
			double _left = mainImageMargin.Left - dx;
			double _right = mainImageMargin.Right + dx;
			double _top = mainImageMargin.Top - dy;
			double _bottom = mainImageMargin.Bottom + dy;

			navigatorExceptionCheck(_left, _top, _right, _bottom);
		}

		void ui_gridNaviBody_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			e.MouseDevice.Capture(null);
		}

		/// <summary>
		/// Called by the host when the viewer resizes or the image moves; the rectangle is
		/// recomputed only when it is not Rect.Empty.
		/// </summary>
		public void NaviViewerSizeChanged(Thickness MainImageMargin, double MainViewerWidth, double MainViewerHeight)
		{
			mainImageMargin = MainImageMargin;
			mainViewerWidth = MainViewerWidth;
			mainViewerHeight = MainViewerHeight;

			if (!ui_rectNaviInClipPhoto.Rect.IsEmpty)
				NaviViewerSizeChanged();
		}

		/// <summary>
		/// Called by the host when the main image size changes, such as on zoom.
		/// </summary>
		public void NaviReFresh(double MainImageWidth, double MainImageHeight, Thickness MainImageMargin)
		{
			mainImageWidth = MainImageWidth;
			mainImageHeight = MainImageHeight;
			mainImageMargin = MainImageMargin;

			if (!ui_rectNaviInClipPhoto.Rect.IsEmpty)
				NaviViewerSizeChanged();
		}
	}
	public delegate void MarginChangedEventHandler(object sender, MarginChangedEventArgs e);
}
