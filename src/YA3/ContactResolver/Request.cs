/*
 * Holds the resolution state for one number: the Result, which refers back to this Request, the
 * list of subscribed callbacks, the current search job ID and a busy flag.
 */
using System.Collections;

namespace SyriFen.YA3.ContactResolver
{
	internal class Request
	{
		public Request(string number, string name, string redirectingNumber, string redirectingName)
		{
			this.number		= number;
			this.result		= new Result(number, name, redirectingNumber, redirectingName, this);
			this.clients	= new ArrayList();
			this.resolvingInProgress = false;
		}

		private readonly string number;
		private readonly Result result;
		private readonly IList  clients;
		private string searchJobID;
		private bool resolvingInProgress;

		public IList Clients
		{
			get
			{
				return clients;
			}
		}

		/// <summary>
		/// Number and SearchJobID return an empty string instead of null, so callers comparing them
		/// never meet null.
		/// </summary>
		public string Number
		{
			get
			{
				if(number == null)
				{
					return "";
				}
				return number;
			}
		}

		public bool ResolvingInProgress
		{
			get
			{
				return resolvingInProgress;
			}
			set
			{
				resolvingInProgress = value;
			}
		}

		public Result Result
		{
			get
			{
				return result;
			}
		}

		public string SearchJobID
		{
			get
			{
				if(searchJobID == null)
				{
					return "";
				}

				return searchJobID;
			}
			set
			{
				searchJobID = value;
			}
		}
	}
}
