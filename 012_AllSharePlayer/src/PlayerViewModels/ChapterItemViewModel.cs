/*
 * Holds one chapter entry for data binding: a thumbnail image, a display text for the position and
 * a numeric position value. Each property setter raises a change notification under its own
 * property name. The constructor assigns the two position fields directly, so it raises no
 * notification for them, but it routes the thumbnail through its property so that the image is
 * frozen when possible.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Util;

namespace AllSharePlayer.PlayerViewModels
{
    public class ChapterItemViewModel : ViewModelBase
    {
        #region Fields
        private BitmapSource chapterThumbnail;
        private string stringPosition = "00:00";
        private long positionValue;

        #endregion


        #region Constructors
        public ChapterItemViewModel( BitmapSource chapteringThumbnail, string positionString, long positionValue )
        {
            this.positionValue = positionValue;
            this.stringPosition = positionString;
            try
            {
                ChapterThumbnail = chapteringThumbnail;
            }
            catch( Exception e )
            {
                Common.Util.AllShareLogger.OutputDebugString( "Chaptering Image setting 오류: " + e.ToString() );
            }
        }
        #endregion

        #region Properties

        public BitmapSource ChapterThumbnail
        {
            get { return chapterThumbnail; }

            set
            {
                try
                {
                    chapterThumbnail = value;
                    // A null value is still stored, but this check then throws on it and the empty
                    // catch swallows the exception, so no change notification is raised in that
                    // case.
                    if( chapterThumbnail.CanFreeze )
                    {
                        // Freezing makes the bitmap read-only, which lets bindings on other
                        // threads read it without copying.
                        chapterThumbnail.Freeze();
                    }

                    OnPropertyChanged( "ChapterThumbnail" );
                }
                catch { }
            }
        }

        public string StringPosition
        {
            get { return stringPosition; }

            set
            {
                stringPosition = value;
                OnPropertyChanged( "StringPosition" );
            }
        }

        public long PositionValue
        {
            get { return positionValue; }

            set
            {
                positionValue = value;
                OnPropertyChanged( "PositionValue" );
            }
        }

        #endregion
    }
}
