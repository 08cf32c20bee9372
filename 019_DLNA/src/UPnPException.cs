/*
 * Exception carrying a numeric code and a description; the base Message keeps its default text.
 */
namespace DLNA
{
    using System;

    public class UPnPException : Exception
    {
        public int Code { get; private set; }
        public string Description { get; private set; }
        public UPnPException(int code, string description)
        {
            this.Code = code;
            this.Description = description;
        }
    }
}
