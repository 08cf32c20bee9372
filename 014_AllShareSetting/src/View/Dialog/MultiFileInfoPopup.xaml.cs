/*
 * Shows a summary popup for several selected files, reading its values from whatever object is the
 * DataContext. Those values are read by property name through reflection. Loaded fills in the item
 * count and focuses the confirm button once. DataContextChanged hides the media type panel unless
 * the context reports IsAllSamMediaType as true. Confirm closes the popup with OK.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Resources;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Commands;
using UI.Controls;
using UI.ViewUtil;

namespace AllShareSetting.View.Dialog
{
    public partial class MultiFileInfoPopup : UserControl
    {
        public MultiFileInfoPopup()
        {
            InitializeComponent();
            this.DataContextChanged += MultiFileInfoPopup_DataContextChanged;
            this.Loaded += MultiFileInfoPopup_Loaded;
        }

        void MultiFileInfoPopup_Loaded(object sender, RoutedEventArgs e)
        {

            this.Loaded -= MultiFileInfoPopup_Loaded;

            // The as int? cast yields null for anything that is not a boxed int, and null is then
            // treated as zero. For a count of 3, the TotalCount resource is formatted with 3.
            int? selectedCount = UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.DataContext, "SelectedItemsCount") as int?;
            if (!selectedCount.HasValue)
                selectedCount = 0;

            ui_textblockItemCount.Text = string.Format(Common.Resources.Res.ASH_Common_TotalCount, selectedCount);

            ui_buttonConfirm.Focus();
        }

        private void MultiFileInfoPopup_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null here means the property is missing or unset, and it is handled before the
            // bool cast below, which would throw on null.
            if (UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.DataContext, "IsAllSamMediaType") == null)
            {
                ui_panelMediaType.Visibility = Visibility.Collapsed;
                return;
            }

            bool isAllSam = (bool)UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.DataContext, "IsAllSamMediaType");
            // This handler only ever collapses the panel and never makes it visible again. A later
            // DataContext with true leaves an already collapsed panel hidden.
            if (!isAllSam)
            {
                ui_panelMediaType.Visibility = Visibility.Collapsed;
            }
        }

        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }
    }
}
