/*
 * Event data for the outcome of one action call: the raw response text, the Action that was sent,
 * an optional error, a cancel flag and an optional extra result. Each constructor parses the raw
 * text once through ResponseParser.ExtractAction into Response. A later change to ResponseRowData
 * through its internal setter, such as the trimming Device.OnActionResponseReceived does,
 * therefore leaves Response as it was.
 */
using System;

namespace DLNA
{
    public class ActionResponseReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 실패했을 경우에는 null일 수 있습니다.
        /// </summary>
        public string ActionName { get; private set; }

        /// <summary>
        /// 응답이 동기화였을 경우에만 ResponseObject가 들어갑니다. 또는 에러가
        /// 발생하는 경우에도 넣어주도록 합니다.
        /// </summary>
        public Action Action { get; private set; }

        /// <summary>
        /// 응답의 Row string입니다.
        /// </summary>
        public string ResponseRowData { get; internal set; }

        /// <summary>
        /// 에러가 발생할 경우 넣어주도록 합니다.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// 작업 취소 여부입니다.
        /// </summary>
        public bool IsCancel { get; private set; }

        /// <summary>
        /// actionResponse를 파싱한 Response입니다.
        /// </summary>
        public Action Response { get; private set; }

        public object ExtraResult { get; private set; }
        /// <summary>
        /// True only when the six-argument constructor received a non-null extraResult; the other
        /// constructors leave it null.
        /// </summary>
        public bool HasExtraResult
        {
            get
            {
                return ExtraResult != null;
            }
        }

        public ActionResponseReceivedEventArgs(
            string actionName, IAction action,
            string response)
        {
            ActionName = actionName;
            // The "as" cast yields null when the given IAction is not an Action.
            this.Action = action as Action;
            ResponseRowData = response;
            Error = null;
            IsCancel = false;
            // A null or empty response still gives an Action with an empty name and no arguments,
            // and text that fails to parse gives Action.Empty.
            Response = SOAP.ResponseParser.ExtractAction(response);
            ExtraResult = null;
        }

        public ActionResponseReceivedEventArgs(
            string actionName, IAction action,
            string response,
            Exception error, bool isCancel)
        {
            ActionName = actionName;
            this.Action = action as Action;
            ResponseRowData = response;
            Error = error;
            IsCancel = isCancel;
            Response = SOAP.ResponseParser.ExtractAction(response);
            ExtraResult = null;
        }

        public ActionResponseReceivedEventArgs(
            string actionName, IAction action,
            string response,
            Exception error, bool isCancel, object extraResult)
        {
            ActionName = actionName;
            this.Action = action as Action;
            ResponseRowData = response;
            Error = error;
            IsCancel = isCancel;
            Response = SOAP.ResponseParser.ExtractAction(response);
            ExtraResult = extraResult;
        }
    }
}
