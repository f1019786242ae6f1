using System.Collections.Specialized;

namespace SyriFen.ErrorReporting
{
	/// <summary>
	/// Contains information about the application environment.
	/// </summary>
	public class ApplicationInfo
	{
		#region Private Fields
		private string						productId;
		private string						productName;
		private string						companyName; 
		private string						productVersion;
		/// <summary>
		/// Passed to the prompt dialog alongside the company and product names.
		/// </summary>
		private string						customPromptText;
		/// <summary>
		/// Both collections are created here and have no setters, so callers fill them in place and
		/// they are never null.
		/// </summary>
		private NameValueCollection			customInfo = 
			new NameValueCollection();
		private StringCollection			applicationFiles = 
			new StringCollection();
		#endregion

		/// <summary>
		/// Initializes a new instance of the ApplicationInfo class.
		/// </summary>
		public ApplicationInfo()
		{
		}

		/// <summary>
		/// Gets or sets the product identifier for the application.
		/// </summary>
		public string ProductId
		{
			get { return productId; }
			set { productId = value; }
		}

		/// <summary>
		/// Gets or sets the product name for the application.
		/// </summary>
		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}

		/// <summary>
		/// Gets or sets the company name for the application.
		/// </summary>
		public string CompanyName
		{
			get { return companyName; }
			set { companyName = value; }
		}

		/// <summary>
		/// Gets or sets the product version for the application.
		/// </summary>
		public string ProductVersion
		{
			get { return productVersion; }
			set { productVersion = value; }
		}

		/// <summary>
		/// Gets any custom application information.
		/// </summary>
		public NameValueCollection CustomInfo
		{
			get { return customInfo; }

		}

		/// <summary>
		/// Gets the application files to send to the server.
		/// </summary>
		public StringCollection ApplicationFiles
		{
			get { return applicationFiles; }
		}

		/// <summary>
		/// Gets or sets the custom text to prompt the user with.
		/// </summary>
		public string CustomPromptText
		{
			get { return customPromptText; }
			set { customPromptText = value; }
		}
	}
}
