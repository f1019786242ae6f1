using System;
using System.ComponentModel;

namespace SyriFen.Controls
{
	/// <summary>
	/// Returns the value of the underlying value property
	/// </summary>
	public class LocalizableString : Component
	{
		private string _Value = String.Empty;

		/// <summary>
		/// The designer stores Value per culture in the form's resources.
		/// </summary>
		[
			Localizable(true)
		]
		public string Value 
		{
			get 
			{
				return _Value;
			}
			set 
			{
				_Value = value;
			}
		}
		
		/// <summary>
		/// Returns the value represented by the LocalizableString instance
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static implicit operator String (LocalizableString s)
		{
			// s must not be null, since Value is read from it directly.
			return s.Value;
		}
	}
}
