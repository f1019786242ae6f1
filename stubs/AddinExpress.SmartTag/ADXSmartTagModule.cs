// Stand-in for AddinExpress.SmartTag.ADXSmartTagModule (Add-in Express smart tag framework). The smart tag library: it holds the smart tags in its container and registers the recognizer and action classes with Office.
using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace AddinExpress.SmartTag
{
	public class ADXSmartTagModule : Component
	{
		private const string SmartTagKey = @"Software\Microsoft\Office\Common\Smart Tag\";

		public ADXSmartTagModule()
		{
			LibraryName = new ADXLocalizedList();
			Description = new ADXLocalizedList();
		}

		public string NamespaceURI { get; set; }

		public ADXLocalizedList LibraryName { get; set; }

		public ADXLocalizedList Description { get; set; }

		public virtual IContainer GetContainer()
		{
			return null;
		}

		/// <summary>
		/// The smart tags the module's container holds.
		/// </summary>
		internal ADXSmartTag[] SmartTags
		{
			get
			{
				System.Collections.Generic.List<ADXSmartTag> tags = new System.Collections.Generic.List<ADXSmartTag>();
				IContainer container = GetContainer();
				if (container != null)
				{
					foreach (IComponent component in container.Components)
					{
						ADXSmartTag tag = component as ADXSmartTag;
						if (tag != null)
							tags.Add(tag);
					}
				}
				return tags.ToArray();
			}
		}

		/// <summary>
		/// Lists the recognizer and action classes under Office's smart tag keys, by class ID.
		/// </summary>
		protected static void ADXSmartTagRegister(Type module, Type recognizer, Type action)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SmartTagKey + @"Recognizers\" + recognizer.GUID.ToString("B")))
				key.SetValue("Filename", module.Assembly.Location);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SmartTagKey + @"Actions\" + action.GUID.ToString("B")))
				key.SetValue("Filename", module.Assembly.Location);
		}

		protected static void ADXSmartTagUnregister(Type module, Type recognizer, Type action)
		{
			Registry.CurrentUser.DeleteSubKeyTree(SmartTagKey + @"Recognizers\" + recognizer.GUID.ToString("B"), false);
			Registry.CurrentUser.DeleteSubKeyTree(SmartTagKey + @"Actions\" + action.GUID.ToString("B"), false);
		}
	}
}
