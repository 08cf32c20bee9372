using System;
using System.IO;
using DLNA;
using DLNA.Controller.Renderer;
using DLNA.Media;

namespace AllShare.Media.Player
{	
	/// <summary>
	/// Base for local players: public calls check the current state, then hand off to the abstract
	/// *Media methods, which are expected to set State, and State raises the matching events.
	/// </summary>
	public abstract class AVPlayerBase : IAVPlayer
	{	
		protected PlayerState _state = PlayerState.EJECTED;
		private DlnaMedia _MediaUri;
		/// <summary>
		/// Starts at -1 so the constructor's Buffering = 1 differs and raises a buffering event
		/// with the real value.
		/// </summary>
		private double _bufferingValue = -1;
		private double _Position;

		public AVPlayerBase()
		{
			Type = PlayerType.LOCAL;				
			Buffering = 1;
			Error = ErrorCode.NOERROR;
			AutoPlay = false;
			IsMute = false;
		}

		public abstract long Duration { get; }
		
		/// <summary>
		/// Supported Media
		/// </summary>
		public abstract MediaType SupportMedia { get; }	

		/// <summary>
		/// Auto Start Media
		/// </summary>
		public bool AutoPlay { get; set; }	

		/// <summary>
		/// Current Playing Dlna Media Resource
		/// </summary>
		public DlnaMedia MediaUri
		{
			get 
			{
				return _MediaUri;
			}

			protected set
			{ 
				// A reference check, so injecting the same media object again raises no
				// MediaChanged event.
				if (ReferenceEquals(_MediaUri, value))
				{
					return;
				}

				_MediaUri = value;

				OnMediaChangedEventRaise();
			}
		}
		
		/// <summary>
		/// Current State
		/// </summary>
		public virtual PlayerState State 
		{ 
			get
			{
				return _state;
			}
			
			protected set 
			{
				// Setting the same state again is a no-op, so no duplicate StateChanged or
				// transition events are raised.
				if (_state == value)
					return;

				_state = value;				

				Win32.OutputDebugString("[PLAYER] State : " + _state.ToString());

				// StateChanged is raised first, then the state-specific event; handlers of the
				// specific event see the new State already set.
				OnStateChangedEventRaise();

				if (PlayerState.PLAYING == _state)
				{
					OnPlayStartedEventRaise();
				}
				else if (PlayerState.PAUSED == _state)
				{         
					OnPausedEventRaise();
				}
				else if (PlayerState.STOPPED == _state)
				{
					OnStopedEventRaise();
				}
				else if (PlayerState.EJECTED == _state)
				{
					OnEjectedEventRaise();
				}
				else if (PlayerState.INJECTED == _state)
				{
					OnInjectedEventRaise();
				}
			}
		}

		/// <summary>
		/// Current Play Type Localfile or Stream
		/// </summary>
		public PlayerType Type { get; protected set; }

		/// <summary>
		/// Current Error Code
		/// </summary>
		public ErrorCode Error { get; protected set; }

		/// <summary>
		/// Download Buffering [0 ~ 1]
		/// </summary>
		public double Buffering
		{
			get
			{
				return _bufferingValue;
			}
			
			protected set
			{
				if (_bufferingValue == value)
				{
					return;
				}

				_bufferingValue = value;

				OnBufferingChangedEventRaise();
			}			
		}

		/// <summary>
		/// Player Volume [0 ~ 1]
		/// </summary>
		public double Volume
		{
			get
			{
				// While muted the real output is 0, so this returns the volume saved at mute time.
				// This lets callers restore it after unmuting.
				if (IsMute)
				{					
					return TempVolume;
				}
				else 
				{
					return GetVolume();
				}
			}
			
			set
			{
				// VolumeChanged fires only if the subclass accepted the value. A failed set leaves
				// Error to the subclass.
				if (SetVolume(value))
				{
                    OnVolumeChangedEventRaise();
				}
			}     
		}

		/// <summary>
		/// Player Position [0 ~ 1]
		/// </summary>
		public double Position 
		{
			get
			{
				return _Position;
			}
			
			protected set
			{
				if (_Position == value)
				{
					return;
				}

				_Position = value;

				OnPositionChangedEventRaise();
			}    
		}

		/// <summary>
		/// Player Mute
		/// </summary>
		public bool IsMute { get; set; }

		/// <summary>
		/// Register StateChanged Event
		/// </summary>
		public event StateChanged OnStateChanged;

		/// <summary>
		/// Register MediaChanged Event
		/// </summary>
		public event MediaChanged OnMediaChanged;

		/// <summary>
		/// Register PositionChanged Event
		/// </summary>
		public event PositionChanged OnPositionChanged;

		/// <summary>
		/// Register VolumeChanged Event
		/// </summary>
		public event VolumeChanged OnVolumeChanged;

		/// <summary>
		/// Register CaptionTextChanged Event
		/// </summary>
		public event CaptionTextChanged OnDisplayCaptionText;

		/// <summary>
		/// Register BufferringChanged Event
		/// </summary>
		public event BufferringChanged OnBufferringChanged;

