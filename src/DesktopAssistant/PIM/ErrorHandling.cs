/*
 * Turns an error code or an exception, plus an optional source id, into an ErrorInfo that can be
 * shown as a form or in the UI. The static constructor fills a fixed list of message objects once.
 * GetErrorInfo maps an exception to a code, picks the matching message, and fills details with the
 * exception text, the source's display name and the product name. Each public method is a thin
 * wrapper over GetErrorInfo.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Branding;
using SyriFen.Library;
using SyriFen.PIM;
using SyriFen.Framework;

namespace SyriFen.DesktopAssistant.PIM
{
	public class ErrorHandling
	{
		static private ArrayList errorMessages;
		static private ErrorMessages.UnknownErrorMessage unknownErrorMessage;
		
		static ErrorHandling()
		{
			errorMessages=new ArrayList();
			unknownErrorMessage=new ErrorMessages.UnknownErrorMessage();

			// The user's language is set on the thread running the static constructor before any
			// message object is created.
			LanguageService.SetUserLanguageOnThread(Thread.CurrentThread);
			
			//IMPORTANT: Error messages are shown in the order defined here!
			errorMessages.Add(new ErrorMessages.ApplicationFailureErrorMessage());
			errorMessages.Add(new ErrorMessages.ApplicationNotRespondingErrorMessage());
			errorMessages.Add(new ErrorMessages.ApplicationNotAvailableErrorMessage());
			errorMessages.Add(new ErrorMessages.NoApplicationsInstalledErrorMessage());
			errorMessages.Add(new ErrorMessages.UnusableProfileErrorMessage());
			errorMessages.Add(unknownErrorMessage);
		}
		
		private ErrorHandling(){}
		
		static private ErrorCode TranslateException(Exception ex, string id)
		{
			// A missing source and a profile error have their own codes; any other exception
			// becomes ApplicationFailure when an id is given and Unknown when it is not.
			if (ex is SourceNotAvailableException) {
				return ErrorCode.ApplicationNotAvailable;
			}
			else if (ex is SyriFen.PIM.OutlookEx.ProfileException) {
				return ErrorCode.UnusableProfile;
			}
			else if (id!=null) {
				return ErrorCode.ApplicationFailure;
			}
			else {
				return ErrorCode.Unknown;
			}
		}
		
		static private ErrorInfo GetErrorInfo(ErrorCode errorCode, Exception ex, string id)
		{
			StringDictionary details=new StringDictionary();
			if (ex!=null) {
				// When an exception is given, the errorCode argument is discarded and replaced by
				// the translated code.
				errorCode=TranslateException(ex, id);
				details["Details"]=ex.ToString();
			}
			
			ErrorMessage errMsg=unknownErrorMessage;
			// The loop does not stop at a match, so the last matching entry wins; a code with no
			// entry falls back to the unknown message.
			foreach(ErrorMessage msg in errorMessages) {
				if (msg.ErrorCode==errorCode) {
					errMsg=msg;
				}
			}
			
			if (id!=null) {
				try {
					PIMViewSource view=PIMViewSource.Get(id);
					if (view!=null) {
						details["Source.DisplayName"]=view.DisplayName;
					}
				} catch(System.ArgumentException) {
				} catch(FormatException) {
				}
			}

			string prodname=(string)AppBrand.GetElement("Product Name", "default");
			details["Product Name"]=prodname;
			
			ErrorInfo errInfo=new ErrorInfo(errMsg, details);
			errInfo.HelpString="ChangePIM.html";
			return errInfo;
		}
		
		static public ErrorInfo GetErrorForErrorCode(ErrorCode errorCode, string id)
		{
			return GetErrorInfo(errorCode, null, id);
		}
		
		static public ErrorInfo GetErrorForException(Exception ex, string id)
		{
			return GetErrorInfo(ErrorCode.Unknown, ex, id);
		}
		
		static public Form ShowErrorForErrorCode(Form owner, ErrorCode errorCode, string id)
		{
			ErrorInfo errInfo=GetErrorInfo(errorCode, null, id);
			// This overload returns the form from ShowForm; the void overloads call ShowInUI
			// instead.
			return errInfo.ShowForm(owner);
		}
		
		static public Form ShowErrorForException(Form owner, Exception ex, string id)
		{
			ErrorInfo errInfo=GetErrorInfo(ErrorCode.Unknown, ex, id);
			return errInfo.ShowForm(owner);
		}
		
		static public void ShowErrorForErrorCode(ErrorCode errorCode, string id)
		{
			ErrorInfo errInfo=GetErrorInfo(errorCode, null, id);
			errInfo.ShowInUI();
		}
		
		static public void ShowErrorForException(Exception ex, string id)
		{
			ErrorInfo errInfo=GetErrorInfo(ErrorCode.Unknown, ex, id);
			errInfo.ShowInUI();
		}
		
		static public void Test()
		{
			foreach(ErrorMessage msg in errorMessages){
				// Shows one error for each registered message, all against the same fixed source
				// id.
				ErrorInfo errInfo=GetErrorInfo(msg.ErrorCode, null, "pim://outlook/");
				errInfo.ShowForm();
			}
		}
	}
}
