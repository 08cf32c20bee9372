/*
 * Image stream player for the DMR side. Its timer and seek overrides do nothing, and the seeks
 * return true. After every state change it reports the mapped transport state to the DMR stack, so
 * a DMR controller sees the local playback state.
 */
using System.Windows;
using AllShare.DLNADmrStack;
using AllShare.Media.Player;
using AllShare.Media.Util;

namespace AllShare.Media.Player
{
    /// <summary>
    /// DLNA DMR에서 사용하는 ImageStream 재생기
    /// </summary>
    public class DmrImageStreamPlayer : ImageStreamPlayer
    {
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="downloadPath">예약</param>
        /// <param name="playInterval">사진이 넘어가는 시간(초)</param>
        public DmrImageStreamPlayer(string downloadPath, double playInterval)
            : base(downloadPath, playInterval)
        {

        }
        /// <summary>
        /// Empty, so start and stop timer requests from the base class have no effect in this
        /// player.
        /// </summary>
        protected override void StartPlayTimer()
        {
        }

        protected override void StopPlayTimer()
        {
        }
        /// <summary>
        /// Both seek overrides succeed without acting, so a seek never fails here.
        /// </summary>
        protected override bool SeekMediaByRate(double position)
        {
            return true;
        }
        protected override bool SeekMediaByTime(long second)
        {
            return true;
        }

        /// <summary>
        /// The base event runs before the DMR update. EJECTED and STOPPED become stopped; INJECTED,
        /// TRANSITIONING and BUFFERING become transitioning. A state not listed sends no update.
        /// </summary>
        protected override void OnStateChangedEventRaise()
        {
            base.OnStateChangedEventRaise();

            switch (base.State)
            {
                case PlayerState.EJECTED:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_STOPPED);
                    break;

                case PlayerState.STOPPED:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_STOPPED);
                    break;

                case PlayerState.PAUSED:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_PAUSED_PLAYBACK);
                    break;

                case PlayerState.PLAYING:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_PLAYING);
                    break;

                case PlayerState.INJECTED:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_TRANSITIONING);
                    break;

                case PlayerState.TRANSITIONING:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_TRANSITIONING);
                    break;

                case PlayerState.BUFFERING:
                    DmrAPIWrapper.UpdateAVTSSate(0, AllShare.DLNADmrStack.dmr_avts_tstate_t.TS_TRANSITIONING);
                    break;

                default:
                    break;
            }
        }

    }
}
