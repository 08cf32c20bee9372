/*
 * Plain holder for one icon entry of a device description; the parsers fill these public fields,
 * and a width, height or depth that fails to parse stays 0.
 */
namespace DLNA
{
	// <!ATTLIST icon
	public class Icon
	{
		// **************************************************
		// Icon
		public int Width = 0;
		public int Height = 0;
		public int Depth = 0;
		public string MimeType = string.Empty;
		public string URL = string.Empty;
		// **************************************************

		// **************************************************
		// Constructor
		public Icon()
		{

		}
		// **************************************************
	}
}
