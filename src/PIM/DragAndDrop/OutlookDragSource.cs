using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class OutlookDragSource : System.ContextBoundObject, IDragSource
	{
		internal const string SIGNATURE = "RenPrivateSourceFolder";
		private System.Windows.Forms.DragEventArgs dragEvent;
		private bool is2000XP = true;

		/// <summary>
		/// Reads the Outlook library version to decide whether this code must parse the drop
		/// itself.
		/// </summary>
		public OutlookDragSource()
		{
			RegistryKey reg = Registry.LocalMachine;
			reg = reg.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE");
			if(reg == null)
			{
				// couldn't find outlook!!
				return;
			}
			string path = (string)reg.GetValue(PimResources.GetString("path"));
			if(path == null)
			{
				// cant find outlook!!
				return;
			}
			// Appends straight onto the registered path, so that path is expected to end with a
			// separator.
			path += @"outllib.dll";
			if(!System.IO.File.Exists(path))
			{
				return;
			}
			FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
			if(fvi == null || fvi.FileVersion == null)
			{
				// shouldn't happen, but if we cant find the file we cant find its version info
				return;
			}
			// Takes the major version before the first dot, e.g. "9.0.0.2711" gives 9.
			int dot = fvi.FileVersion.IndexOf('.');
			int version;
			if(!int.TryParse(dot < 0 ? fvi.FileVersion : fvi.FileVersion.Substring(0, dot), out version))
			{
				return;
			}
			if(version < 9)
			{
				is2000XP = false;
			}
		}

		#region IDragSource Members

		string IDragSource.Application
		{
			get
			{
				return "Outlook";
			}
		}

		string IDragSource.Signature
		{
			get
			{
				return SIGNATURE;
			}
		}

		System.Windows.Forms.DragEventArgs IDragSource.Event
		{
			get
			{
				return dragEvent;
			}
			set
			{
				dragEvent = value;
			}
		}

		System.Windows.Forms.DragDropEffects IDragSource.RequiredEffect
		{
			get
			{
				return System.Windows.Forms.DragDropEffects.Copy;
			}
		}

		void IDragSource.HandleDragEnter()
		{
		}

		IDragFormat IDragSource.GetDataFormat()
		{
			IDragFormat dataFormat = null;
			// if this is outlook2000 or xp we just return null because
			// the drop will be handled via the registered com object
			// outlook 98, however requires us to do our own marshalling
			if(!is2000XP)
			{
				string data = dragEvent.Data.GetData(DataFormats.Text) as string;
				string[] items = data.Split('\n');
				// The first line picks the view: a lone tab line means icon view, no tab means
				// card view.
				if(items[0] == "\t\r")
				{
					dataFormat = new OutlookIconViewDragFormat(data, ((IDragSource)this).Signature);
				}
				else if(items[0].IndexOf('\t') == -1)
				{
					dataFormat = new OutlookCardViewDragFormat(data, ((IDragSource)this).Signature);
				}
				else // list view format by default
				{
					dataFormat = new OutlookListViewDragFormat(data, ((IDragSource)this).Signature);
				}
			}
			return dataFormat;
		}
		#endregion
	}
}
