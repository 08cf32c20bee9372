/*
 * Shows a device information popup with a confirm button and a clickable website line. The confirm
 * button gets focus on the first load, and clicking it closes the popup with OK. Clicking the
 * website text opens it in the browser, but only when the text is an absolute http or https
 * address.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Resources;
using AllShareCore.Models;
using UI.Controls;

namespace AllShareSetting.View.Dialog
{
    public partial class DeviceInfoPopup : UserControl
    {
        public DeviceInfoPopup()
        {
            InitializeComponent();
            // Unsubscribed on first run, because Loaded can fire again if the control is
            // re-parented.
            this.Loaded += DeviceInfoPopup_Loaded;
        }

        private void DeviceInfoPopup_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= DeviceInfoPopup_Loaded;
            ui_buttonConfirm.Focus();
        }

        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_textBlockWebsite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A failure is silently ignored, so nothing happens. That includes a sender that is
            // not a TextBlock or a failed process start.
            try
            {
                Uri website;
                if (!Uri.TryCreate((sender as TextBlock).Text, UriKind.Absolute, out website)
                    || (website.Scheme != Uri.UriSchemeHttp && website.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                Process proc = new Process();
                // The validated absolute URI is passed to explorer.exe, which hands it to the
                // default browser.
                proc.StartInfo.FileName = @"explorer.exe";
                proc.StartInfo.Arguments = website.AbsoluteUri;
                proc.StartInfo.UseShellExecute = true;
                proc.Start();
            }
            catch { }

        }
    }
}
