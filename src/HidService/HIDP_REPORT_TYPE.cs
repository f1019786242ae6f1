namespace SyriFen.HidService
{
	/// <summary>
	/// HIDP_REPORT_TYPE from hidpi.h.
	/// </summary>
	internal enum HIDP_REPORT_TYPE
	{
		HidP_Input,
		HidP_Output,
		HidP_Feature
	}
}
