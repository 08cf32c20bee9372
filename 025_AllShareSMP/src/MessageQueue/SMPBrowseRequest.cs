namespace AllShare.SMP.MessageQueue
{
    /// <summary>
    /// Message Queue for SMP Browse Request
    /// </summary>
    public class SMPBrowseRequest : ISMPMessage
    {
        #region Variable
        /// <summary>
        /// message queue command type
        /// </summary>
        public enum SMPCmdType
        {
            /// <summary>
            /// Content Directory Service Browse Request
            /// </summary>
            BROWSE = 0,

            /// <summary>
            /// Content Directory Service Search Request
            /// </summary>
            SEARCH = 1,
        }

        /// <summary>
        /// Type of browsing
        /// </summary>
        private SMPCmdType Type;

        /// <summary>
        /// Browse information of Device UDN
        /// </summary>
        private string UDN;

        /// <summary>
        /// Browse information of Media ObjectID
        /// </summary>
        private string ObjectID;

        /// <summary>
        /// Browse criteria
        /// </summary>
        private string Title;

        /// <summary>
        /// Paging: Start index
        /// </summary>
        private int Start;

        /// <summary>
        /// Paging: Request count
        /// </summary>
        private int Count;

        /// <summary>
        /// Identify number of request
        /// </summary>
        private int SeqID;
        #endregion

        /// <summary>
        /// Initializes a new instance of the SMPBrowseRequest class.
        /// </summary>
        /// <param name="type">Type of browsing</param>
        /// <param name="udn">Browse information of Device UDN</param>
        /// <param name="str">Browse information of Media ObjectID</param>
        /// <param name="start">Paging: Start index</param>
        /// <param name="count">Paging: Request count</param>
        /// <param name="seqID">Identify number of request</param>
        public SMPBrowseRequest(SMPCmdType type, string udn, string str, int start, int count, int seqID)
        {
            this.Type = type;
            this.UDN = udn;

            // The single string argument is stored as ObjectID for BROWSE and as Title for every
            // other type, so only one of the two is ever set.
            if (this.Type == SMPCmdType.BROWSE)
            {
                this.ObjectID = str;
            }
            else
            {
                this.Title = str;
            }

            this.Start = start;
            this.Count = count;
            this.SeqID = seqID;
        }

        /// <summary>
        /// Execute action
        /// </summary>
        public override void Execute()
        {
            // Runs the request through the shared MediaPlatform instance's server control point;
            // SeqID is passed on so callers can match asynchronous results to this request.
            // Unknown types do nothing.
            switch (this.Type)
            {
                case SMPCmdType.BROWSE:
                    MediaPlatform.Instance.ServerControlPoint.BrowseAsyncExecute(this.UDN, this.ObjectID, this.Start, this.Count, this.SeqID);
                    break;
                case SMPCmdType.SEARCH:
                    MediaPlatform.Instance.ServerControlPoint.SearchAsyncExecute(this.UDN, this.Title, this.Start, this.Count, this.SeqID);
                    break;
                default:
                    break;
            }
        }
    }
}
