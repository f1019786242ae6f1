/*
 * Reads an XML file (logged as platform.xml), locates one feature element in it, and can overwrite
 * that feature's id, version and url from another instance before saving the file back to its
 * original path. One constructor takes the first feature directly under the root; the other
 * searches a specific site element for a feature with a given id. UpdateFeature copies values from
 * a source instance, typically built with the first constructor, into a target built with the
 * second.
 */
using System.IO;
using System.Xml;
using System;

namespace SyriFen.DesktopAssistant.PIM
{
  class YANotes8IntegrationFeature
  {
    private const string ID = "id";
    private const string URL = "url";
    private const string VERSION = "version";
    private const string FEATURE = "feature";

    private readonly XmlDocument doc;
    private XmlNode feature;
    private readonly string filename;
    private readonly XmlNode site;

    /// <summary>
    /// The site field stays null here, so only the feature lookup is done; load or lookup failures
    /// are logged and rethrown.
    /// </summary>
    public YANotes8IntegrationFeature(string file)
    {
      if (!File.Exists(file))
      {
         throw new Exception(file + " does not exist.");
      }

      filename = file;
      doc = new XmlDocument();

      try
      {
        doc.Load(file);
        feature = doc.DocumentElement.SelectSingleNode(FEATURE);
      }
      catch (Exception ex)
      {
        NotesIntegrator.LogError("The xml is in an unexpected format.", ex);
        throw;
      }
    }

    /// <summary>
    /// If the site element is missing, the lookup throws and is logged and rethrown; a missing
    /// feature only leaves feature null.
    /// </summary>
    public YANotes8IntegrationFeature(string file, string id)
    {
      if (!File.Exists(file))
      {
        throw new Exception(file + " does not exist.");
      }

      filename = file;
      doc = new XmlDocument();

      try
      {
        doc.Load(file);
        site = doc.DocumentElement.SelectSingleNode("site[@url='file:../shared/eclipse/']");
        string str = "feature[@id='" + id + "']";
        feature = site.SelectSingleNode(str);
      }
      catch (Exception ex)
      {
        NotesIntegrator.LogError("The xml is in an unexpected format.", ex);
        throw;
      }
    }

    public void UpdateFeature(YANotes8IntegrationFeature newYANotes8IntegrationFeature)
    {
      NotesIntegrator.LogInfo("Updating platform.xml...");

      // The source instance must hold a feature with all three attributes, or reading them throws.
      string id = newYANotes8IntegrationFeature.feature.Attributes[ID].Value;
      string version = newYANotes8IntegrationFeature.feature.Attributes[VERSION].Value;
      string url = newYANotes8IntegrationFeature.feature.Attributes[URL].Value;
      // Example: "plugins/a_1.0.jar" becomes "plugins/a_1.0/".
      if (url.EndsWith(".jar")) url = url.Substring(0, url.Length - 4) + "/";

      if (feature == null)
      {
        feature = doc.CreateElement(FEATURE);

        feature.Attributes.Append(doc.CreateAttribute(ID));
        feature.Attributes.Append(doc.CreateAttribute(VERSION));
        feature.Attributes.Append(doc.CreateAttribute(URL));

        // A null reference node inserts the new feature as the first child of site.
        site.InsertAfter(feature, null);
      }

      NotesIntegrator.LogInfo(String.Format("Writing url: {0} id: {1} version: {2}", url, id, version));

      feature.Attributes[ID].Value = id;
      feature.Attributes[URL].Value = url;
      feature.Attributes[VERSION].Value = version;

      doc.Save(filename);
    }

    public string Id
    {
      get
      {
        // Missing feature or attribute yields an empty string, never null.
        if (feature != null)
        {
          XmlAttribute id = feature.Attributes[ID];
          if (id == null) return String.Empty;
          return id.Value;
        }

        return String.Empty;
      }
    }

    public string Version
    {
      get
      {
        if (feature != null)
        {
          XmlAttribute version = feature.Attributes[VERSION];
          if (version == null) return String.Empty;
          return version.Value;
        }

        return String.Empty;
      }
    }
  }
}
