/*
 * Forwards add-folder button clicks to subscribers through an event, and opens help popups whose
 * kind is chosen from the clicked button's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using UI.ViewUtil;

namespace AllShareContents.View
{
    public partial class ContentsUseGuide : UserControl
    {
        /// <summary>
        /// Raised with the original sender and event args of the add-folder click.
        /// </summary>
        public event EventHandler<EventArgs> AddFolderButtonClick;

        public ContentsUseGuide()
        {
            InitializeComponent();
        }

        private void ui_buttonAddFolder_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click is ignored.
            if (AddFolderButtonClick != null)
            {
                AddFolderButtonClick(sender, e);
            }
        }

        private void ui_buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            Button clickButton = sender as Button;
            // A non-Button sender gets the parameterless help popup.
            if (clickButton == null)
            {
                Helper.ViewHelpPopup();
            }
            else
            {
                // A Button with a null Tag opens no popup.
                if (clickButton.Tag != null)
                {
                    // Tags other than PC, CAMERA or PHONE keep BASIC; Tag "PHONE" gives
                    // MOBILE_SUPPORT.
                    HELPPOPUPTYPE helptype = HELPPOPUPTYPE.BASIC;
                    switch (clickButton.Tag.ToString())
                    {
                        case "PC": helptype = HELPPOPUPTYPE.PC_SUPPORT; break;
                        case "CAMERA": helptype = HELPPOPUPTYPE.CAMERA_SUPPORT; break;
                        case "PHONE": helptype = HELPPOPUPTYPE.MOBILE_SUPPORT; break;
                    }
                    Helper.ViewHelpPopup(helptype);
                }
            }
        }
    }
}
