/*
 * Shows error dialogs for a fixed set of error kinds and tracks at most one of them. A repeat
 * request for the kind already shown brings that dialog forward, while a request for another kind
 * closes it and opens a new one. The open dialog and its kind live in static fields that the
 * dialog's Closed handler resets, and a call on another thread is passed on to the thread that
 * owns the dialog.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using SyriFen.Controls;

namespace SyriFen.YA3.IPC
{
	public static class ErrorMessages
	{
        private static Form errorDialog;
        private static ErrorTypes errorType;

        private delegate void ShowCallback();

        /// <summary>
        /// NoError means no dialog is tracked; the other values tell which message is open.
        /// </summary>
        private enum ErrorTypes
        {
            NoError = 0,
            InvalidTokenError,
            BusyError,
            OfflineError,
            licenseError
        }

        /// <summary>
        /// Clears the tracked state, so the next request of the same kind opens a new dialog.
        /// </summary>
        private static void OnErrorDialogClosed(object sender, EventArgs e)
        {
            errorType = ErrorTypes.NoError;
            errorDialog = null;
        }

        private static void ShowError(ErrorTypes type, string caption, 
            string title, string text)
        {
            // The dialog is only touched on the thread that owns it.
            Form dialog = errorDialog;
            // The whole call is replayed on the dialog's thread, so the checks below run where the
            // dialog may be touched.
            if (dialog != null && dialog.InvokeRequired)
            {
                dialog.Invoke(new ShowCallback(delegate { ShowError(type, caption, title, text); }));
                return;
            }

            //the same error is already shown, just bring it to the front
            if (errorType == type)
            {
                // Turning TopMost on and then off lifts the dialog above other windows without
                // leaving it pinned there.
                errorDialog.TopMost = true;
                if (errorDialog.InvokeRequired)
                {
                    ShowCallback showCallback = new ShowCallback(errorDialog.Show);
                    errorDialog.Invoke(showCallback);
                }
                else
                {
                    errorDialog.Show();
                }
                errorDialog.TopMost = false;
                return;
            }

            if (errorDialog != null)
            {
                errorDialog.Close();
            }

            // Caption, title and text are resource keys, passed on together with this manager.
            ResourceManager resMgr = ResourceHelper.GetResourceManager();

            errorDialog = MessageHelper.ShowMessage(
                caption, title, text, null, resMgr);

            errorDialog.Closed += new EventHandler(OnErrorDialogClosed);
            errorType = type;
        }

		public static void ShowInvalidError()
		{
            ShowError(ErrorTypes.InvalidTokenError, 
                "errorlowercase",
                "MailslotHandler_ShowInvalidError_Title",
                "MailslotHandler_ShowInvalidError_Text");
            
		}

		public static void ShowOfflineError()
		{
            ShowError(ErrorTypes.OfflineError,
                "MailslotHandler_ShowOfflineError_Caption",
                "MailslotHandler_ShowOfflineError_Title",
                "MailslotHandler_ShowOfflineError_Text");
        }

        public static void ShowBusyError()
		{
            ShowError(ErrorTypes.BusyError,
                "MailslotHandler_ShowBusyError_Caption",
                "MailslotHandler_ShowBusyError_Title",
                "MailslotHandler_ShowBusyError_Text");
        }

        /// <summary>
        /// The feature name is appended to the text key after a %% separator.
        /// </summary>
        public static void ShowLicenseError(string featureName)
        {
            ShowError(ErrorTypes.licenseError, "errorlowercase",
                "MailslotHandler_ShowLicenseError_Title",
                "MailslotHandler_ShowLicenseError_Text%%" + featureName);
        }
	}
}
