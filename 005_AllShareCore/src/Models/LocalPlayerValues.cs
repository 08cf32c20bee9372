/*
 * Holds four view options of the local player with their defaults. Every assignment raises
 * LocalPlayerPropertyChanged with the property's name, even when the value is unchanged, so
 * listeners can apply the option again.
 */
using AllShare.Media.Player;
using AllShareCore.Models.Event;

namespace AllShareCore.Models
{
    /// <summary>
    /// The local player's view options (screen size, ratio, caption size and sync), kept per player
    /// controller; each change is announced through LocalPlayerPropertyChanged.
    /// </summary>
    public class LocalPlayerValues
    {
        private EAdjustScreen adjustScreen = EAdjustScreen.FIT_TO_SCREEN;
        private EScreenRatio screenRatio = EScreenRatio.Default;
        /// <summary>
        /// The caption size starts at the CaptionSize.DefaultCaption value taken as an int, and the
        /// sync offset starts at zero.
        /// </summary>
        private int captionFontSize = (int)CaptionSize.DefaultCaption;
        private long captionSyncValue;

        /// <summary>
        /// Handlers receive this object and the name of the changed property.
        /// </summary>
        public event OnPropertyChanged LocalPlayerPropertyChanged;

        public EAdjustScreen AdjustScreen
        {
            get { return adjustScreen; }
            set
            {
                adjustScreen = value;
                NotifyLocalPlayerPropertyChanged("AdjustScreen");
            }
        }

        public EScreenRatio ScreenRatio
        {
            get { return screenRatio; }
            set
            {
                screenRatio = value;
                NotifyLocalPlayerPropertyChanged("ScreenRatio");
            }
        }

        public int CaptionFontSize
        {
            get { return captionFontSize; }
            set
            {
                captionFontSize = value;
                NotifyLocalPlayerPropertyChanged("CaptionFontSize");
            }
        }

        public long CaptionSyncValue
        {
            get { return captionSyncValue; }
            set
            {
                captionSyncValue = value;
                NotifyLocalPlayerPropertyChanged("CaptionSyncValue");
            }
        }

        /// <summary>
        /// Public, so callers can announce a property again without changing it. Does nothing while
        /// nobody listens.
        /// </summary>
        public void NotifyLocalPlayerPropertyChanged(string propertyName)
        {
            if (LocalPlayerPropertyChanged != null)
            {
                LocalPlayerPropertyChanged(this, propertyName);
            }
        }
    }
}
