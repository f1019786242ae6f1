/*
 * Holds call-log search criteria behind explicitly implemented interface properties and turns them
 * into SQL text for the calllog table. Some setters normalise input as it arrives, such as caller
 * numbers keeping only digits and asterisks. SQLCount and SQLFilter both build the same where
 * clause from the current fields, and SQLFilter also appends an order-by clause. All accessors,
 * both query builders and Clone run under lock(this), so each query is built from one consistent
 * snapshot of the fields. Clone copies every field through the interface setters and gives the
 * copy its own sort-order array.
 */
using System;
using SyriFen.Library;
using SyriFen.Database;
using SyriFen.Text;
using System.Text.RegularExpressions;
using System.Collections;

namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// CallLogFilter contains the necessary data for constraining search paramameters for the calllog
	/// and returns queries for those data.
	/// </summary>
	public class CallLogFilter : ICallLogFilter, System.ICloneable
	{
		bool ascending = true;
		string callerName;
		private string callerNumber;
		private string id;
		/// <summary>
		/// A zero DateTime means no date filter. FormatWhere adds a date criterion only when
		/// minDate differs from zero, so setting maxDate alone never filters.
		/// </summary>
		private DateTime maxDate = new DateTime(0);
		private DateTime minDate = new DateTime(0);
		private string spExtension = null;
		private string dpExtension = null;
		/// <summary>
		/// Empty by default, in which case FormatSortOrder emits no order-by clause at all.
		/// </summary>
		private SortOrder[] sortOrder = new SortOrder[] {};
		private CallType type = CallType.Unspecified;

		#region ICallLogFilter Members
		bool ICallLogFilter.Ascending
		{
			get
			{
				lock(this)
				{
					return ascending;
				}
			}
			set
			{
				lock(this)
				{
					ascending = value;
				}
			}
		}

		string ICallLogFilter.CallerName
		{
			get
			{
				lock(this)
				{
					return callerName;
				}
			}
			set
			{
				lock(this)
				{
					callerName = StringTools.CompressBlanks(value);
				}
			}
		}

		string ICallLogFilter.CallerNumber
		{
			get
			{
				lock(this)
				{
					return callerNumber;
				}
			}
			set
			{
				lock(this)
				{
					// Every character other than 0-9 and '*' is removed, so "(555) 12-34" becomes
					// "5551234". A value with none of these characters becomes empty, and
					// FormatWhere treats an empty number as a search for calls without a number.
					if (value == null)
						callerNumber = null;
					else
						callerNumber = Regex.Replace(value,@"[^0123456789\*]",string.Empty);
				}
			}
		}

		string ICallLogFilter.Id
		{
			get
			{
				lock(this)
				{
					return id;
				}
			}
			set
			{
				lock(this)
				{
					id = value;
				}
			}
		}

		string ICallLogFilter.DPExtension
		{
			get
			{
				lock(this)
				{
					return dpExtension;
				}
			}
			set
			{
				lock(this)
				{
					dpExtension = value;
				}
			}
		}

		string ICallLogFilter.SPExtension
		{
			get
			{
				lock(this)
				{
					return spExtension;
				}
			}
			set
			{
				lock(this)
				{
					spExtension = value;
				}
			}
		}

		System.DateTime ICallLogFilter.MaxDate
		{
			get
			{
				lock(this)
				{
					return maxDate;
				}
			}
			set
			{
				lock(this)
				{
					maxDate = value;
				}
			}
		}

		System.DateTime ICallLogFilter.MinDate
		{
			get
			{
				lock(this)
				{
					return minDate;
				}	
			}
			set
			{
				lock(this)
				{
					minDate = value;
				}
			}
		}

		SortOrder[] ICallLogFilter.SortOrder
		{
			get
			{
				lock(this)
				{
					return sortOrder;
				}
			}
			set
			{
				lock(this)
				{
					sortOrder = value;
				}
			}
		}
		#endregion

		#region ICallLogFilter members
		/// <summary>
		/// Returns a SQL count query
		/// </summary>
		string ICallLogFilter.SQLCount
		{
			get
			{
				string result;
				lock(this)
				{
					result = "select count(*) from calllog ";
					result += this.FormatWhere();
				}
				return result;
			}
		}

		/// <summary>
		/// Returns a SQL filter query
		/// </summary>
		string ICallLogFilter.SQLFilter
		{
			get
			{
				string result;
				lock(this)
				{
					// No trailing space is needed here, because FormatWhere and FormatSortOrder
					// each begin their output with a space.
					result = "select * from calllog";
					result += this.FormatWhere();
					result += this.FormatSortOrder();
				}
				return result;
			}
		}

		CallType ICallLogFilter.Type
		{
			get
			{
				lock(this)
				{
					return type;
				}
			}

			set
			{
				lock(this)
				{
					type = value;
				}
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Returns a sort clause valid for query concatenation.
		/// </summary>
		private string FormatSortOrder()
		{
			string result = string.Empty;
			// Each chosen column gets DESC when descending, and calldate is always appended last
			// as a tie-breaker. For example, {callername} descending gives " order by callername
			// DESC,calldate DESC".
			if (sortOrder.Length > 0)
			{
				result = " order by " + FormatDirectedSortItem(sortOrder[0]);
				if(!ascending) result  += " DESC";
				for (int i=1;i<sortOrder.Length;i++)
				{
					result += "," + FormatDirectedSortItem(sortOrder[i]);
					if(!ascending) result  += " DESC";
				}
				result += ",calldate";
				if(!ascending) result  += " DESC";
			}

			return result;
		}

		/// <summary>
		/// Returns a sort item with the direction applied to every column but the last, which
		/// the caller completes.
		/// </summary>
		private string FormatDirectedSortItem(SortOrder order)
		{
			string item = FormatSortItem(order);
			// The calldate sort expands to three datepart columns. This line adds DESC to the
			// inner separators and FormatSortOrder adds it after the last one, so every part is
			// descending.
			if (!ascending) item = item.Replace("), ", ") DESC, ");
			return item;
		}

		private static string FormatSortItem(SortOrder order)
		{
			switch (order)
			{
				case SortOrder.callid:
					return order.ToString();
				case SortOrder.calldate:
					return "datepart(\"yyyy\", calldate), datepart(\"m\", calldate), datepart(\"d\", calldate)";
				case SortOrder.calldatetime:
					return "calldate";
				case SortOrder.callername:
					return order.ToString();
				case SortOrder.calltype:
					return order.ToString();
				case SortOrder.dialablenumber:
					return order.ToString();
			}
			// Reached for any enum value without a case, including values cast from out-of-range
			// integers.
			throw new ArgumentException("Invalid calllog sort order: " + order.ToString(),"order");
		}

		/// <summary>
		/// Returns true if the string is a non blank value that is not empty or "*".
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static bool Filtered(string s)
		{
			return s!= null &&  s.Length > 0 && s != "*";
		}

		/// <summary>
		/// Format the where clause for the query
		/// </summary>
		/// <returns></returns>
		private string FormatWhere()
		{
			string result = string.Empty;
			ArrayList where = new ArrayList();

			if (Filtered(callerName))
			{
				// Splits on whitespace into at most two parts. "Smith John" gives one criterion
				// for "Smith* John" and another for "John Smith*", so either name order is
				// accepted. A single word gives one criterion for the word itself and one with '*'
				// in front of it.
				string[] names = callerName.Split((char[])null,2);
				if (names.Length > 1)
				{
					where.Add("(" 
								+ SQLFormatter.FormatStringCriteria("callername",names[0] + "* " + names[1],true)
								+ " OR "
								+ SQLFormatter.FormatStringCriteria("callername",names[1] + " " + names[0] + "*",true)
								+ ")");
				}
				else
				{
					where.Add("(" + SQLFormatter.FormatStringCriteria("callername", names[0], false)
								+ " OR " + SQLFormatter.FormatStringCriteria("callername","*" + names[0],true)
								+ ")");
				}
			}

			// An empty, non-null number asks for rows whose dialablenumber is null. A null number
			// or "*" adds no condition.
			if (Filtered(callerNumber)) where.Add(SQLFormatter.FormatStringCriteria("dialablenumber", callerNumber, false));
			else if (callerNumber==string.Empty)
				where.Add("(dialablenumber is null)");

			{
				// The criteria for the two extensions are joined with OR. When no call type is
				// set, they restrict only missed calls, and incoming and outgoing calls pass
				// whatever their extension.
				string whereString = null;
				if (Filtered(spExtension)) whereString = SQLFormatter.FormatStringCriteria("extension",spExtension,false);
				if (Filtered(dpExtension))
				{
					string dpString = SQLFormatter.FormatStringCriteria("extension",dpExtension,false);
					if (whereString == null)
						whereString = dpString;
					else
						whereString = "( " + whereString + " OR " + dpString + " )";
				}
				if (whereString != null) 
				{
					if (type == CallType.Unspecified)
						whereString = "( "
							+ SQLFormatter.FormatIntegerCriteria("calltype",(int)CallType.Incoming)
							+ " OR " + SQLFormatter.FormatIntegerCriteria("calltype",(int)CallType.Outgoing)
							+ " OR ( " + SQLFormatter.FormatIntegerCriteria("calltype",(int)CallType.Missed)
							+ " AND " + whereString + " ) )";
					where.Add(whereString);
				}
			}
			if (Filtered(id)) where.Add(SQLFormatter.FormatStringCriteria("callid", id, false));
			// maxDate is used as the upper bound only when minDate is set.
			if (minDate != new System.DateTime(0)) where.Add(SQLFormatter.FormatDateCriteria("calldate",minDate,maxDate));
			if (type != CallType.Unspecified) where.Add(SQLFormatter.FormatIntegerCriteria("calltype",(int)type));
			
			// Criteria are joined with " and ". With none, the result is empty and the query
			// covers the whole table.
			if (where.Count > 0)
			{
				result += " where ";
				result += where[0];
				for(int i=1;i<where.Count;i++)
				{
					result += " and ";
					result += where[i];
				}
			}

			return result;
		}
		#endregion

		#region ICloneable Members

		object System.ICloneable.Clone()
		{
			object result;
			lock(this)
			{
                // Assigned through the interface, so callerName and callerNumber go through their
                // normalising setters again.
                ICallLogFilter clone = new CallLogFilter();

				clone.Ascending = ascending;
				clone.CallerName = callerName;
				clone.CallerNumber = callerNumber;
				clone.SPExtension = spExtension;
				clone.DPExtension = dpExtension;
				clone.Id = id;
				clone.MaxDate = maxDate;
				clone.MinDate = minDate;
				// The array is copied so that replacing elements in one filter's sort order does
				// not change the other filter.
				clone.SortOrder = (SortOrder[]) sortOrder.Clone();
				clone.Type = type;
				result = clone;
			}
			return result;
		}
		#endregion
	}
}
