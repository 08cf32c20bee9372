namespace Database.Object
{
	/// <summary>
	/// Media kind of a library item as stored in the Class column and passed as mediaType; the numbers
	/// are those of DLNA.Media.ObjectType.
	/// </summary>
	public enum MediaType
	{
		IMAGE = 1,
		VIDEO = 2,
		MUSIC = 3,
		TEXT = 4
	}
}
