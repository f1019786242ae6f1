/*
 * Base user control for PIM configuration panels. Derived panels override the virtual apply,
 * cancel and open-source members and WindowText, which by default do nothing or return an empty
 * title. They call FireTestSettingsEvent to raise OnTestSettings.
 */
using System;
using System.Windows.Forms;


namespace SyriFen.DesktopAssistant.PIM.UserInterface
{
	public class IPIMConfigurationPanel : System.Windows.Forms.UserControl
	{
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IPIMConfigurationPanel
            // 
            this.Name = "IPIMConfigurationPanel";
            this.ResumeLayout(false);
        }
        public virtual void ApplySettings(){}
		public virtual void CancelSettings(){}
		
		public virtual void TryOpenSource()
		{
		}

        public delegate void TestSettingsHandler(object sender, EventArgs e);
        public event TestSettingsHandler OnTestSettings;
        protected void FireTestSettingsEvent()
        {
            // With no subscribers nothing is raised.
            if (this.OnTestSettings != null)
                this.OnTestSettings(this, new EventArgs());
        }

        public virtual string WindowText
        {
            get { return string.Empty; }
        }
	}
}
