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
		
		/// <summary>
		/// The call as the client reads it. The call keeps MiTAI's names for its states: a two-party
		/// call in talk is Idle (raised as Connected), a conference is Connected (raised as
		/// Conferenced), a call the other side holds is Conferenced (raised as RemoteHolding) and the
		/// line an ended call leaves is IdleLine (raised as Idle); the copy handed out, and its
		/// parties, name them as they are raised.
		/// </summary>
		internal MitaiCallData Published()
		{
			MitaiCallData copy = new MitaiCallData(this);
			copy.Status = Published(Status);
			copy.PartiesMap.Clear();
			foreach (Party party in PartiesMap)
			{
				Party published = party.Clone();
				published.Status = Published(party.Status);
				copy.PartiesMap.Add(published);
			}
			return copy;
		}

		internal static LineStatus Published(LineStatus status)
		{
			switch (status)
			{
				case LineStatus.Idle:
					return LineStatus.Connected;
				case LineStatus.Connected:
					return LineStatus.Conferenced;
				case LineStatus.Conferenced:
					return LineStatus.HoldLine;
				case LineStatus.IdleLine:
					return LineStatus.Idle;
				default:
					return status;
			}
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
