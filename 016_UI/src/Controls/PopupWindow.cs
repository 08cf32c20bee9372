using System.Windows;
using UI.ViewUtil;
using System.Windows.Controls;

namespace UI.Controls
{
    //윈도우는 크기를 키우거나 줄일 수 있기 때문에 minWidth minHegith 같은것은 윈도우의 포문제라고 이해하고 별도로 이런 것은 정하지 말자.
    public class PopupWindow : Window
    {

       public PopupWindow(POPUPTYPE type)
            : base()
        {
        }

        /// <summary>
        /// Height adds a fixed 26 to the content, so content 300 high gives a 326 window.
        /// </summary>
        private void childElement_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = (sender as UserControl).ActualWidth;
            this.Height = (sender as UserControl).ActualHeight + 26;
        }
    }
}
