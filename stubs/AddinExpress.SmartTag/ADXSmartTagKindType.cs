// Stand-in for AddinExpress.SmartTag.ADXSmartTagKindType (Add-in Express smart tag framework). The kind of a smart tag.
namespace AddinExpress.SmartTag
{
	public enum ADXSmartTagKindType
	{
		adxstkCustom = 0,
		adxstkList = 1
	}
}
