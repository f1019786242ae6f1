/*
 * Defines the numeric document-type codes, the kind of an association and a callback that receives
 * an array of Association results. The codes are grouped by hundreds, so the range of a value
 * tells a PIM item from a file document.
 */
namespace SyriFen.Search.KMSearch
{
	using SyriFen.Contacts;

	/// <summary>
	/// 0 is Unknown, 100 to 199 hold PIM items and 200 to 999 hold files, and each group ends with
	/// its own Unsupported member.
	/// </summary>
	public enum DocumentType:uint
	{
		Unknown = 0,
		#region PIM documents
		Outlook_Message = 100,
		Outlook_Contact = 101,
		Outlook_Appointment = 102,
		Outlook_Note = 103,
		Outlook_Task = 104,
		Outlook_Log = 105,
		Outlook_Unsupported = 199,
		#endregion
		#region File documents
		File_DOC = 200,
		File_DOCX = 201,
		File_XLS = 202,
		File_XLSX = 203,
		File_PDF = 204,
		File_HTM = 205,
		File_HTML = 206,
		File_XML = 207,
		File_TXT = 208,
		File_SAM = 209,
		File_DBF = 210,
		File_DBT = 211,
		File_MBX = 212,
		File_RTF = 213,
		File_DAT = 214,
		File_WPS = 215,
		File_DOX = 216,
		File_MM = 217,
		File_DBX = 218,
		File_EML = 219,
		File_ZIP = 220,
		File_PPT = 221,
		File_WKB = 222,
		File_WRI = 223,
		File_WS4 = 224,
		File_WS5 = 225,
		File_WS6 = 226,
		File_WSD = 227,
		File_Unsupported = 999
		#endregion
	}
	public delegate void GetAssociationsHandler(Association[] results);
	public enum AssociationType
	{
		Unknown = 0,
		SearchResult = 1,
		Forced = 2
	}

}
