namespace SyriFen.Telephony
{
	/// <summary>
	/// Call distribution as a role: ActiveCallDistributionAgent implements it. No caller asks it for members.
	/// </summary>
	public interface IActiveCallDistribution
	{
	}
}
