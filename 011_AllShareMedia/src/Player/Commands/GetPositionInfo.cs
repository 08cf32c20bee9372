using System;
using DLNA;
using DLNA.Controller;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    /// <summary>
    /// Control Point에서 DMR로 재생중인 미디어의 현재 재생 시간을 요청하는 명령어를 구현하고, 실행
    /// </summary>
    internal class GetPositionInfo : ICommand
    {
        private DMR Renderer;

        public RendererCommand Command
        {
            get;
            private set;
        }


        public GetPositionInfo(DMR renderer)
        {
            this.Renderer = renderer;
            this.Command = RendererCommand.GetPositionInfo;
        }

        #region ICommand implement

        public DLNA.Action Execute()
        {
            // Requests the current playback position from AVTransport instance 0 and returns the
            // resulting action.
            return AVTransport.GetPositionInfo(Renderer, 0);
        }
        #endregion
    }
}
