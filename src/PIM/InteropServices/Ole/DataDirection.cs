namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Specifies the data direction used in method <see cref="IDataObject.EnumFormatEtc"/>.
	/// </summary>
	public enum DataDirection
	{
		/// <summary>
		/// Enumerate the data formats that can be retrieved from the object using the
		/// <see cref="IDataObject.GetData"/> and <see cref="IDataObject.GetDataHere"/> methods.
		/// </summary>
		Get = 1,
		/// <summary>
		/// Enumerate the data formats that can be supplied to the object using the
		/// <see cref="IDataObject.SetData"/> method.
		/// </summary>
		Set = 2
	}
}
