/*
 * Wraps a PlayListItemModel for binding: the ID and type are read straight from the model, and
 * setting the name writes it to the model and raises a change. The constructor relays every
 * property change the model reports under the same name, and OnDispose removes that relay.
 */
using AllShareCore.Models;
using Common.Util;

namespace AllShareContents.ViewModel.Library
{
    public class PlayListItemViewModel : ViewModelBase
    {
        private PlayListItemModel _playItemM;

        public PlayListItemModel GetModel
        {
            get { return _playItemM; }
        }

        public string PlayListID
        {
            get { return _playItemM.PlayListID; }
        }

        public EPlayListType PlayListType
        {
            get { return _playItemM.PlayListType; }
        }

        public string PlayListName
        {
            get { return _playItemM.PlayListName; }
            set {
                _playItemM.PlayListName = value;
                OnPropertyChanged("PlayListName");
            }
        }

        public PlayListItemViewModel(PlayListItemModel _playItemM)
        {
            this._playItemM = _playItemM;

            // The model's event passes the sender and a property name; the overload below raises
            // the same name on this view model.
            _playItemM.PropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            // Removal works with a new delegate because delegates compare equal by target and
            // method.
            _playItemM.PropertyChanged -= new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
        }

        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