		/// <summary>
		/// Register PlayOvered Event
		/// </summary>
		public event EventHandler<PlayOveredEventArgs> OnPlayOvered;

		/// <summary>
		/// Register PlayStarted Event
		/// </summary>
		public event PlayStarted OnPlayStarted;

		/// <summary>
		/// Register Paused Event
		/// </summary>
		public event Paused OnPaused;

		/// <summary>
		/// Register Stoped Event
		/// </summary>
		public event Stoped OnStoped;

		/// <summary>
		/// Register Injected Event
		/// </summary>
		public event Injected OnInjected;

		/// <summary>
		/// Register Ejected Event
		/// </summary>
		public event Ejected OnEjected;

		/// <summary>
		/// Register Error Occured Event
		/// </summary>
		public event ErrorOccured OnErrorOccured;
				
		/// <summary>
		/// Seek Media By Time
		/// </summary>
		/// <param name="second">Unit : Second</param>
		/// <returns>True : success seek / False :  failed</returns>
		public bool SeekByTime(long second)
		{
			// Unlike SeekByRate, EJECTED is not rejected here, so the subclass must cope with
			// seeking with no media.
			if (State == PlayerState.BUFFERING ||
				State == PlayerState.TRANSITIONING)
			{
				Error = ErrorCode.INVALID_STATE;
				return false;
			}

			return SeekMediaByTime(second);
		}

		/// <summary>
		/// Seek Media by Ratio
		/// </summary>
		/// <param name="position">Ratio : 0 ~ 1</param>
		/// <returns>True : success seek / False :  failed</returns>
		public bool SeekByRate(double position)
		{			
			if (State == PlayerState.BUFFERING ||
				State == PlayerState.TRANSITIONING ||
				State == PlayerState.EJECTED)
			{
				Error = ErrorCode.INVALID_STATE;
				return false;
			}

			return SeekMediaByRate(position);
		}		

		/// <summary>
		/// Get Positon
		/// </summary>
		/// <returns>Current Position Ratio</returns>
		public double GetPosition()
		{
            // Outside these states the stored Position may be stale, so 0 is reported instead;
            // STOPPED and BUFFERING both give 0.
            if (State != PlayerState.PAUSED &&
                State != PlayerState.PLAYING &&
                State != PlayerState.INJECTED &&
                State != PlayerState.TRANSITIONING)
            {
                return 0;
            }
           	
			return Position;
		}

		/// <summary>
		/// Get BufferValue
		/// </summary>
		/// <returns>Buffer Ratio</returns>
		public double GetBufferring()
		{
			if (PlayerState.EJECTED == State)
			{
				return 0;
			}

			return Buffering;
		}

		/// <summary>
		/// Inject Media
		/// </summary>
		/// <param name="media">Target Media</param>
		/// <returns>True : success inject / False :  failed</returns>
		public bool Inject(DlnaMedia media)
		{			
			// Any loaded media is ejected first, and if that fails the new media is not loaded. A
			// failed InjectMedia leaves the player EJECTED with the old MediaUri.
			if (State != PlayerState.EJECTED)
			{
				if (!Eject())
				{
					return false;
				}
			}
						
			// The field is set before InjectMedia, since InjectMedia may already move State to
			// INJECTED and the Injected event and AutoPlay must see the new media. MediaChanged
			// is still raised only after a successful inject.
			DlnaMedia previous = _MediaUri;
			_MediaUri = media;

			if (InjectMedia(media))
			{
				if (!ReferenceEquals(previous, media))
				{
					OnMediaChangedEventRaise();
				}
				return true;
			}

			_MediaUri = previous;
			return false;
		}

		/// <summary>
		/// Start Play
		/// </summary>
		/// <returns>True : success Play / False :  failed</returns>
		public bool Play()
		{
			// Play on a playing player reports success without calling PlayMedia again.
			if (State == PlayerState.PLAYING)
			{
				return true;
			}

			if (PlayerState.PAUSED    != State &&
				PlayerState.STOPPED   != State &&
			    PlayerState.BUFFERING != State &&
				PlayerState.INJECTED  != State &&
			    PlayerState.TRANSITIONING != State)
			{
				Error = ErrorCode.INVALID_STATE;
				return false;
			}
            
			return PlayMedia();
		}

		/// <summary>
		/// Pause Playing
		/// </summary>
		/// <returns>True : success pause / False :  failed</returns>
		public bool Pause()
		{			
			if (State != PlayerState.PLAYING)
			{
				Error = ErrorCode.INVALID_STATE;
				return false;
			}

			return PauseMedia();
		}

		/// <summary>
		/// Stop Playing
		/// </summary>
		/// <returns>True : success stop / False :  failed</returns>
		public bool Stop()
		{			
			// Stopping with nothing playing counts as success, so Eject can call Stop without
			// checking the state first.
			if (State == PlayerState.STOPPED ||
				State == PlayerState.EJECTED ||
				State == PlayerState.INJECTED)
			{
				return true;
			}

            if (State != PlayerState.PLAYING &&
				State != PlayerState.BUFFERING &&
                State != PlayerState.PAUSED &&
                State != PlayerState.TRANSITIONING)
            {
                Error = ErrorCode.INVALID_STATE;
                return false;
            }

			return StopMedia();
		}

