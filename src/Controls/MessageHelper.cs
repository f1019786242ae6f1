using System;
using System.Resources;

using SyriFen.Library;
#region Libraries

#endregion

namespace SyriFen.Controls {
	/// <summary>
	///     Shows localized message boxes.
	/// </summary>
	public class MessageHelper {

		#region constructors and destructors

		#region MessageHelper
		/// <summary>
		///     Initializes a new instance of the <see cref="MessageHelper" /> class.
		/// </summary>
		private MessageHelper () {
		}

		#endregion MessageHelper

		#endregion constructors and destructors

		#region public methods

		/// <summary>
		///     Shows the message with no help string.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="rm">The rm.</param>
		/// <param name="timeout">The timeout.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm ShowMessage ( string caption, string title, string text, string details, ResourceManager rm, int timeout ) {
			// Passes an empty help string so this overload behaves like the seven-argument one
			// with no help link.
			return ShowMessage( caption, title, text, details, string.Empty, rm, timeout );
		}

		/// <summary>
		///     Shows the message with no timeout
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="rm">The rm.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm ShowMessage ( string caption, string title, string text, string details, ResourceManager rm ) {
			// Forwards with an empty help string to the six-argument overload, which shows the
			// dialog without a timeout.
			return ShowMessage( caption, title, text, details, string.Empty, rm );
		}

		/// <summary>
		///     Shows the message with no timeout, but with help string support.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="helpString">The help string.</param>
		/// <param name="rm">The rm.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm ShowMessage ( string caption, string title, string text, string details, string helpString, ResourceManager rm ) {
			// Caption, title and text are treated as resource keys and resolved through the given
			// resource manager before display; details is passed through unchanged.
			caption = LocalizationHelper.LoadString( caption, rm );
			title = LocalizationHelper.LoadString( title, rm );
			text = LocalizationHelper.LoadString( text, rm );

