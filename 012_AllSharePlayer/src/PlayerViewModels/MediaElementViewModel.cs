/*
 * Wraps a media item model for binding. Almost every property reads or writes straight through to
 * the model, and PlayItemNum is the only value this view model stores itself. Both of the model's
 * change events are forwarded under their original names, except three names that are filtered
 * out. OnDispose detaches those handlers and releases the model.
 */
using System;
using System.Windows.Media.Imaging;

using Common.Util;

using AllShare.Media.Player;

using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShare.Media;

namespace AllSharePlayer.PlayerViewModels
{
    //This VM is a Proxy of MediaElementModel.
    public class MediaElementViewModel : ViewModelBase
    {
        private MediaElementModel _playItemM;

        /// <summary>
        /// Defaults to -1 and raises a notification only when the value actually changes.
        /// </summary>
        private int playItemNum = -1;
        public int PlayItemNum
        {
            get { return playItemNum; }
            set
            {
                if (value == playItemNum)
                {
                    return;
                }
                playItemNum = value;
                OnPropertyChanged("PlayItemNum");
            }
        }
        //Proxy Properties
        public int			PlayItemID			{ get { return _playItemM.PlayItemID; } }
        public string		Title				{ get { return _playItemM.Title; } }
        public string		DurationString		{ get { return _playItemM.DurationString; } }
        public Int64		Duration			{ get { return _playItemM.Duration; } }
        public MediaType	MediaElementType	{ get { return _playItemM.MediaElementType; } }
        public PlayerState  PlayState   
        { 
            // Returns EJECTED once OnDispose has released the model.
            get { return _playItemM != null ? _playItemM.PlayState : PlayerState.EJECTED; }                
            set
            {
                // The setter writes to the model after an equality check and raises no
                // notification of its own.
                if(value == _playItemM.PlayState)
                {
                    return;
                }
                _playItemM.PlayState = value;
            }
        }
        public bool         IsBGM
        {
            get { return _playItemM.IsBGM; }
            set
            {
                if(value == _playItemM.IsBGM)
                {
                    return;
                }
                _playItemM.IsBGM = value;
            }
        }
        /// <summary>
        /// Always false, whatever the model holds.
        /// </summary>
        public bool IsEnabled { get { return false; } }        
        public string FileLocation { get { return _playItemM.FileLocation; } }
        /// <summary>
        /// The model's size is turned into text with ToString, with no unit formatting.
        /// </summary>
        public string FileSize { get { return _playItemM.FileSize.ToString(); } }
        public string ThumbnailUri { get { return _playItemM.ThumbnailUri; } }
        public BitmapSource Thumbnail { get { return _playItemM.Thumbnail; } }
        
		public int	Rating         
		{ 
			// Rating maps onto the model's Preference. A changed value is written through
			// SetPreferenceToDB.
			get{ return _playItemM.Preference; }
			set
            {
                if(value == _playItemM.Preference)
                {
                    return;
                }
                _playItemM.SetPreferenceToDB(value);                
            }
		}
        public bool         IsPlayable      { get { return _playItemM.IsPlayable; } }
        public bool         IsConnected     { get { return _playItemM.IsConnected; } }
        public bool         IsSharedMedia   { get { return _playItemM.IsSharedMedia; } }
        public bool         CanPlay         { get { return _playItemM.CanPlay; } }
        public bool         IsEditable      { get { return _playItemM.IsEditable; } }

        public MediaElementViewModel(MediaElementModel _playItemM)
        {
            this._playItemM = _playItemM;
            // Both model events go to the same forwarder, so either kind of change refreshes the
            // matching property here.
            _playItemM.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
            _playItemM.PlayerPropertyChanged += new OnPlayerPropertyChanged(OnPropertyChanged);
        }

        //Called if ViewModel was closed. Channel for detaching event-handler or disposing the thread or the object.
        protected override void OnDispose()
        {
            _playItemM.PropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
            _playItemM.PlayerPropertyChanged -= new OnPlayerPropertyChanged(OnPropertyChanged);
            // After the handlers are removed, the model reference is cleared. From then on
            // PlayState falls back to EJECTED.
            _playItemM = null;
        }

        public MediaElementModel GetModel()
        {
            return this._playItemM;
        }
        public void OnPropertyChanged(Object sender, string propertyName)
        {
            // Changes to IsVertical, LastPlayedDate and PlayCount are dropped. Every other name is
            // re-raised unchanged, so the view refreshes only those properties.
            if (propertyName == "IsVertical" ||
                propertyName == "LastPlayedDate" ||
                propertyName == "PlayCount")
            {
                return;
            }
            else
            {
                OnPropertyChanged(propertyName);
            }
        }
    }
}
