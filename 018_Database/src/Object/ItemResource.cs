/*
 * Describes one playable resource of an item: its address, protocol and transport info, duration,
 * resolution, size and MIME type. The constructor strips the host prefix from the address, parses
 * the size text and turns null or empty identifiers into "".
 */
using System;
using System.Collections.Generic;

namespace Database.Object
{
	public class ItemResource
	{
		private string contentUri = "";
		
		public string ContentUri
		{
			get { return contentUri; }
			// This uses the same prefix stripping as ItemObject, so addresses stored by both
			// classes can be compared.
			set { contentUri = ItemObject.StripIPURL(value); }
		}
		public string UUID { get; set; }
		public string ObjectID { get; set; }
		public string ProtocolInfo { get; set; }
		public string TransportInfo { get; set; }
		public long Duration { get; set; }
		public string Resolution { get; set; }
		public long Size { get; set; }
		public string MimeType { get; set; }

		public ItemResource(string contentUri, string UUID, string objectID, string protocolInfo, string transportInfo
							, long duration, string resolution, string size, string mimeType)
		{
			ContentUri = contentUri;
			this.UUID = UUID;
			this.ObjectID = objectID;
			this.ProtocolInfo = protocolInfo;
			this.TransportInfo = transportInfo;
			this.Duration = duration;
			this.Resolution = resolution;
			this.MimeType = mimeType;

			// Size arrives as text. Empty text gives 0, "1048576" gives 1048576, and text that is
			// not a number or too large for a long, such as "12MB", throws and is caught as 0.
			try
			{
				if (string.IsNullOrEmpty(size))
				{
					this.Size = 0;
				}
				else
				{
					this.Size = Convert.ToInt64(size);
				}
			}
			catch (Exception)
			{
				this.Size = 0;
			}

			// TransportInfo and MimeType are not checked here and can stay null.
			if (string.IsNullOrEmpty(contentUri))
			{
				this.ContentUri = "";
			}

			if (string.IsNullOrEmpty(UUID))
			{
				this.UUID = "";
			}

			if (string.IsNullOrEmpty(objectID))
			{
				this.ObjectID = "";
			}

			if (string.IsNullOrEmpty(protocolInfo))
			{
				this.ProtocolInfo = "";
			}

			if (string.IsNullOrEmpty(resolution))
			{
				this.Resolution = "";
			}
		}
	}

	public class ItemResourceList : List<ItemResource>
	{

	}
}
