/*
 * Root designer that attaches a localization extender to the designed component and releases it
 * when the designer is disposed.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace SyriFen.DesktopAssistant.PIM
{
    /// <summary>
    /// Root designer for error message components that adds localization support.
    /// </summary>
    internal class MessageBoxFactoryDesigner : ComponentDocumentDesigner
    {
        private LocalizationExtenderProvider extender;


        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The null check creates the extender only once, even if Initialize runs again.
            if (extender == null)
                extender = new LocalizationExtenderProvider(component.Site, component);
        }


        protected override void Dispose(bool disposing)
        {
            if (extender != null)
            {
                extender.Dispose();
                extender = null;
            }
            base.Dispose(disposing);
        }
    }
}
