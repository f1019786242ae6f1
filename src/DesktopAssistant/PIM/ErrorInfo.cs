/*
 * Pairs an ErrorMessage template with the values that fill it. It shows the resulting form over an
 * owner, on its own, or from the main UI thread.
 */
using System.Collections.Specialized;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;

namespace SyriFen.DesktopAssistant.PIM
{
    public class ErrorInfo
    {
        private ErrorMessage msg;
        private StringDictionary info;


        private void ExecuteShowInUI()
        {
            ShowForm(null);
        }


        internal ErrorInfo(ErrorMessage msg, StringDictionary info)
        {
            if (msg == null)
                throw new System.ArgumentNullException("msg");
            if (info == null)
                throw new System.ArgumentNullException("info");

            this.msg = msg;
            this.info = info;
        }


        public Form CreateForm()
        {
            return msg.CreateForm(info);
        }


        public Form ShowForm(Form owner)
        {
            Form form = CreateForm();

            // With an owner, the form goes through DialogActivator; without one, it is shown
            // modeless.
            if (owner != null)
                DialogActivator.Activate(owner, form);
            else
                form.Show();

            return form;
        }


        public Form ShowForm()
        {
            return ShowForm(null);
        }


		public void ShowInUI()
		{
			// Hands the ShowForm(null) call to App.MainUIThread.Execute instead of running it on
			// the calling thread.
			App.MainUIThread.Execute(new MethodInvoker(ExecuteShowInUI));
		}

        public string HelpString
        {
            // Uses the same dictionary that CreateForm reads, so a value set here appears on forms
            // created afterwards.
            get { return info["HelpString"]; }
            set { info["HelpString"] = value; }
        }
    }
}
