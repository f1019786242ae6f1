namespace SyriFen.YA3 {
	using SyriFen.YA3;

	/// <summary>
	/// This event is fired when peer relationship changes.
	/// </summary>
	/// <param name="sender">The YA agent that fired the event.</param>
	/// <param name="e">The event argument.</param>
	public delegate void YAPeerRelationshipChangedEventHandler(object sender, YAPeerRelationshipChangedEvent e);

	/// <summary>
	/// Argument of IYAPeerRelationshipService.Changed.
	/// </summary>
	[System.Serializable]
	public class YAPeerRelationshipChangedEvent : System.EventArgs
	{
	}

}
