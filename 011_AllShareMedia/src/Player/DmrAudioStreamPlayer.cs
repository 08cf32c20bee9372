/*
 * Reports each state change of the stream player to the renderer stack as a transport state, after
 * the base handler has run.
 */
using AllShare.DLNADmrStack;

namespace AllShare.Media.Player
{
    public class DmrAudioStreamPlayer : AudioStreamPlayer
    {

        public DmrAudioStreamPlayer(string downloadPath)
            : base(downloadPath)
        {
            this.IsDMRMode = true;
        }

        protected override void OnStateChangedEventRaise()
        {
            base.OnStateChangedEventRaise();
            // Instance 0 is updated each time. EJECTED and STOPPED both read as stopped, the three
            // in-between states read as transitioning, and any other state sends nothing.
            switch (this.State)
            {
                case PlayerState.EJECTED:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_STOPPED);
                    
                    break;
                case PlayerState.STOPPED:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_STOPPED);
                    
                    break;
                case PlayerState.PAUSED:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_PAUSED_PLAYBACK);
                    
                    break;
                case PlayerState.PLAYING:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_PLAYING);
                    
                    break;
                case PlayerState.INJECTED:
                case PlayerState.TRANSITIONING:
                case PlayerState.BUFFERING:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING);

                    break;
                default:
                    break;
            }
        }
    }
}
