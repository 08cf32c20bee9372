/*
 * Holds one chapter entry for binding: a thumbnail image, plus the position as display text and as
 * a number. Each property raises change notification when set, and the thumbnail is frozen when
 * possible.
 */
using System;
using Common.Util;

using System.Windows.Media.Imaging;


namespace AllSharePlayer.PlayerViewModels
{
    public class ChapterItemViewModel : ViewModelBase
    {
        private BitmapSource chapterThumbnail = null;
        private string stringPosition = "00:00";

        private long positionValue = 0;

        public BitmapSource ChapterThumbnail
        {
            get
            {
                return this.chapterThumbnail;
            }
            set
            {
                try
                {
                    this.chapterThumbnail = value;
                    // A null value makes CanFreeze throw. The empty catch below swallows that,
                    // leaving the field null and raising no notification.
                    if (this.chapterThumbnail.CanFreeze)
                    {
                        // Freezing makes the bitmap read-only, so it can be used from threads
                        // other than the one that created it.
                        this.chapterThumbnail.Freeze();
                    }
                    OnPropertyChanged("ChapterThumbnail");
                }
                catch
                {
                    
                }
            }
        }

        public string StringPosition
        {
            get
            {
                return this.stringPosition;
            }
            set
            {
                this.stringPosition = value;
                OnPropertyChanged("StringPosition");
            }
        }

        public long PositionValue
        {
            get
            {
                return this.positionValue;
            }
            set
            {
                this.positionValue = value;
                OnPropertyChanged("PositionValue");
            }
        }

        public ChapterItemViewModel(BitmapSource chapteringThumbnail, string positionString, long positionValue)
        {
            // The position fields are written directly, so no notification is raised during
            // construction. The thumbnail goes through its setter so that it gets frozen.
            this.positionValue = positionValue;
            this.stringPosition = positionString;

            try
            {
                this.ChapterThumbnail = chapteringThumbnail;
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Chaptering Image setting 오류: " + e.ToString());
            }
        }
    }
}
