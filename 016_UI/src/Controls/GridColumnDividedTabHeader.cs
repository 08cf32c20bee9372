/*
 * A RadioButton that adds a ShadowDirection dependency property and draws its look from a default
 * style keyed to its own type, so that style's template can read the shadow value.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls
{
    public class GridColumnDividedTabHeader : RadioButton
    {
        public static readonly DependencyProperty ShadowDirectionProperty;

        static GridColumnDividedTabHeader()
        {
            ShadowDirectionProperty = DependencyProperty.Register("ShadowDirection", typeof(ShadowDirectionEnum), typeof(GridColumnDividedTabHeader));
            // Without this override the control would keep RadioButton's default style instead of
            // the style keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridColumnDividedTabHeader), new FrameworkPropertyMetadata(typeof(GridColumnDividedTabHeader)));
        }
        public GridColumnDividedTabHeader()
            : base()
        { 
        }

        public ShadowDirectionEnum ShadowDirection
        {
            get { return (ShadowDirectionEnum)GetValue(ShadowDirectionProperty); }
            set { SetValue(ShadowDirectionProperty, value); }
        }
    }
}
