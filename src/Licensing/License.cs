using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

namespace SyriFen.Licensing
{
	/// <summary>
	/// A product licence: who and what it is for, until when, on which machine, with which
	/// features, and the signature of its issuer. Its text form is what a licence file holds.
	/// </summary>
	[Serializable]
	public class License : ILicense
	{
		private string productId = "";
		private string productVersion = "";
		private string userId = "";
		private DateTime expiryDate = DateTime.MaxValue;
		private DateTime lastRunDate = DateTime.MinValue;
		private int runsLeft;
		private IMachineIdentity machineIdentity;
		private IFeature[] features = new IFeature[0];
		private SortedList properties = new SortedList();
		private byte[] signature = new byte[0];

		/// <summary>
		/// A new licence for the given identity with no features, no expiry and no signature.
		/// A null machine identity leaves it bound to no machine.
		/// </summary>
		public License(ILicenseIdentity licenseIdentity, IMachineIdentity machineIdentity)
		{
			this.productId = licenseIdentity.ProductId;
			this.productVersion = licenseIdentity.ProductVersion;
			this.userId = licenseIdentity.UserId;
			this.machineIdentity = machineIdentity;
		}

		/// <summary>
		/// Reads a licence from its text form (see ToText). Text that is not a licence throws.
		/// </summary>
		public License(string licenseText)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(licenseText);

			XmlElement root = doc.DocumentElement;
			if (root.Name != "License")
				throw new FormatException("The text is not a license.");

			productId = ReadText(root, "ProductId");
			productVersion = ReadText(root, "ProductVersion");
			userId = ReadText(root, "UserId");
			expiryDate = XmlConvert.ToDateTime(ReadText(root, "ExpiryDate"), XmlDateTimeSerializationMode.RoundtripKind);
			lastRunDate = XmlConvert.ToDateTime(ReadText(root, "LastRunDate"), XmlDateTimeSerializationMode.RoundtripKind);
			runsLeft = XmlConvert.ToInt32(ReadText(root, "RunsLeft"));

			XmlElement machine = root["MachineIdentity"];
			if (machine != null)
				machineIdentity = new MachineIdentity(machine.GetAttribute("MACAddress"), machine.GetAttribute("HDDSerial"), machine.GetAttribute("CPUId"));

			ArrayList list = new ArrayList();
			XmlElement featuresElement = root["Features"];
			if (featuresElement != null)
			{
				foreach (XmlElement f in featuresElement.GetElementsByTagName("Feature"))
				{
					list.Add(new Feature(XmlConvert.ToInt32(f.GetAttribute("ID")), f.GetAttribute("Name"), f.GetAttribute("Description"),
						XmlConvert.ToBoolean(f.GetAttribute("Enabled")), XmlConvert.ToInt32(f.GetAttribute("Seats"))));
				}
			}
			features = (IFeature[])list.ToArray(typeof(IFeature));

			XmlElement propertiesElement = root["Properties"];
			if (propertiesElement != null)
			{
				foreach (XmlElement p in propertiesElement.GetElementsByTagName("Property"))
					properties[p.GetAttribute("Name")] = p.GetAttribute("Value");
			}

			signature = Convert.FromBase64String(ReadText(root, "Signature"));
		}

		private static string ReadText(XmlElement root, string name)
		{
			XmlElement e = root[name];
			if (e == null)
				throw new FormatException("The license has no " + name + ".");
			return e.InnerText;
		}

		#region Text form
		/// <summary>
		/// The licence as text, the form License(string) reads back.
		/// </summary>
		public string ToText()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("License");
			doc.AppendChild(root);

			AddText(root, "ProductId", productId);
			AddText(root, "ProductVersion", productVersion);
			AddText(root, "UserId", userId);
			AddText(root, "ExpiryDate", XmlConvert.ToString(expiryDate, XmlDateTimeSerializationMode.RoundtripKind));
			AddText(root, "LastRunDate", XmlConvert.ToString(lastRunDate, XmlDateTimeSerializationMode.RoundtripKind));
			AddText(root, "RunsLeft", XmlConvert.ToString(runsLeft));

			if (machineIdentity != null)
			{
				XmlElement machine = doc.CreateElement("MachineIdentity");
				machine.SetAttribute("MACAddress", machineIdentity.MACAddress);
				machine.SetAttribute("HDDSerial", machineIdentity.HDDSerial);
				machine.SetAttribute("CPUId", machineIdentity.CPUId);
				root.AppendChild(machine);
			}

