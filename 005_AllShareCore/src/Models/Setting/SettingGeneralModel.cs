/*
 * Holds the general settings in fields that are seeded from RegistryManager when an instance is
 * constructed. A settings page edits a Clone. Each property setter marks the copy IsChanged and
 * announces the property, and Save writes all six values back to the registry whichever of them
 * changed.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Util;
using AllShareCore.Models.Event;

namespace AllShareCore.Models.Setting
{
    /// <summary>
    /// The general settings page: read from the registry when made, edited on a copy (Clone) and
    /// written back by SettingInformation.General when the copy is accepted.
    /// </summary>
    [Serializable]
    public class SettingGeneralModel : ICloneable
    {
        private bool isChanged;
        /// <summary>
        /// Field initializers run on construction but not on BinaryFormatter deserialization, so a
        /// clone keeps the values of its source, edits included, instead of rereading the registry.
        /// </summary>
        private int playingTime = RegistryManager.PlayingTime;
        private bool isPlayContinously = RegistryManager.IsPlayContinously;
        private bool useScreenSavorOnPlaying = RegistryManager.UseScreenSavorOnPlaying;
        private bool isAutoUpdateCheck = RegistryManager.IsAutoUpdateCheck;
        private bool isPlayerScreenAnimationCheck = RegistryManager.IsPlayerScreenAnimationCheck;
        private string selectedLanguage = RegistryManager.LanguageCulture;

        /// <summary>
        /// Not serialized, so a clone starts with no subscribers.
        /// </summary>
        [NonSerialized]
        public OnPropertyChanged PropertyChanged;

        /// <summary>
        /// Setting this directly does not go through Changed, so a caller can reset it to false. It
        /// is serialized, so a clone of a changed object is marked changed too.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }

        /// <summary>Seconds an image stays on screen.</summary>
        public int PlayingTime
        {
            get { return playingTime; }
            set { playingTime = value; Changed("PlayingTime"); }
        }

        /// <summary>The slide interval of the image players: the same setting as PlayingTime.</summary>
        public double ImagePlayInterval
        {
            // The int seconds widen to double. Assigning PlayingTime raises only PlayingTime, not
            // this name.
            get { return playingTime; }
        }

        public bool IsPlayContinously
        {
            get { return isPlayContinously; }
            set { isPlayContinously = value; Changed("IsPlayContinously"); }
        }

        public bool UseScreenSavorOnPlaying
        {
            get { return useScreenSavorOnPlaying; }
            set { useScreenSavorOnPlaying = value; Changed("UseScreenSavorOnPlaying"); }
        }

        public bool IsAutoUpdateCheck
        {
            get { return isAutoUpdateCheck; }
            set { isAutoUpdateCheck = value; Changed("IsAutoUpdateCheck"); }
        }

        public bool IsPlayerScreenAnimationCheck
        {
            get { return isPlayerScreenAnimationCheck; }
            set { isPlayerScreenAnimationCheck = value; Changed("IsPlayerScreenAnimationCheck"); }
        }

        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            set { selectedLanguage = value; Changed("SelectedLanguage"); }
        }

        /// <summary>Writes every value to the registry.</summary>
        public void Save()
        {
            // Every value is written, so an unchanged one is written again with the value that was
            // read.
            RegistryManager.PlayingTime = playingTime;
            RegistryManager.IsPlayContinously = isPlayContinously;
            RegistryManager.UseScreenSavorOnPlaying = useScreenSavorOnPlaying;
            RegistryManager.IsAutoUpdateCheck = isAutoUpdateCheck;
            RegistryManager.IsPlayerScreenAnimationCheck = isPlayerScreenAnimationCheck;
            RegistryManager.LanguageCulture = selectedLanguage;
        }

        /// <summary>
        /// Makes a deep copy by serializing to memory and reading it back. This works only while
        /// the type stays [Serializable] and all its fields can be serialized.
        /// </summary>
        public object Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, this);
                ms.Position = 0;
                return bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// IsChanged is raised before the edited property's own name.
        /// </summary>
        private void Changed(string propertyName)
        {
            IsChanged = true;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
