/*
 * Base for types that call MiTAI functions returning HRESULTs. Each overload runs the operation,
 * logs any code other than S_OK together with the operation's method name and MiTAI's error text,
 * and reports success as a bool.
 */
using System;
using SyriFen.Telephony.MiTai;
using SyriFen.Application;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony
{
	public class MitaiOperationInvoker
	{
		/// <summary>
		/// Shared by every instance and set through the static property. Replacing it changes how
		/// all later events are raised, for example making them synchronous.
		/// </summary>
		private static EventRaiser eventRaiser = new AsyncEventRaiser();
		
		public static EventRaiser EventRaiser
		{
			get
			{
				return MitaiOperationInvoker.eventRaiser;
			}
			set
			{
				MitaiOperationInvoker.eventRaiser = value;
			}
		}
		
		private IMiTAIdotNETLite mitai;
		
		protected MitaiOperationInvoker()
		{
		}

		protected internal MitaiOperationInvoker(IMiTAIdotNETLite mitai)
		{
			this.mitai = mitai;
		}
		
		protected internal virtual IMiTAIdotNETLite Mitai
		{
			get
			{
				return mitai;
			}
			set
			{
				mitai = value;
			}
		}
		
		internal void LogError(string operation, int hResult)
		{
			SyriFen.Application.Log.LogError("MiTAITelephonyService", String.Format("Unable to invoke {0}: {1}", operation, mitai.ErrorText(hResult)));
		}
		
		/// <summary>
		/// Lets the operation write its result into u. The caller's value is left as the operation
		/// left it, even when the call fails.
		/// </summary>
		public bool InvokeMitaiOperation<T,U>(TwoArgRefAction<T,U> operation, T t, ref U u)
		{
			int hResult = operation(t, ref u);
			if (hResult != NativeMethods.S_OK)
			{
				this.LogError(operation.Method.Name, hResult);
			}
			return hResult == NativeMethods.S_OK;
		}
		
		public bool InvokeMitaiOperation<T,U>(TwoArgAction<T,U> operation, T t, U u)
		{
			int hResult = operation(t, u);
			if (hResult != NativeMethods.S_OK)
			{
				this.LogError(operation.Method.Name, hResult);
			}
			return hResult == NativeMethods.S_OK;
		}
		
		public bool InvokeMitaiOperation<T>(Action<T> operation, T t)
		{
			int hResult = operation(t);
			if (hResult != NativeMethods.S_OK)
			{
				this.LogError(operation.Method.Name, hResult);
			}
			return hResult == NativeMethods.S_OK;
		}
	}
}
