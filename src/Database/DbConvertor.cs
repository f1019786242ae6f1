/*
 * Turns column values read from a database, which may be null or System.DBNull, into plain bool,
 * int and string values. A missing value maps to false, 0 or String.Empty, and a value of another
 * type is rejected.
 */
using System;

namespace SyriFen.Database 
{

	/// <summary>
	/// Provides conversion tools between database types and .NET types. 
	/// </summary>
	public class DbConvertor
	{
		/// <summary>
		/// Private so that the class, which has only static members, cannot be instantiated.
		/// </summary>
		private DbConvertor()
		{}
		
		/// <summary>
		/// Returns boolean false if null or System.DBNull, otherwise the corresponding boolean value.
		/// Throws InvalidCastException if data is not boolean. 
		/// </summary>
		public static bool DBBoolToBool(object data)
		{
			if(data==null || data is System.DBNull)
			{
				return false;
			}
			else
			{
				// This is an unboxing cast, so a non-bool value throws InvalidCastException here
				// rather than the ArgumentException the other two methods use.
				return ((bool)data);
			}
		}
		
		/// <summary>
		/// Returns zero if null or System.DBNull, otherwise the corresponding integer value.
		/// Throws ArgumentException if data is not integer. 
		/// </summary>
		public static int DBIntToInt(object data)
		{
			if(data==null || data is System.DBNull)
			{
				return 0;
			}
			else if(!(data is int))
			{
				throw new ArgumentException("The argument is not an integer","data");
			}
			else
			{
				return (int)data;
			}
		}
			
		/// <summary>
		/// Returns empty string if null or System.DBNull, otherwise the corresponding string value.
		/// Throws ArgumentException if data is not a string. 
		/// </summary>
		public static string DBStringToString(object data)
		{
			if(data==null || data is System.DBNull)
			{
				return String.Empty;
			}
			else if(!(data is string))
			{
				throw new ArgumentException("The argument is not a string","data");
			}
			else
			{
				return (string) data;
			}
		}
	}
}