			// Returns the form to the caller so it can keep a reference to the open, non-blocking
			// dialog.
			MessageBoxForm result = MessageBoxForm.ShowMessage( caption, title, text, details, helpString );
			return result;
		}

		/// <summary>
		///     Shows the message. This MessageBox does not steal the focus from the parent window.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="helpString">The help string.</param>
		/// <param name="rm">The rm.</param>
		/// <param name="timeout">The timeout.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm ShowMessage ( string caption, string title, string text, string details, string helpString, ResourceManager rm, int timeout ) {
			// Same key lookup as the overload without a timeout; only caption, title and text are
			// localized, details and helpString are shown as given.
			caption = LocalizationHelper.LoadString( caption, rm );
			title = LocalizationHelper.LoadString( title, rm );
			text = LocalizationHelper.LoadString( text, rm );

			// The timeout is handed to the form unchanged; its unit and what zero or a negative
			// value mean are decided there.
			MessageBoxForm result = MessageBoxForm.ShowMessage( caption, title, text, details, helpString, timeout );
			return result;
		}

		/// <summary>
		///     Shows a message box that does not return to caller until user has read the message.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="rm">The rm.</param>
		public static void ShowModalMessage ( string caption, string title, string text, string details, ResourceManager rm ) {
			// Forwards with an empty help string; the blocking behaviour comes from
			// MessageBoxForm.ShowModalMessage.
			ShowModalMessage( caption, title, text, details, string.Empty, rm );
		}

		/// <summary>
		///     Shows a message box that does not return to caller until user has read the message.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="helpString">The help string.</param>
		/// <param name="rm">The rm.</param>
		public static void ShowModalMessage ( string caption, string title, string text, string details, string helpString, ResourceManager rm ) {
			// Localize the three keyed strings first; details stays literal text because it
			// usually carries runtime data.
			caption = LocalizationHelper.LoadString( caption, rm );
			title = LocalizationHelper.LoadString( title, rm );
			text = LocalizationHelper.LoadString( text, rm );

			MessageBoxForm.ShowModalMessage( caption, title, text, details, helpString );
		}

		/// <summary>
		///     Shows the modal message.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="rm">The rm.</param>
		public static void ShowModalMessage ( string caption, string title, string text, Exception exception, ResourceManager rm ) {
			// Exception variant: forwards with an empty help string so both exception overloads
			// share one localization path.
			ShowModalMessage( caption, title, text, exception, string.Empty, rm );
		}

		/// <summary>
		///     Shows the modal message.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="helpString">The help string.</param>
		/// <param name="rm">The rm.</param>
		public static void ShowModalMessage ( string caption, string title, string text, Exception exception, string helpString,
		                                      ResourceManager rm ) {
			// The exception object is passed on unlocalized; only the caption, title and text keys
			// are looked up.
			caption = LocalizationHelper.LoadString( caption, rm );
			title = LocalizationHelper.LoadString( title, rm );
			text = LocalizationHelper.LoadString( text, rm );

			MessageBoxForm.ShowModalMessage( caption, title, text, exception, helpString );
		}

		/// <summary>
		///     Gives the user a choice of yes and no buttons.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="dontAskMeAgain">The dont ask me again.</param>
		/// <param name="callBack">The call back.</param>
		/// <param name="args">The args.</param>
		/// <param name="rm">The rm.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm AskUser ( string caption, string title, string text, string details, string dontAskMeAgain,
		                                       MessageBoxForm.MessageBoxFormCallback callBack, object args, ResourceManager rm ) {
			// Forwards with an empty help string; the callback and args are handed on unchanged to
			// receive the user's answer.
			return AskUser( caption, title, text, details, dontAskMeAgain, string.Empty, callBack, args, rm );
		}

		/// <summary>
		///     Gives the user a choice of yes and no buttons.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="dontAskMeAgain">The dont ask me again.</param>
		/// <param name="helpString">The help string.</param>
		/// <param name="callBack">The call back.</param>
		/// <param name="args">The args.</param>
		/// <param name="rm">The rm.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm AskUser ( string caption, string title, string text, string details, string dontAskMeAgain,
		                                       string helpString, MessageBoxForm.MessageBoxFormCallback callBack, object args,
		                                       ResourceManager rm ) {
			// The "don't ask me again" label is a resource key too, so it is localized along with
			// caption, title and text.
			caption = LocalizationHelper.LoadString( caption, rm );
			title = LocalizationHelper.LoadString( title, rm );
			text = LocalizationHelper.LoadString( text, rm );
			dontAskMeAgain = LocalizationHelper.LoadString( dontAskMeAgain, rm );

			return MessageBoxForm.AskUser( caption, title, text, details, dontAskMeAgain, helpString, callBack, args );
		}

		/// <summary>
		///     Gives the user a choice of yes and no buttons.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="dontAskMeAgain">The dont ask me again.</param>
		/// <param name="rm">The rm.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm AskUserModal ( string caption, string title, string text, string details, string dontAskMeAgain,
		                                            ResourceManager rm ) {
			// Forwards with an empty help string to the modal overload below.
			return AskUserModal( caption, title, text, details, dontAskMeAgain, string.Empty, rm );
		}

		/// <summary>
		///     Gives the user a choice of yes and no buttons.
		/// </summary>
		/// <param name="caption">The caption.</param>
		/// <param name="title">The title.</param>
		/// <param name="text">The text.</param>
		/// <param name="details">The details.</param>
		/// <param name="dontAskMeAgain">The dont ask me again.</param>
		/// <param name="helpString">The help string.</param>
		/// <param name="rm">The rm.</param>
		/// <returns>MessageBoxForm.</returns>
		public static MessageBoxForm AskUserModal ( string caption, string title, string text, string details, string dontAskMeAgain,
		                                            string helpString, ResourceManager rm ) {
			// Four keys are localized here, the same as in AskUser; details is not localized.
			caption = LocalizationHelper.LoadString( caption, rm );
			title = LocalizationHelper.LoadString( title, rm );
			text = LocalizationHelper.LoadString( text, rm );
			dontAskMeAgain = LocalizationHelper.LoadString( dontAskMeAgain, rm );

			// The modal variant takes no callback; the caller reads the result from the returned
			// form instead.
			return MessageBoxForm.AskUserModal( caption, title, text, details, dontAskMeAgain, helpString );
		}

		#endregion public methods
	}
}
