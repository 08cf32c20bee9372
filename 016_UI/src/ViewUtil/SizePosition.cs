/*
 * Mutable holder for a width, height, top and left; the constructor takes them in that order and
 * does not validate them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace UI.ViewUtil
{
    public class SizePosition
    {
        public SizePosition(double width, double height, double top, double left)
        {
            Width = width;
            Height = height;
            Top = top;
            Left = left;
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Top { get; set; }

        public double Left { get; set; }
    }
}
