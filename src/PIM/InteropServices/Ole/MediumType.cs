namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Specifies how the OLE object is stored.
	/// </summary>
	public enum MediumType : int
	{
		/// <summary>
		/// Storage is a moveable or fixed memory object allocated using the API function
		/// GlobalAlloc.
		/// </summary>
		Global = 1,
		/// <summary>
		/// Storage is an IStorage file.
		/// </summary>
		File = 2,
		/// <summary>
		/// Storage is an IStream file.
		/// </summary>
		Stream = 4,
		/// <summary>
		/// Storage is an IStorage object.
		/// </summary>
		Storage = 8,
		/// <summary>
		/// Storage is an OLE bitmap object.
		/// </summary>
		Graphics = 16,
		/// <summary>
		/// Storage is a Windows metafile.
		/// </summary>
		MetaFile = 32,
		/// <summary>
		/// Storage is an Enhanced Windows metafile.
		/// </summary>
		EnhancedMetaFile = 64,
		/// <summary>
		/// No specific media type.
		/// </summary>
		None = 0,
		/// <summary>
		/// All media types.
		/// </summary>
		All = Global | File | Stream | Storage | Graphics | MetaFile | EnhancedMetaFile
    }
}
