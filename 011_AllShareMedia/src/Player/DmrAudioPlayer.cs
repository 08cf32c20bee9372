/*
 * Audio player in DMR mode that copies every player state change into the DMR stack's AVTransport
 * transport state. It runs the base notification first and then maps the new state to a transport
 * state code.
 */
using AllShare.DLNADmrStack;

namespace AllShare.Media.Player
{
    public class DmrAudioPlayer : AudioPlayer
    {
        public DmrAudioPlayer()
            : base()
        {
            IsDMRMode = true;
        }

        /// <summary>
        /// Only the states listed below send an update; any other PlayerState leaves the stack's
        /// transport state as it was.
        /// </summary>
        protected override void OnStateChangedEventRaise()
        {
            base.OnStateChangedEventRaise();

            switch (State)
            {
                // EJECTED and STOPPED both report TS_STOPPED, so a renderer client cannot tell
                // them apart.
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
                // INJECTED, TRANSITIONING and BUFFERING all collapse to TS_TRANSITIONING.
                case PlayerState.INJECTED:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING);
                    break;
                case PlayerState.TRANSITIONING:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING);
                    break;
                case PlayerState.BUFFERING:
                    DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING);
                    break;
            }
        }
    }
}
