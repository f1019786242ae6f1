namespace SyriFen.YA3.ACD {
	/// <summary>
	/// Represents an ACD group.
	/// </summary>
	public interface IACDGroup
	{
		/// <summary>
		/// The DN for the ACD group.
		/// </summary>
		string ACDGroupDN {get; set;}

		/// <summary>
		/// The IP address of the switch containing the ACD group.
		/// </summary>
		string SwitchIP {get; set;}

		/// <summary>
		/// The agents assigned to the group.
		/// </summary>
		IAgentRange[] Agents {get; set;}
	}

}
