namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// Encapsulates a WAB item that has an Exists property.
	/// </summary>
	internal interface IWABItem : IItem
	{
		/// <summary>
		/// Hides IItem.Exists with a settable version.
		/// </summary>
		new bool Exists
		{
			get;
			set;
		}
	}
}
