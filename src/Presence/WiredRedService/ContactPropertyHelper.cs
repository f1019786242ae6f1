using SyriFen.Text;

namespace SyriFen.Presence.WiredRedService
{
	/// <summary>
	/// Reads the status properties of a contact from the WiredRed control.
	/// </summary>
	public class ContactPropertyHelper
	{
		private ESDK.IESDKX m_wr;

		public ContactPropertyHelper(ESDK.IESDKX wr)
		{
			m_wr = wr;
		}

		/// <summary>
		/// The status message the contact published (property 10100). SetStatusMessage stores it
		/// as a UTF-7 ASCII byte string, so it is decoded back here; a contact without one gives
		/// an empty string.
		/// </summary>
		public string GetAdvisoryMessage(IWiredRedContact contact)
		{
			return StringTools.FromUtf7AsciiByteString(m_wr.GetStatusString(contact.UID, 10100));
		}
	}
}
