/*
 * Lets a configuration switch open an Outlook profile dialog for a PIM source at startup. The
 * PIMDiagnostics section's ConfigureOnStartup value must be exactly "yes"; a missing section or
 * any other value leaves the feature off.
 */
using System.Collections.Specialized;
using System.Windows.Forms;
using SyriFen.PIM;
using SyriFen.PIM.OutlookEx;

namespace SyriFen.DesktopAssistant.PIM
{
    public class Diagnostics
    {
        private static readonly bool configureOnStartup;


        private Diagnostics()
        {
        }


        static Diagnostics()
        {
            NameValueCollection values = System.Configuration.ConfigurationManager.GetSection("PIMDiagnostics") as NameValueCollection;
            if (values != null)
            {
                configureOnStartup = (values["ConfigureOnStartup"] == "yes");
            }
        }


        public static void ConfigureOutlook(PIMViewSource source)
        {
            IProfile[] profiles = PIMSources.OutlookEx.GetProfiles();
            PIMConfig config = source.Configuration;

            OutlookPropertiesForm form = new OutlookPropertiesForm(profiles, config);
            // Only an OK result replaces the source's configuration; cancelling keeps the old one.
            if (form.ShowDialog() == DialogResult.OK)
                source.Configuration = form.GetConfig();
        }


        public static void ConfigureSource(PIMViewSource source)
        {
            if (!configureOnStartup)
                return;

            // Only a source named "outlook" is configured; other names do nothing.
            switch (source.Name)
            {
                case "outlook":
                    ConfigureOutlook(source);
                    break;
            }
        }
    }
}
