/*
 * Plays local audio files by driving a BassManager instance. The base class checks each request
 * against the player state and then calls the overrides here. These forward the request to
 * BassManager, move State only when it reports success, and set Error otherwise. BassManager
 * reports back through two events: position updates feed Position, and the end of a track stops
 * playback and raises PlayOvered. In DMR mode a seek sets a flag, so the next position update
 * shows BUFFERING and the one after returns to PLAYING.
 */
using System;
using System.IO;
using DLNA;
using DLNA.Media;

namespace AllShare.Media.Player
{
	public class AudioPlayer : AVPlayerBase
	{			
		public AudioPlayer()
		{				
			bassManager = new BassManager();

			bassManager.EndPositionEvent += new BassManager.EndPositionHandler(bassManager_EndPositionEvent);
			bassManager.PositionChanged += new BassManager.PostionChangedHandler(bassManager_PositionChanged);

            bassManager.InitializeBass();
			
			// This goes through the base setter into SetVolume, so bassManager must already exist.
			// VolumeChanged is raised when BassManager accepts the value.
			Volume = 1.0;
			// The base field already starts as EJECTED, so the setter returns early and raises no
			// event.
			State = PlayerState.EJECTED;
			Type = PlayerType.LOCAL;
		}
        
        public override long Duration
        {
            get
            {
                return (long)bassManager.GetDuration();
            }
        }

		public override MediaType SupportMedia
		{
            get { return MediaType.AUDIO; }			
		}
	
		/// <summary>
		/// Ejecting first stops and releases the source before BassManager itself is disposed.
		/// </summary>
		public override void Dispose()
		{
			if (State != PlayerState.EJECTED)
			{
				Eject();
			}

			if (bassManager != null)
			{
				bassManager.Dispose();
			}
		}

		public override long GetCurrentPlayingTime()
		{
		    // Math.Ceiling rounds up, so a position of 12.1 reports 13.
		    return (long)Math.Ceiling(bassManager.GetCurrentPosition());
		}

		protected override bool InjectMedia(DlnaMedia media)
		{
			if (null == media)
			{
				Error = ErrorCode.INVALID_MEDIA_INFO;
				return false;
			}

			// File.Exists returns false for a null or empty path, so those also end here.
			if (!File.Exists(media.FilePath))
			{
				Error = ErrorCode.MEDIA_NOT_EXIST;
				return false;
			}
	 
			if (bassManager.SetSource(media.FilePath))
            {
				// Setting INJECTED raises Injected. With AutoPlay set, the base calls Play before
				// this method returns true.
				State = PlayerState.INJECTED;
				return true;
			}
			else
			{
				// Every SetSource failure is reported with this one code.
				Error = ErrorCode.NONE_SPEAKER;
				return false;
			}
			
		}

		protected override bool PlayMedia()
		{
			if (bassManager.Play())
			{
				State = PlayerState.PLAYING;
				return true;
			}
			else
			{
				Error = ErrorCode.NOT_SUPPORTED_MEDIA;
				return false;
			}
			
		}

		protected override bool PauseMedia()
		{
			if (bassManager.Pause())
			{
				State = PlayerState.PAUSED;
				return true;
			}
			else
			{
				Error = ErrorCode.UNKNOWN;
				return false;
			}
			
		}

		protected override bool StopMedia()
		{
			if (bassManager.Stop())
			{
				State = PlayerState.STOPPED;
                // Resetting Position raises PositionChanged after StateChanged has fired for
                // STOPPED.
                Position = 0;
				return true;
			}
			else
			{
				Error = ErrorCode.UNKNOWN;
				return false;
			}
		}
		
		protected override bool EjectMedia()
		{
			if (bassManager.Eject())
			{
                State = PlayerState.EJECTED;
                Position = 0;
				return true;
			}
			else
			{
                Error = ErrorCode.UNKNOWN;
				return false;
			}
		}
		
		protected override bool SeekMediaByTime(long second)
		{
		    // The flag is used only in DMR mode; outside it, a seek leaves State unchanged.
		    if (IsDMRMode)
		    {
		        seeking = true;
		    }

			return bassManager.SetPositionByTime(second);
		}

		protected override bool SeekMediaByRate(double position)
		{
			if (IsDMRMode)
			{
				seeking = true;
			}

			return bassManager.SetPositionByRate(position);
		}

		protected override double GetCurrentPosition()
		{
			// Returns the value cached from the last position event instead of querying
			// BassManager.
			return Position;
		}
		
		protected override double GetCurrentBufferring()
		{
			return Buffering;
		}

		protected override double GetVolume()
		{
			return _volume;
		}
		
		protected override bool SetVolume(double value)
		{
			// _volume changes only after BassManager accepts the value, so on failure GetVolume
			// keeps reporting the old level.
			if (bassManager.SetVolume(value))
			{
				_volume = value;
				return true;
			}
			else
			{
				Error = ErrorCode.UNKNOWN;
				return false;
			}
		}
				
		#region Event Handling

		/// <summary>
		/// Trace in DMR mode: a seek sets seeking, the next update moves State to BUFFERING and
		/// clears the flag, and the following update moves it to PLAYING.
		/// </summary>
		private void bassManager_PositionChanged(double position)
		{
            if (IsDMRMode)
            {
                if (seeking)
                {
                    State = PlayerState.BUFFERING;
                    seeking = false;
                }
                else
                {
                    if (State == PlayerState.BUFFERING)
                    {
                        State = PlayerState.PLAYING;
                    }
                }
            }

		    // Position is assigned after any state change, so StateChanged listeners run before
		    // PositionChanged listeners.
		    Position = position;
		}

		protected void bassManager_EndPositionEvent()
		{
            if (Stop())
            {
                State = PlayerState.STOPPED;
            }
		
			// PlayOvered is raised whether or not Stop succeeded.
			OnPlayOveredEventRaise();
		}

		#endregion				
		
		
		internal BassManager bassManager = null;

		/// <summary>
		/// Callers set this public field to turn on the seek-buffering behaviour.
		/// </summary>
		public bool IsDMRMode = false;

        private bool seeking = false;
        protected double _volume = 1.0;        
	}
}