			XmlElement featuresElement = doc.CreateElement("Features");
			root.AppendChild(featuresElement);
			foreach (IFeature feature in features)
			{
				XmlElement f = doc.CreateElement("Feature");
				f.SetAttribute("ID", XmlConvert.ToString(feature.ID));
				f.SetAttribute("Name", feature.Name);
				f.SetAttribute("Description", feature.Description);
				f.SetAttribute("Enabled", XmlConvert.ToString(feature.Enabled));
				f.SetAttribute("Seats", XmlConvert.ToString(feature.Seats));
				featuresElement.AppendChild(f);
			}

			XmlElement propertiesElement = doc.CreateElement("Properties");
			root.AppendChild(propertiesElement);
			foreach (DictionaryEntry entry in properties)
			{
				XmlElement p = doc.CreateElement("Property");
				p.SetAttribute("Name", (string)entry.Key);
				p.SetAttribute("Value", (string)entry.Value);
				propertiesElement.AppendChild(p);
			}

			AddText(root, "Signature", Convert.ToBase64String(signature));

			return doc.OuterXml;
		}

		private static void AddText(XmlElement root, string name, string value)
		{
			XmlElement e = root.OwnerDocument.CreateElement(name);
			e.InnerText = (value == null) ? "" : value;
			root.AppendChild(e);
		}

		/// <summary>
		/// What the signature covers: product, version, expiry, machine, features and properties.
		/// The user id and the run counters are left out, so a licence issued without a user can
		/// be given one, and runs can be counted, without breaking the signature.
		/// </summary>
		public string SignedText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("ProductId=").Append(productId).Append('\n');
				sb.Append("ProductVersion=").Append(productVersion).Append('\n');
				sb.Append("ExpiryDate=").Append(expiryDate.Ticks.ToString(CultureInfo.InvariantCulture)).Append('\n');
				if (machineIdentity != null)
					sb.Append("Machine=").Append(machineIdentity.MACAddress).Append(';').Append(machineIdentity.HDDSerial).Append(';').Append(machineIdentity.CPUId).Append('\n');
				foreach (IFeature feature in features)
				{
					sb.Append("Feature=").Append(feature.ID.ToString(CultureInfo.InvariantCulture)).Append(';').Append(feature.Name).Append(';')
						.Append(feature.Description).Append(';').Append(feature.Enabled ? "1" : "0").Append(';')
						.Append(feature.Seats.ToString(CultureInfo.InvariantCulture)).Append('\n');
				}
				foreach (DictionaryEntry entry in properties)
					sb.Append("Property=").Append(entry.Key).Append(';').Append(entry.Value).Append('\n');
				return sb.ToString();
			}
		}
		#endregion

		#region ILicense Members
		public void SetProperty(string propName, string propValue)
		{
			properties[propName] = propValue;
		}

		public SortedList Properties
		{
			get
			{
				return properties;
			}
		}

		public DateTime ExpiryDate
		{
			get
			{
				return expiryDate;
			}
			set
			{
				expiryDate = value;
			}
		}

		/// <summary>
		/// Null when the licence has no such property.
		/// </summary>
		public string GetProperty(string propName)
		{
			return properties[propName] as string;
		}

		/// <summary>
		/// Null when the licence has no feature with this id.
		/// </summary>
		public IFeature GetFeature(int featureId)
		{
			foreach (IFeature feature in features)
			{
				if (feature.ID == featureId)
					return feature;
			}
			return null;
		}

		public IFeature[] Features
		{
			get
			{
				return features;
			}
			set
			{
				features = value;
			}
		}

		public DateTime LastRunDate
		{
			get
			{
				return lastRunDate;
			}
			set
			{
				lastRunDate = value;
			}
		}

		public IMachineIdentity MachineIdentity
		{
			get
			{
				return machineIdentity;
			}
			set
			{
				machineIdentity = value;
			}
		}

		public string ProductId
		{
			get
			{
				return productId;
			}
			set
			{
				productId = value;
			}
		}

		public string ProductVersion
		{
			get
			{
				return productVersion;
			}
			set
			{
				productVersion = value;
			}
		}

		public void RemoveProperty(string propName)
		{
			properties.Remove(propName);
		}

		public int RunsLeft
		{
			get
			{
				return runsLeft;
			}
			set
			{
				runsLeft = value;
			}
		}

		public byte[] Signature
		{
			get
			{
				return signature;
			}
		}

		public string UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}
		#endregion
	}
}
