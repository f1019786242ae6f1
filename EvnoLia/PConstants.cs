/*
 * Collects the strings the plugin shares. These are the menu URN and registry names for its menu
 * text, the window captions used as inbound and outbound message channels, the Act field names
 * read from contacts and companies, and the XML fragments that frame a batch.
 */
namespace EvnoLia
{
	internal class PConstants
	{
		/// <summary>
		/// GetParentControlURN strips the text after the last slash to find the menu control this
		/// item is added under.
		/// </summary>
		public const string ExportURN			= "act-ui://com.act/application/menu/tools/export";
		public const string InboundChannelName  = "7596EBDF-4C59-4e37-8387-6862A16D0B31";
		public const string MenuSubKey			= @"SOFTWARE\SyriFen Software\EvnoLia";
		public const string MenuTextKey			= "MenuText";
		public const string MenuToolTipKey		= "ToolTipText";
		public const string DefaultMenuText		= "Export Contacts...";
		public const string ConnectedMenus		= "Connected Menus";
		/// <summary>
		/// The start and end surround a bool's text, giving update='True' or update='False'.
		/// </summary>
		public const string XMLPrologueStart	= "<contacts update='";
		public const string XMLPrologueEnd		= "'>";
		public const string XMLEpilogue			= "</contacts>";
		public const string OutboundChannelName = "AA465D73-32A9-4af8-BF99-D4EE42F1E60A";
		public const string USER32DLL			= "user32.dll";
		public const string FullTrust			= "FullTrust";
		
		public const string BUSINESS_PHONE		= "TBL_CONTACT.BUSINESS_PHONE";
		public const string FAX_PHONE			= "TBL_CONTACT.FAX_PHONE";
		public const string MOBILE_PHONE		= "TBL_CONTACT.MOBILE_PHONE";
		public const string BUSINESS_EMAIL		= "TBL_CONTACT.BUSINESS_EMAIL";
		public const string FIRSTNAME			= "TBL_CONTACT.FIRSTNAME";
		public const string LASTNAME			= "TBL_CONTACT.LASTNAME";
		public const string TOLLFREE_PHONE		= "TBL_COMPANY.TOLL-FREE_PHONE";
		public const string COMPANYNAME			= "TBL_CONTACT.COMPANYNAME";
		public const string COMPANY_NAME		= "TBL_COMPANY.NAME";
		public const string COMPANY_FAX			= "TBL_COMPANY.FAX_PHONE";
		public const string COMPANY_PHONE		= "TBL_COMPANY.BUSINESS_PHONE";
		public const string MIDDLE_NAME			= "TBL_CONTACT.MIDDLENAME";
		
		/// <summary>
		/// Placeholders {0} to {9} follow the argument order of BaseEntity.ToXML.
		/// </summary>
		public const string XMLMessage			= @"<contact>
            <firstname>{0}</firstname>
            <middlename>{1}</middlename>
            <lastname>{2}</lastname>
            <phone>{3}</phone>
            <fax>{4}</fax>
            <mobilephone>{5}</mobilephone>
            <email>{6}</email>
            <id>{7}</id>
            <tollfreephone>{8}</tollfreephone>
            <companyname>{9}</companyname>
         </contact>";		
	}
}
