/*
 * Defines the argument objects passed with ACD events: an account code, a supervisor DN for help
 * requests, an agent's DN and label, a logon code with a login flag, and a make-busy reason with a
 * busy flag. The account code and supervisor DN can be changed after construction, so a handler
 * can replace them; the other classes expose values fixed by their constructors.
 */
#region Using Directives 

using System;
using SyriFen.YA3;


#endregion
namespace SyriFen.YA3.ACD
{
	#region Account Code Event
	public class AccountCodeEventArgs : EventArgs
	{
		private string m_AccountCode;

		public AccountCodeEventArgs(string ac)
		{
			m_AccountCode = ac;
		}

		public string AccountCode
		{
			get{return m_AccountCode;}
			set{m_AccountCode = value;}
		}
	}
	#endregion

	#region ACD Help Event
	public class GetHelpEventArgs : EventArgs
	{
		private string m_SDN;

		public GetHelpEventArgs(string sdn)
		{
			m_SDN = sdn;
		}

		public string SupervisorDN
		{
			get{return m_SDN;}
			set{m_SDN = value;}
		}
	}
	#endregion

	#region Agent
	public class AgentEventArgs : EventArgs
	{
		public readonly string DN = string.Empty;
		public readonly string Label = string.Empty;

		/// <summary>
		/// DN and Label keep their empty-string initialisers here, so handlers never see null from
		/// this constructor.
		/// </summary>
		public AgentEventArgs()
		{
		}

		public AgentEventArgs(string dn, string label)
		{
			DN = dn;
			Label = label;
		}
	}
	#endregion

	#region Login
	public class LoginEventArgs : EventArgs
	{
		private readonly string m_LoginCode = string.Empty;
		private readonly bool m_Login = false;

		public LoginEventArgs(string logonCode, bool login)
		{
			m_LoginCode	= logonCode;
			m_Login		= login;
		}

		public string LogonCode
		{
			get{return m_LoginCode;}
		}

		public bool Login
		{
			get{return m_Login;}
		}
	}
	#endregion

	#region Make Busy
	public class MakeBusyEventArgs : EventArgs
	{
		private readonly bool m_Busy = false;
		private readonly int m_Reason = 0;

		/// <summary>
		/// The reason is stored unchecked, with no range test on the int.
		/// </summary>
		public MakeBusyEventArgs(int reason, bool busy)
		{
			m_Busy		= busy;
			m_Reason	= reason;
		}

		public int Reason
		{
			get{return m_Reason;}
		}

		public bool Busy
		{
			get{return m_Busy;}
		}
	}
	#endregion
}
