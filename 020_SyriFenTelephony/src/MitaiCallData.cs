namespace SyriFen.Telephony
{
	/// <summary>
	/// Call record that also holds the agent group.
	/// </summary>
	public class MitaiCallData : CallData, ICallData
	{
		string agentGroup;
		
		public MitaiCallData()
		{
		}
		
		/// <summary>
		/// Copies the base fields as well as the agent group.
		/// </summary>
		public MitaiCallData(MitaiCallData callData)
			: base(callData)
		{
			agentGroup = callData.agentGroup;
		}
		
		public string AgentGroup
		{
			get
			{
				return agentGroup;
			}
			set
			{
				agentGroup = value;
			}
		}
	}
}
