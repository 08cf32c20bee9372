/*
 * Holds one chapter entry for a local player: a frozen thumbnail, a display text for the position
 * and a numeric position, each raising change notice when set.
 */
using Common.Util;
using System;
using System.Windows.Media.Imaging;

namespace AllShareContents.ViewModel.Popup.LocalPlayer
{
    public class ChapterItemViewModel : ViewModelBase
    {
        BitmapSource chapterThumbnail = null;
        public BitmapSource ChapterThumbnail
        {
            get { return this.chapterThumbnail; }
            set
            {
                // Any exception is swallowed. For example, with null, CanFreeze throws, the field
                // stays null and no change notice is raised. Freezing makes the bitmap readable
                // from other threads.
                try
                {
                    this.chapterThumbnail = value;

                    if (chapterThumbnail.CanFreeze)
                        chapterThumbnail.Freeze();
                    OnPropertyChanged("ChapterThumbnail");
                }
                catch
                {

                }
            }
        }

        string stringPosition = "00:00";
        public string StringPosition
        {
            get { return this.stringPosition; }
            set
            {
                this.stringPosition = value;
                OnPropertyChanged("StringPosition");
            }
        }

        long positionValue = 0;
        public long PositionValue
        {
            get { return this.positionValue; }
            set
            {
                this.positionValue = value;
                OnPropertyChanged("PositionValue");
            }
        }

        public ChapterItemViewModel(BitmapSource chapteringThumbnail,string positionString, long positionValue)
        {
            // Fields are set directly so that no notices fire during construction; the thumbnail
            // goes through its setter so that it gets frozen.
            this.positionValue = positionValue;

            this.stringPosition = positionString;

            try
            {
                ChapterThumbnail = chapteringThumbnail;
            }
            catch(Exception ex)
            {
                AllShareLogger.OutputDebugString("Chaptering Image setting 오류: " + ex.ToString());
            }

        }

    }
}
