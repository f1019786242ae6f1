using SyriFen.Telephony;

namespace SyriFen.YA3.CommunicationWindow
{
	/// <summary>
	/// Transfers a call to a number in one step: the number is dialled as a consultation call and
	/// the transfer is completed as soon as it rings or answers.
	/// </summary>
	internal class TransferMaker : ConferenceMaker
	{
		public TransferMaker(ICall call, string number) : base(call, number, true)
		{
		}
	}
}
