/*
 * Defines a combo-box entry pairing a number with a label, and a helper that fetches ACD client
 * settings from a server over .NET Remoting TCP. GetSettings begins with a locally built default,
 * asks the remote admin service for settings, and returns the default if any step throws.
 */
using System;
using SyriFen.Library;
using SyriFen.YA3.Shutters.ACD;
using SyriFen.Application;
using SyriFen.YA3;
using System.Windows.Forms;
using SyriFen.PIM;
using SyriFen.Branding;
using System.Resources;
using SyriFen.Controls;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Services;
using SyriFen.DesktopAssistant.PIM;

namespace SyriFen.YA3.ACD
{
	[Serializable]
    public class ACDEntity : ComboBoxItem
	{
		bool m_Enabled;
		public string Number;
		public string Label;

		public ACDEntity( string number, string label, bool enabled )
		{
			this.Number = number;
			this.Label = label;
			this.m_Enabled = enabled;
		}
	
		/// <summary>
		/// Shows only the non-empty part, for example Number "12" and Label "" gives "12", while
		/// both set gives "12 - Sales".
		/// </summary>
		public override string ToString()
		{
			if( Number.Length == 0 )
				return Label;
			else if( Label.Length == 0 )
				return Number;

			return Number + " - " + Label;
		}
		/// <summary>
		/// Equality compares Number and Label only, so Enabled is ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			ACDEntity iD = obj as ACDEntity;
			if (iD == null)
				return false;
			return iD.Number == this.Number && iD.Label == this.Label;
		}
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}


		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

    public class ACDServiceProxy
    {

        public static IACDSettings2 GetSettings()
        {

            // Returned unchanged when the remote lookup fails.
            IACDSettings2 settings = new ACDSettings2(false);

            try
            {
                string ip = ACDUtility.GetServerIP();
                RemotingTcpChannel.RegisterChannel();
                string uri = "tcp://" + ip + "/SyriFen.YA.Admin/IACDSettings2AdminService";
                // GetObject only builds a proxy, so connection errors surface at the next call and
                // land in the catch.
                IACDSettings2AdminService service = (IACDSettings2AdminService)Activator.GetObject(typeof(IACDSettings2AdminService), uri);
                settings = service.GetACDClientSettings2();
            }
            catch (Exception)
            {
                Log.LogError("ACD", "Could not get ACD settings from server.");
            }
            finally
            {
                // Runs whether the lookup succeeded or threw.
                RemotingTcpChannel.UnregisterChannel();
            }
            return settings;
        }
    }

}
