/*
 * Gives fixed GUID values readable names for the interop layer, so callers pass a named field
 * instead of repeating a literal GUID string. Each field is built once from its string when the
 * class is first used and cannot be reassigned. Guid is a value type, so every read hands the
 * caller its own copy.
 */
using System;

namespace AllShare.Media.MediaFoundation.Interop
{
	/// <summary>
	/// Static so it is never instantiated; the readonly fields are its only members.
	/// </summary>
	public static class MFServices
	{
		public static readonly Guid MF_METADATA_PROVIDER_SERVICE = new Guid("db214084-58a4-4d2e-b84f-6f755b2f7a0d");
		public static readonly Guid MF_PMP_SERVER_CONTEXT = new Guid("2f00c910-d2cf-4278-8b6a-d077fac3a25f");
		public static readonly Guid MF_QUALITY_SERVICES = new Guid("b7e2be11-2f96-4640-b52c-282365bdf16c");
		public static readonly Guid MF_RATE_CONTROL_SERVICE = new Guid("866fa297-b802-4bf8-9dc9-5e3b6a9f53c9");
		public static readonly Guid MF_REMOTE_PROXY = new Guid("2f00c90e-d2cf-4278-8b6a-d077fac3a25f");
		public static readonly Guid MF_SAMI_SERVICE = new Guid("49a89ae7-b4d9-4ef2-aa5c-f65a3e05ae4e");
		public static readonly Guid MF_SOURCE_PRESENTATION_PROVIDER_SERVICE = new Guid("e002aadc-f4af-4ee5-9847-053edf840426");
		public static readonly Guid MF_TOPONODE_ATTRIBUTE_EDITOR_SERVICE = new Guid("65656e1a-077f-4472-83ef-316f11d5087a");
		public static readonly Guid MF_WORKQUEUE_SERVICES = new Guid("8e37d489-41e0-413a-9068-287c886d8dda");
		/// <summary>
		/// Fields with the MFNET and MR_ prefixes follow; the prefix is only part of the name, and
		/// every field is declared and read the same way.
		/// </summary>
		public static readonly Guid MFNET_SAVEJOB_SERVICE = new Guid("b85a587f-3d02-4e52-9565-55d3ec1e7ff7");
		public static readonly Guid MFNETSOURCE_STATISTICS_SERVICE = new Guid("3cb1f275-0505-4c5d-ae71-0a556344efa1");
		public static readonly Guid MR_AUDIO_POLICY_SERVICE = new Guid("911fd737-6775-4ab0-a614-297862fdac88");
		public static readonly Guid MR_POLICY_VOLUME_SERVICE = new Guid("1abaa2ac-9d3b-47c6-ab48-c59506de784d");
		public static readonly Guid MR_STREAM_VOLUME_SERVICE = new Guid("f8b5fa2f-32ef-46f5-b172-1321212fb2c4");
		public static readonly Guid MR_VIDEO_RENDER_SERVICE = new Guid("1092a86c-ab1a-459a-a336-831fbc4d11ff");
		public static readonly Guid MR_VIDEO_MIXER_SERVICE = new Guid("073cd2fc-6cf4-40b7-8859-e89552c841f8");
		public static readonly Guid MR_VIDEO_ACCELERATION_SERVICE = new Guid("efef5175-5c7d-4ce2-bbbd-34ff8bca6554");
		public static readonly Guid MR_BUFFER_SERVICE = new Guid("a562248c-9ac6-4ffc-9fba-3af8f8ad1a4d");
	}
}
