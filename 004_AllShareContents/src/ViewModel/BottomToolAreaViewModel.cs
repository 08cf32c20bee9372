using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;

namespace AllShareContents.ViewModel
{
    /// <summary>
    /// State of the contents screen's bottom tool bar: whether the current list has a selection
    /// that the save, send and play buttons can act on.
    /// </summary>
    public class BottomToolAreaViewModel : ViewModelBase
    {
        private bool existSelectedContents;

        public bool ExistSelectedContents
        {
            get { return existSelectedContents; }
            set
            {
                if (existSelectedContents == value)
                    return;
                existSelectedContents = value;
                OnPropertyChanged("ExistSelectedContents");
            }
        }

        public BottomToolAreaViewModel()
        {
            ContentsMainModel.Instance.CurrentContentsList.OnSelectionChanged += new OnMediaElementListSelectionChanged(OnSelectionChanged);
        }

        protected override void OnDispose()
        {
            ContentsMainModel.Instance.CurrentContentsList.OnSelectionChanged -= new OnMediaElementListSelectionChanged(OnSelectionChanged);
        }

        private void OnSelectionChanged(object sender)
        {
            MediaElementListModel list = sender as MediaElementListModel;
            ExistSelectedContents = list.SelectedItems.Count > 0;
        }
    }
}
