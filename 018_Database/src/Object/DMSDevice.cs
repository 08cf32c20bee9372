/*
 * Holds one media server device record and the item list gathered from it. The constructor turns
 * null or empty strings into "" and stores the add-to-library flag as the text "true" or "false".
 */
using System;
using System.Collections.Generic;

namespace Database.Object
{
	public class DMSDevice
	{
		/// <summary>
		/// Each device starts with its own empty item list.
		/// </summary>
		public ItemObjectList ObjectList = new ItemObjectList();

		public DMSDevice(string uuid, int systemUpdateID, string friendlyName, string iPAddress, bool isAddToLibraryDMS)
		{
			if (string.IsNullOrEmpty(uuid))
			{
				this.DeviceUDN = "";
			}
			else
			{
				this.DeviceUDN = uuid;
			}
			
			this.SystemUpdateID = systemUpdateID;

			if (string.IsNullOrEmpty(friendlyName))
			{
				this.FriendlyName = "";
			}
			else
			{
				this.FriendlyName = friendlyName;
			}

			if (string.IsNullOrEmpty(iPAddress))
			{
				this.IPAddress = "";
			}
			else
			{
				this.IPAddress = iPAddress;
			}

			// The flag is kept as the string "true" or "false", not as a bool.
			if (isAddToLibraryDMS == true)
			{
				this.IsAddToLibraryDMS = "true";
			}
			else
			{
				this.IsAddToLibraryDMS = "false";
			}
		}

		public string DeviceUDN { get; set; }
		public int SystemUpdateID { get; set; }
		public string FriendlyName { get; set; }
		public string IPAddress { get; set; }
		public string IsAddToLibraryDMS { get; set; }
	}

	public class DMSDeviceList : List<DMSDevice>
	{
	}
}
