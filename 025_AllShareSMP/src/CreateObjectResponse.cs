/*
 * Carries the result of a create-object request as read-only values: the new object's ID and
 * title, object and resource counts, URI, import URI, protocol info, the request's command ID and
 * an error code.
 */
using AllShare.SMP.Native;

namespace AllShare.SMP
{
    internal class CreateObjectResponse
    {
        public string ObjectID { get; private set; }
        public string Title { get; private set; }
        public int ObjectCount { get; private set; }
        public int ResourceCount { get; private set; }
        public string URI { get; private set; }
        public string ImportURI { get; private set; }
        public string AdditionalProtocolInfo { get; private set; }
        public int CommandID { get; private set; }
        public SMP_ERROR_CODE Error { get; private set; }

        public CreateObjectResponse(string objectID, string title, int objectCount, int resourceCount, string uri, string importURI,
            string protocolInfo, int reqID, SMP_ERROR_CODE error)
        {
            this.ObjectID = objectID;
            this.Title = title;
            this.ObjectCount = objectCount;
            this.ResourceCount = resourceCount;
            this.URI = uri;
            this.ImportURI = importURI;
            this.AdditionalProtocolInfo = protocolInfo;
            // The constructor's reqID parameter is stored as CommandID, which lets the response be
            // matched to the request it answers.
            this.CommandID = reqID;
            this.Error = error;
        }
    }
}
