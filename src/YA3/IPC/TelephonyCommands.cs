using System;
using SyriFen.Framework;
using SyriFen.Telephony;
using SyriFen.YA3.Services.DialService;

namespace SyriFen.YA3.IPC
{
	/// <summary>
	/// Call commands that other programs send to the client: the TSP mailslot and the WM_COPYDATA
	/// channel dial and hang up through here, on the phone the client works with.
	/// </summary>
	public class TelephonyCommands
	{
		/// <summary>
		/// Dials a number as a third party dial request does: nothing is dialled while offline or
		/// while the phone cannot dial, and the edit dialog is shown when the dial service asks
		/// for it. An empty number after editing dials nothing.
		/// </summary>
		public void Dial(string number)
		{
			OfflineService offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			if (offlineService.GetOffline())
			{
				ErrorMessages.ShowOfflineError();
				return;
			}

			IDevice phone = YAApplication.Phone;
			if (phone == null || !phone.CanDial)
			{
				ErrorMessages.ShowBusyError();
				return;
			}

			DialService dialService = (DialService)App.ServiceRegistry.Lookup(typeof(DialService).FullName);
			IDialHandler dialHandler;
			if (dialService.PrepareToDial(number, out dialHandler))
			{
				dialHandler.EditedNumber = dialService.ShowEditPhoneDialog(dialHandler.EditedNumber);
			}

			if (dialHandler.EditedNumber.Length != 0)
			{
				dialService.Dial(dialHandler);
			}
		}

		/// <summary>
		/// Hangs up the first call on the phone's lines that can be hung up.
		/// </summary>
		public void Hangup()
		{
			IDevice phone = YAApplication.Phone;
			if (phone == null)
			{
				return;
			}

			foreach (IMitaiLine line in phone.GetMitaiLines())
			{
				ICall call = line.Call;
				if (call != null && call.CanHangup)
				{
					call.Hangup();
					return;
				}
			}
		}
	}
}