		/// <summary>
		/// Eject Media
		/// </summary>
		/// <returns>True : success eject / False :  failed</returns>
		public bool Eject()
		{			
			if (State == PlayerState.EJECTED)
			{
				return true;
			}

			// Only a playing, paused, buffering or transitioning player gets here, and it must
			// stop before EjectMedia.
			if ( PlayerState.STOPPED != State && 
			     PlayerState.EJECTED != State && 
			     PlayerState.INJECTED != State )
			{
				if (!Stop())
				{
					return false;
				}
			}

			return EjectMedia();
		}

		/// <summary>
		/// Free Media
		/// </summary>
		public abstract void Dispose();

		public abstract long GetCurrentPlayingTime();

        #region ENV Control

        public virtual bool Mute(bool flag)
        {
            // Muting twice must not save 0 as the volume to restore, so a repeated call does
            // nothing.
            if (IsMute == flag)
            {
                return true;
            }

            // Mute 
            if (flag)
            {
                // Read before SetVolume(0) so the level from before muting is kept.
                double temp = GetVolume();

                // IsMute and TempVolume change only when the device accepted the new volume, so a
                // failure leaves the mute state as it was.
                if (SetVolume(0))
                {
                    TempVolume = temp;
                    IsMute = flag;
                    return true;
                }
            }
            else //    Unmute
            {
                // TempVolume is 0 if Mute(true) never succeeded, so unmuting then sets the volume
                // to 0.
                if (SetVolume(TempVolume))
                {
                    IsMute = flag;
                    return true;
                }
            }

            return false;
        }

	    private double TempVolume;
        #endregion

        #region Event Raise
              
		protected virtual void OnStateChangedEventRaise()
		{
			if (OnStateChanged == null)
			{
				return;
			}

			OnStateChanged(this, _state);
		}

		protected virtual void OnMediaChangedEventRaise()
		{
			if (OnMediaChanged == null)
			{
				return;
			}

			OnMediaChanged(this, MediaUri);
		}

		protected virtual void OnVolumeChangedEventRaise()
		{
			if (OnVolumeChanged == null)
			{
				return;
			}

			OnVolumeChanged(this, Volume);
		}
    
		protected virtual void OnInjectedEventRaise()
		{
            // AutoPlay starts playback before Injected handlers run, so handlers can see State
            // already PLAYING.
            if (AutoPlay)
            {
                Play();
            }

			if (OnInjected == null)
			{
				return;
			}

			OnInjected(this, MediaUri);
		}

		protected virtual void OnPlayStartedEventRaise()
		{
			if (OnPlayStarted == null)
			{
				return;
			}

		    OnPlayStarted(this, MediaUri);
		}

		protected virtual void OnPausedEventRaise()
		{
			if (OnPaused == null)
			{
				return;
			}

		    OnPaused(this, MediaUri);
		}

		protected virtual void OnStopedEventRaise()
		{
			if (OnStoped == null)
			{
				return;
			}

		    OnStoped(this, MediaUri);
		}

		protected virtual void OnEjectedEventRaise()
		{
			if (OnEjected == null)
			{
				return;
			}

		    OnEjected(this, MediaUri);
		}
		
		protected virtual void OnBufferingChangedEventRaise()
		{
			if (OnBufferringChanged == null)
			{
				return;
			}
			
			OnBufferringChanged(this, _bufferingValue);
		}

		protected virtual void OnPositionChangedEventRaise()
		{
			if (OnPositionChanged == null)
			{
				return;
			}

		    // Passes GetPosition rather than the raw field, so listeners get 0 outside the
		    // playable states.
		    OnPositionChanged(this, GetPosition());
		}
		
		protected virtual void OnPlayOveredEventRaise()
		{
			if (OnPlayOvered == null)
			{
				return;
			}

			OnPlayOvered(this, new PlayOveredEventArgs(MediaUri));
		}
		
		protected virtual void OnDisplayCaptionTextEventRaise(string caption)
		{
			if (OnDisplayCaptionText == null)
			{
				return;
			}

			OnDisplayCaptionText(this, caption);		
		}

		protected virtual void OnErrorOccuredEventRaise(ErrorCode code)
		{
            if (OnErrorOccured == null)
            {
                return;
            }

            OnErrorOccured(this, code);  
        }			
		#endregion				

		#region Abstract

		protected abstract bool InjectMedia(DlnaMedia media);

		protected abstract bool PlayMedia();

		protected abstract bool PauseMedia();

		protected abstract bool StopMedia();

		protected abstract bool EjectMedia();
		
		protected abstract bool SeekMediaByTime(long second);

		protected abstract bool SeekMediaByRate(double position);

		protected abstract double GetCurrentPosition();

		protected abstract double GetCurrentBufferring();

		protected abstract double GetVolume();

		protected abstract bool SetVolume(double value);
		
		#endregion
		
	}
}
