using System.Collections.Generic;

namespace AllShare.SMP.Net
{
    /// <summary>
    /// This class represents the object the content Directory sends back 
    /// when responing to a Browse request
    /// </summary>
    public class BrowseResponse
    {
        /// <summary>
        /// commandID
        /// </summary>
        public int CommandID { get; set; }
        /// <summary>
        /// Udn of the DMS
        /// </summary>
        public string UDN { get; set; }

        /// <summary>
        /// the container ID being browsed
        /// </summary>
        public string ObjectID { get; set; }

        /// <summary>
        /// If the CD succeeded in sending the response
        /// </summary>
        public bool IsSucceed { get; set; }

        /// <summary>
        /// If the browse request has reached its end.
        /// </summary>
        public bool IsEnd { get; set; }

        /// <summary>
        /// The SMP media items within the container
        /// </summary>
        public List<SMPMedia> Children { get; set; }

        /// <summary>
        /// Response for the browse request in general.
        /// </summary>
        /// <param name="commandID"></param>
        /// <param name="udn"></param>
        /// <param name="objectID"></param>
        public BrowseResponse(int commandID, string udn, string objectID)
        {
            // This constructor marks the response as succeeded with an empty child list. IsEnd
            // keeps its default of false.
            this.CommandID = commandID;
            this.UDN = udn;
            this.ObjectID = objectID;
            this.IsSucceed = true;
            this.Children = new List<SMPMedia>();
        }

        /// <summary>
        /// Response for the browse requests
        /// </summary>
        /// <param name="commandID"></param>
        /// <param name="udn"></param>
        /// <param name="objectID"></param>
        /// <param name="children"></param>
        /// <param name="isSucceed"></param>
        /// <param name="isEnd"></param>
        public BrowseResponse(int commandID, string udn, string objectID, List<SMPMedia> children, bool isSucceed, bool isEnd)
        {
            this.CommandID = commandID;
            this.UDN = udn;
            this.ObjectID = objectID;
            this.IsSucceed = isSucceed;
            this.IsEnd = isEnd;
            // The list is stored as given, with no copy, and may be null.
            this.Children = children;
        }
    }
}
