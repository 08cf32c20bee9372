/*
 * A search bar: a combo box picks the field to search and a text box holds the search text, and
 * every text edit starts a new search. Each constructor call rebuilds the shared SearchItemDic,
 * which maps each list type to the field choices its combo box offers. On Loaded the control binds
 * CurrnetListType from its data context and pushes SearchCondition and SearchText back to it one
 * way. After that, a change of list type refills the combo box through SetComboBox. A guide text
 * block and a delete button are shown or hidden as the text box empties, fills or loses focus.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using AllShareContents.ViewModel;

using AllShareCore.Models;

using Common.Resources;

namespace AllShareContents.View
{
    /// <summary>
    /// SearchBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SearchBox : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// 현재 선택되어 있는 콘텐츠 리스트 타입입니다.
        /// </summary>
        public static readonly DependencyProperty CurrnetListTypeProperty =
            DependencyProperty.Register("CurrnetListType", typeof(EContentsListType), typeof(SearchBox), new PropertyMetadata(new PropertyChangedCallback(SearchBox.OnCurrnetListTypeChanged)));


        /// <summary>
        /// 검색 조건을 전달합니다.
        /// </summary>
        public static readonly DependencyProperty SearchConditionProperty =
            DependencyProperty.Register("SearchCondition", typeof(string), typeof(SearchBox));
        /// <summary>
        /// 검색어를 전달합니다.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(SearchBox));

        #endregion

        /// <summary>
        /// 리스트 타입에 따른 SearchItem 리스트를 갖습니다.
        /// </summary>
        private static Dictionary<EContentsListType, List<SearchItem>> SearchItemDic = null;

        /// <summary>
        /// SetSearchItem assigns a new static dictionary on every construction, so each new
        /// SearchBox replaces the one all instances read.
        /// </summary>
        public SearchBox()
        {
            this.InitializeComponent();
            this.Loaded += this.SearchBox_Loaded;

            SetSearchItem();
        }

        #region Property

        /// <summary>
        /// 현재 선태되어 있는 콘텐츠 리스트 타입을 갖습니다.
        /// </summary>
        public EContentsListType CurrnetListType
        {
            get { return (EContentsListType)this.GetValue(CurrnetListTypeProperty); }
        }

        /// <summary>
        /// 사용자의 선택에 따른 검색 조건입니다.
        /// </summary>
        public string SearchCondition
        {
            get { return (string)this.GetValue(SearchConditionProperty); }
            set { this.SetValue(SearchConditionProperty, value); }
        }

        /// <summary>
        /// 검색할 텍스트입니다.
        /// </summary>
        public string SearchText
        {
            get { return (string)this.GetValue(SearchTextProperty); }
            set { this.SetValue(SearchTextProperty, value); }
        }

        #endregion

        #region Event Handle

        /// <summary>
        /// CurrnetListType 의 값이 변경 되었을 때 발생하는 이벤트 핸들러 입니다.
        /// </summary>
        /// <param name="dobj">DependencyProperty를 소유한 객체</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnCurrnetListTypeChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Guards calls that come before SetSearchItem has run, such as a value set during
                // InitializeComponent of the first instance, because SetComboBox indexes
                // SearchItemDic.
                if (e.NewValue == null || SearchItemDic == null)
                    return;

                EContentsListType newValue = (EContentsListType)e.NewValue;
                SearchBox source = dobj as SearchBox;

                if (source != null)
                {
                    ComboBox search = source.ui_comboBoxSearch;
                    SetComboBox(dobj, newValue, search);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs once, because the handler removes itself. The closing SetComboBox call fills the
        /// combo box for the value read now. The changed callback fires only when a value differs
        /// from the previous one, so a bound list type equal to the enum default would otherwise
        /// leave the combo box empty.
        /// </summary>
        private void SearchBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.SearchBox_Loaded;

            // 현재 리스트 타입과 Binding
            this.SetBinding(CurrnetListTypeProperty, "CurrnetListType");
            // ViewModel로 SearchCondition OneWayToSource Binding
            Binding conditionBinding = new Binding("SearchCondition");
            // OneWayToSource makes the control the writer: each SetValue on SearchCondition is
            // copied to the data context, and nothing flows back.
            conditionBinding.Mode = BindingMode.OneWayToSource;
            this.SetBinding(SearchConditionProperty, conditionBinding);
            // ViewModel로 SearchText OneWayToSource Binding
            Binding textBinding = new Binding("SearchText");
            textBinding.Mode = BindingMode.OneWayToSource;
            this.SetBinding(SearchTextProperty, textBinding);

            // Combobox 초기화 (CurrentListType Binding 사전 처리)
            SetComboBox(this, this.CurrnetListType, this.ui_comboBoxSearch);
        }

        /// <summary>
        /// Clicking the placeholder hides it and moves focus into the text box beneath it, so
        /// typing can start at once.
        /// </summary>
        private void ui_textBlockGuide_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ui_textBlockGuide.Visibility = Visibility.Hidden;
            this.ui_textBoxSearch.Focus();
        }

        /// <summary>
        /// Every edit reruns the search. COMMAND_SearchContents takes no arguments and reads values
        /// it received through the OneWayToSource bindings, so condition and text are assigned
        /// before it is called. Empty text, or no selected field, instead clears SearchText and
        /// searches again with it.
        /// </summary>
        private void ui_textBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (this.ui_textBoxSearch.Text.Length > 0 && this.ui_comboBoxSearch.SelectedValue != null)
            {
                // ComboBox 에서 선택한 아이템을 가져옴
                ComboBoxItem comBoxItem = this.ui_comboBoxSearch.SelectedValue as ComboBoxItem;
                SearchItem item = comBoxItem.DataContext as SearchItem;

                if (comBoxItem == null || item == null)
                    return;

                this.ui_buttonDelete.Visibility = Visibility.Visible;
                this.SearchCondition = item.SearchCondition;
                this.SearchText = this.ui_textBoxSearch.Text;
                ContentsMainViewModel.Instance.TopToolAreaVM.COMMAND_SearchContents();
            }
            else
            {
                this.SearchText = "";
                ContentsMainViewModel.Instance.TopToolAreaVM.COMMAND_SearchContents();
                
                // The guide comes back only while the box has no focus; erasing text while typing
                // keeps it hidden until LostFocus.
                if (!this.ui_textBoxSearch.IsFocused)
                {
                    this.ui_textBlockGuide.Visibility = Visibility.Visible;
                }
                this.ui_buttonDelete.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Setting Text to empty raises TextChanged, which clears SearchText and reruns the search.
        /// This handler shows the guide even if the box still has focus.
        /// </summary>
        private void ui_buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            this.ui_textBoxSearch.Text = "";
            this.ui_textBlockGuide.Visibility = Visibility.Visible;
            this.ui_buttonDelete.Visibility = Visibility.Hidden;
        }

        private void ui_textBoxSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.ui_textBoxSearch.Text.Length == 0)
            {
                this.ui_textBlockGuide.Visibility = Visibility.Visible;
                this.ui_buttonDelete.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clearing Items in SetComboBox raises this event with no added item, hence the early
        /// return.
        /// </summary>
        private void ui_comboBoxSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            ComboBox comboBox = sender as ComboBox;

            if (comboBox != null)
            {
                // SetComboBox builds each item as a ComboBoxItem whose DataContext is a
                // SearchItem, which is where the condition string comes from.
                string condition = ((comboBox.SelectedItem as ComboBoxItem).DataContext as SearchItem).SearchCondition;

                this.SearchCondition = condition;

                // Switching to RecordedDate keeps the text only if regex matches equal its length.
                // '12-3' has 4 matches for 4 characters and stays, while 'ab1' has 1 for 3 and is
                // cleared, which reruns the search. An empty box passes with 0 for 0.
                if (this.SearchCondition == "RecordedDate" && Regex.Matches(this.ui_textBoxSearch.Text, "[0-9-]").Count != this.ui_textBoxSearch.Text.Length)
                {
                    this.ui_textBoxSearch.Text = "";
                }
            }
        }

        private void ui_textBoxSearch_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Under RecordedDate, input with no digit or hyphen is marked handled and never
            // reaches the text box: '5' goes through, 'x' does not.
            if (this.SearchCondition == "RecordedDate" && !Regex.IsMatch(e.Text.ToString(), "[0-9-]"))
            {
                e.Handled = true;
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// 리스트 타입에 따른 SearchItem 리스트를 생성합니다.
        /// </summary>
        private static void SetSearchItem()
        {
            // The dictionary is new on each call, so the Add calls below never meet an existing
            // key; the SearchItem objects are shared between lists.
            SearchItemDic = new Dictionary<EContentsListType, List<SearchItem>>();

            // The first argument is the localized caption, the second the condition string handed
            // to the search. Every list starts with the All item, so index 0 selects it.
            SearchItem searchItem_all = new SearchItem(Res.ASH_Content_All, "All");
            SearchItem searchItem_Title = new SearchItem(Res.ASH_Meta_Title, "Title");
            SearchItem searchItem_Artist = new SearchItem(Res.ASH_Meta_Artist, "Artis");
            SearchItem searchItem_Album = new SearchItem(Res.ASH_Meta_Album, "Album");
            SearchItem searchItem_Genre = new SearchItem(Res.ASH_Meta_Genre, "Genre");
            SearchItem searchItem_RecordedDate = new SearchItem(Res.ASH_Meta_DateCreated, "RecordedDate");

            List<SearchItem> photo_videoList = new List<SearchItem>();
            photo_videoList.Add(searchItem_all);
            photo_videoList.Add(searchItem_Title);
            photo_videoList.Add(searchItem_RecordedDate);

            List<SearchItem> musicList = new List<SearchItem>();
            musicList.Add(searchItem_all);
            musicList.Add(searchItem_Title);
            musicList.Add(searchItem_Artist);
            musicList.Add(searchItem_Album);
            musicList.Add(searchItem_Genre);

            List<SearchItem> group_PhotoList = new List<SearchItem>();
            group_PhotoList.Add(searchItem_all);
            group_PhotoList.Add(searchItem_Title);
            group_PhotoList.Add(searchItem_RecordedDate);

            // The list types of SetComboBox's last branch (playlist, transfer, backup) share this
            // one list, which holds only "All".
            List<SearchItem> group_AlbumList = new List<SearchItem>();
            group_AlbumList.Add(searchItem_all);

            SearchItemDic.Add(EContentsListType.MainVideo, photo_videoList);
            SearchItemDic.Add(EContentsListType.MainAudio, musicList);
            SearchItemDic.Add(EContentsListType.MainPhoto, group_PhotoList);
            SearchItemDic.Add(EContentsListType.InPlayList, group_AlbumList);
            SearchItemDic.Add(EContentsListType.Transfer, group_AlbumList);
            SearchItemDic.Add(EContentsListType.Backup, group_AlbumList);
        }

        /// <summary>
        /// 리스트 타입에 따라 ComBox 아이템을 조절합니다.
        /// </summary>
        /// <param name="dobj">DependencyProperty를 소유한 객체</param>
        /// <param name="currentListType">현재 리스트 타입</param>
        /// <param name="comboBox">조정할 ComBo Box</param>
        private static void SetComboBox(DependencyObject dobj, EContentsListType currentListType, ComboBox comboBox)
        {
            // ComboBox Items 초기화
            comboBox.Items.Clear();
            (dobj as SearchBox).IsEnabled = true;
            // State from an earlier list type is reset first: the items are removed, both the
            // control and the combo box are re-enabled, and the cleared SearchText reaches the
            // data context through its binding.
            comboBox.IsEnabled = true;
            (dobj as SearchBox).SearchText = "";

            // 일반 리스트
            if (currentListType == EContentsListType.MainAudio || currentListType == EContentsListType.MainPhoto || currentListType == EContentsListType.MainVideo)
            {
                // Main lists offer their own fields. SelectedIndex 0 raises SelectionChanged,
                // which sets SearchCondition to All. The device-list and shared-folder types after
                // this branch leave the combo box empty and disable the whole control.
                foreach (SearchItem item in SearchItemDic[currentListType])
                {
                    comboBox.Items.Add(new ComboBoxItem() { DataContext = item, Content = item.SearchTitle });
                }
                comboBox.SelectedIndex = 0;
            }
            else if(currentListType == EContentsListType.InDeviceList || currentListType == EContentsListType.InMyPCShareShareFolder)
            {
                (dobj as SearchBox).IsEnabled = false;
            }
            else // 그룹 리스트
            {
                // Other types keep the text box usable but lock the field to All. Any type
                // reaching here must be a key of SearchItemDic, or the indexer throws
                // KeyNotFoundException.
                comboBox.IsEnabled = false;

                foreach (SearchItem item in SearchItemDic[currentListType])
                {
                    comboBox.Items.Add(new ComboBoxItem() { DataContext = item, Content = item.SearchTitle });
                }
                comboBox.SelectedIndex = 0;
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs the caption shown in the combo box with the condition string passed on as
    /// SearchCondition.
    /// </summary>
    class SearchItem
    {
        internal SearchItem(string searchTitle, string searchCondition)
        {
            this.SearchTitle = searchTitle;
            this.SearchCondition = searchCondition;
        }

        internal string SearchTitle { get; set; }
        internal string SearchCondition { get; set; }
    }
}
