/*
 * Turns data dropped on the dashboard into dashboard items and reports them through
 * DragDropFinished. BeginDragDrop tests the dropped data in a fixed order: several contacts, then
 * a valid phone number or SIP address, then plain text, then a file drop. Some results are
 * reported at once. Others first open a DashboardItemWindow or ContactNumberChooserDialog, and the
 * event fires later from that window's close handler, so listeners must stay attached after
 * BeginDragDrop returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using SyriFen.Contacts;
using SyriFen.Library;
using SyriFen.YA3.Library;
using SyriFen.YA3.Services.DashboardService;
using SyriFen.Text;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	/// <summary>
	/// Encapsulates the drag/drop functionality for the dashboard shutter.
	/// </summary>
	class DashboardDragDrop
	{
		public delegate void DragDropFinishedEventHandler(object sender, IEnumerable<DashboardItem> items);
		/// <summary>
		/// Can fire synchronously inside BeginDragDrop or later, when an item window or number
		/// chooser closes.
		/// </summary>
		public event DragDropFinishedEventHandler DragDropFinished;
		
		private void FireDragDropFinished(IEnumerable<DashboardItem> items)
		{
			if (DragDropFinished != null)
				DragDropFinished(this, items);
		}
		
		private void FireDragDropFinished(DashboardItem item)
		{
			if (DragDropFinished != null)
				DragDropFinished(this, new DashboardItem[] { item });
		}
		
		public void BeginDragDrop(DragEventArgs e)
		{
			ArrayList numbers = DragTools.NumbersFromDragEventArgs(e);
			IContact[] contacts = DragTools.ContactsFromDragEventArgs(e);
			
			// Only two or more contacts take this path; a single contact falls through to the
			// number checks below.
			if (contacts != null && contacts.Length > 1)
			{
				List<DashboardItem> buttonList = new List<DashboardItem>(contacts.Length);
				
				// Counts only contacts without a usable name. With three contacts where the first
				// and third are unnamed, they become "Contact 1" and "Contact 2".
				int j = 1;
				
				foreach (IContact contact in contacts)
				{
					// Contacts without a default phone number are skipped, so the event can fire
					// with an empty list.
					if (contact.DefaultPhone != null && contact.DefaultPhone.Number.Length > 0)
					{
						string label = GenerateButtonLabelFromContact(contact);
						
						if (label.Length == 0)
						{
							label = "Contact " + j;
							j++;
						}
						
						buttonList.Add(new DashboardItem(label, "DialNumber", contact.DefaultPhone.Number));
					}
				}
				
				FireDragDropFinished(buttonList);
			}
			else
			{
				// Only the first number is validated, and every entry is cast to IPhone.
				if (numbers.Count > 0 && ((IPhone)numbers[0]).Number.Length > 0 &&
				    (PhoneParser.IsValidPhone(((IPhone)numbers[0]).Number) ||
				     AddressValidator.IsValidSipAddress(((IPhone)numbers[0]).Number)))
				{
					IContact contact = DragTools.ContactFromDragEventArgs(e);
					
					// With several numbers the chooser dialog picks one, and the result arrives in
					// OnNumberChooserDialogClosed.
					if (numbers.Count > 1)
					{
						ContactNumberChooserDialog dialog =
							new ContactNumberChooserDialog(numbers, contact);
						
						dialog.DialogClosed +=
							new ContactNumberChooserDialog.DialogClosedHandler(OnNumberChooserDialogClosed);
						
						dialog.Show();
					}
					else
					{
						string label = GenerateButtonLabelFromContact(contact);
						
						DashboardItem item = new DashboardItem(label, "DialNumber", ((IPhone)numbers[0]).Number);
						
						// A named item is reported directly; an item with an empty label goes to a
						// DashboardItemWindow and is reported only if that window closes with OK.
						if (label.Length > 0)
							FireDragDropFinished(item);
						else
							ShowItemWindow(item);
					}
				}
				else if (e.Data.GetDataPresent(DataFormats.StringFormat))
				{
					string strings = (string)e.Data.GetData(DataFormats.StringFormat);
					
					if (strings != null)
					{
						// Splitting on both characters turns "\r\n" into an empty entry, so for
						// "url\r\ntitle" s[1] is empty and the title in s[2] is not used as the
						// description.
						string[] s = strings.Split(new char[] { '\r', '\n' });
						
						string firstS = s[0];
	
						string description = string.Empty;
						
						if (PhoneParser.IsValidPhone(firstS) ||
						    AddressValidator.IsValidSipAddress(firstS))
						{
							DashboardItem item = new DashboardItem(description, "DialNumber", firstS);
							
							ShowItemWindow(item);
						}
						else if (Uri.IsWellFormedUriString(s[0], UriKind.Absolute))
						{
							if (s.Length > 1 && s[1].Length > 0)
							{
								description = s[1];
							}
							
							DashboardItem item = new DashboardItem(description, "BrowseUrl", firstS);
							
							ShowItemWindow(item);
						}
						else if (File.Exists(firstS))
						{
							FileInfo file = new FileInfo(firstS);
							
							DashboardItem item = new DashboardItem(file.Name, "RunProgram", firstS);
							
							ShowItemWindow(item);
						}
						else if (Directory.Exists(firstS))
						{
							DirectoryInfo folder = new DirectoryInfo(firstS);
							
							DashboardItem item = new DashboardItem(folder.Name, "ExploreFolder", firstS);
							
							ShowItemWindow(item);
						}
					}
				}
				else if (e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					// Only the first dropped path is used. A folder here is reported at once,
					// while a folder from text goes through the item window.
					Array data = (System.Array)e.Data.GetData(DataFormats.FileDrop);

					if (data != null)
					{
						string firstS = data.GetValue(0).ToString();
						
						if (File.Exists(firstS))
						{
							FileInfo file = new FileInfo(firstS);
							
							DashboardItem item = new DashboardItem(file.Name, "RunProgram", firstS);
							
							ShowItemWindow(item);
						}
						else if (Directory.Exists(firstS))
						{
							DirectoryInfo folder = new DirectoryInfo(firstS);
							
							FireDragDropFinished(new DashboardItem(folder.Name, "ExploreFolder", firstS));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Builds "First Last" when both names are present, otherwise the first or last name alone.
		/// With no first name, a non-empty company name replaces the last name. Returns an empty
		/// string for a null contact.
		/// </summary>
		private static string GenerateButtonLabelFromContact(IContact contact)
		{
			string label = string.Empty;
		
			if (contact != null)
			{
				if (contact.LastName != null)
				{
					label = contact.LastName;
				}
				
				if (contact.FirstName != null && contact.FirstName.Length > 0)
				{
					if (label.Length > 0)
					{
						label = contact.FirstName + ' ' + contact.LastName;
					}
					else
					{
						label = contact.FirstName;
					}
				}
				else if (contact.CompanyName != null && contact.CompanyName.Length > 0)
				{
					label = contact.CompanyName;
				}
			}
			
			return label;
		}
		
		private void ShowItemWindow(DashboardItem item)
		{
			DashboardItemWindow window = new DashboardItemWindow(item);
			
			window.Closed += new EventHandler(OnItemWindowClosed);
			
			window.ShowInTaskbar = true;
			
			window.Show();
		}
		
		private void OnItemWindowClosed(object sender, EventArgs e)
		{
			DashboardItemWindow window = sender as DashboardItemWindow;
			
			if (window == null)
				return;
			
			// Detaches the handler so the closed window keeps no reference back to this object.
			window.Closed -= new EventHandler(OnItemWindowClosed);
			
			// Only an OK result reports the window's Item; any other result discards it.
			if (window.DialogResult == DialogResult.OK)
				FireDragDropFinished(window.Item);
		}
		
		private void OnNumberChooserDialogClosed(object sender, IContact contact, IPhone phone)
		{
			ContactNumberChooserDialog dialog = sender as ContactNumberChooserDialog;
			
			if (dialog != null)
			{
				dialog.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnNumberChooserDialogClosed);
			}

			// A dialog closed without a chosen number passes a null phone, and nothing is
			// reported.
			if (phone != null &&
			    contact != null)
			{
				FireDragDropFinished(new DashboardItem(
					GenerateButtonLabelFromContact(contact),
				        "DialNumber",
				        phone.Number));
			}
		}
	}
}
