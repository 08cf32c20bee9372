/*
 * Code-behind for the general settings page, linking the language combo box and the play-mode
 * radio buttons to SettingGeneralViewModel. The data context change supplies the language list.
 * The first Loaded sorts that list by display text and selects the current language, and only then
 * attaches the selection handler, so later user choices are written back as culture values. Radio
 * button clicks set the continuous-play flag from the state of one button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using UI.Controls;
using AllShareCore.Util;
using System.Windows.Interop;
using UI.ViewUtil;
using AllShareSetting.SettingViewModels;
using System.Windows.Controls.Primitives;

namespace AllShareSetting.View.Page
{
    /// <summary>
    /// PageSettingGeneral.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageSettingGeneral : UserControl
    {
        /// <summary>
        /// Guards the one-time setup in the Loaded handler, since a WPF control raises Loaded again
        /// each time it re-enters the visual tree.
        /// </summary>
        public bool isLoaded = false;

        public PageSettingGeneral()
        {
            InitializeComponent();

            // Attached on the panel, so the routed Click of any button inside it reaches this one
            // handler.
            ui_panelRadioButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(RadioButton_Click));
            Loaded += new RoutedEventHandler(PageSettingGeneral_Loaded);
            DataContextChanged += new DependencyPropertyChangedEventHandler(PageSettingGeneral_DataContextChanged);
        }

        void PageSettingGeneral_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SettingGeneralViewModel settingVM = DataContext as SettingGeneralViewModel;
            if (settingVM != null)
            {
                ui_cbbLanguage.ItemsSource = settingVM.LanguageList;
            }

            // The display and value paths are set even when the context is not the expected view
            // model.
            ui_cbbLanguage.DisplayMemberPath = "LanguageText";
            ui_cbbLanguage.SelectedValuePath = "LanguageCulture";
        }

        private void RadioButton_Click(Object sender, RoutedEventArgs e)
        {
            SettingGeneralViewModel settingVM = DataContext as SettingGeneralViewModel;
            if (settingVM != null)
            {
                // Whichever button was clicked, only ui_buttonRelay decides the flag: checked
                // means continuous play, and anything else turns it off.
                if (ui_buttonRelay.IsChecked == true)
                {
                    settingVM.IsPlayContinously = true;
                }
                else
                {
                    settingVM.IsPlayContinously = false;
                }
            }
        }

        private void PageSettingGeneral_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
            {
                isLoaded = true;
                //LanguageText 정렬로 보여주기 
                ui_cbbLanguage.Items.SortDescriptions.Clear();
                SortDescription sort = new SortDescription("LanguageText", ListSortDirection.Ascending);
                // The sort is applied to the items view, so the shown order changes without
                // reordering LanguageList itself.
                ui_cbbLanguage.Items.SortDescriptions.Add(sort);
                ui_cbbLanguage.Items.Refresh();

                SettingGeneralViewModel settingVM = DataContext as SettingGeneralViewModel;
                if (settingVM != null)
                {
                    ui_cbbLanguage.SelectedValue = settingVM.SelectedLanguage;
                }

                // Attached after the initial SelectedValue assignment, so that assignment does not
                // write back to the view model.
                ui_cbbLanguage.SelectionChanged += new SelectionChangedEventHandler(ui_cbbLanguage_SelectionChanged);
            }
        }

        private void ui_cbbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingGeneralViewModel settingVM = DataContext as SettingGeneralViewModel;
            if (settingVM != null)
            {
                // SelectedValue is the LanguageCulture of the chosen item, as set by
                // SelectedValuePath.
                settingVM.SelectedLanguage = (String)ui_cbbLanguage.SelectedValue;
            }
        }

       
    }
}
