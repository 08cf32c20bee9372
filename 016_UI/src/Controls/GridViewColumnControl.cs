using System.ComponentModel;
using System.Windows.Controls;

namespace UI.Controls
{
    /// <summary>
    /// Grid view column whose width stays between MinWidth and MaxWidth.
    /// </summary>
    public class GridViewColumnControl : GridViewColumn
    {
        private double minWidth = 0;
        private double maxWidth = double.PositiveInfinity;

        public double MinWidth
        {
            get { return minWidth; }
            set { minWidth = value; ClampWidth(); }
        }

        public double MaxWidth
        {
            get { return maxWidth; }
            set { maxWidth = value; ClampWidth(); }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "Width")
            {
                ClampWidth();
            }
        }

        private void ClampWidth()
        {
            // An automatic (NaN) width is left to the layout.
            if (Width < minWidth) Width = minWidth;
            else if (Width > maxWidth) Width = maxWidth;
        }
    }
}
