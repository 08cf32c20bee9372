/*
 * Holds fixed GUID values as shared static readonly fields, so other code can refer to each one by
 * a field name instead of repeating the literal. The class is hidden from COM, and its fields can
 * be read without creating an instance.
 */
using System;
using System.Runtime.InteropServices;

namespace AllShare.Media.DirectShow.MediaPlayers
{
	[ComVisible(false)]
	public class FunCodecFilterGuid
	{
		public FunCodecFilterGuid ()
		{
		}

		#region member

		/// <summary>
		/// Each Guid is parsed from its string when the type initializes. A malformed string would
		/// throw a TypeInitializationException on first access to any field.
		/// </summary>
		public static readonly Guid FunAsyncFilter = new Guid ("490ADE72-AEB5-4E66-B389-AD63FC375431");
		public static readonly Guid FunVideoTransFilter = new Guid ("EEAB9005-46B5-4CAA-BA7D-AFE75B7ECE25");
		public static readonly Guid IFunFileStreamFilter = new Guid ("EF71A478-9E8D-4EA1-A645-896FF16EDFDA");
		public static readonly Guid ACMWrapper = new Guid ("6a08cf80-0e18-11cf-A24d-0020afd79767"); //0x6A08CF80, 0x0E18, 0x11CF, 0xA2, 0x4D, 0x00, 0x20, 0xAF, 0xD7, 0x97, 0x67
		public static readonly Guid QuanotorSecH264DecoderFilter = new Guid ("1207D683-9D14-4B35-A43E-41050FAB8025");
		#endregion
	}  
}
