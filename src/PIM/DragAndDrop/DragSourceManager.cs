/*
 * Maps clipboard format names to drag source factories and, for an incoming drag event, picks the
 * first source whose format the data offers. Factories are registered under their Signature. Each
 * entry builds its source on first use and then keeps reusing that one instance, setting its Event
 * to the latest drag. All state lives in a static table shared by every caller.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public sealed class DragSourceManager : System.ContextBoundObject
	{
		// this hashtable contains a mapping from sourceFactoryId to dragsource
		// the sourceFactory identifer is the clipboard format 
		// that the drop data will be in.
		private static Hashtable dragSources = new Hashtable();

		private DragSourceManager()
		{
		}

		/// <summary>
		/// Formats are checked in the order GetFormats returns them. With formats {"Text",
		/// "WABFlatBuffer"} and only the address-book factory registered, "Text" misses and the
		/// cached AddressBookDragSource is returned. Returns null when no format matches.
		/// </summary>
		public static IDragSource GetSourceFromEvent(DragEventArgs e)
		{
			if(e == null)
			{
				throw new ArgumentNullException("e");
			}
			if(e.Data == null)
			{
				throw new ArgumentNullException("e.Data", "Data property of the event cannot be null");
			}
			string[] formats = e.Data.GetFormats();
			if(formats == null)
			{
				throw new ArgumentNullException("e.Data.GetFormats()", "Data.GetFormats() of the event cannot be null");
			}
			IDragSource dragSource = null;
			foreach(string format in formats)
			{
				DragSourceInfo dragSourceInfo = dragSources[format] as DragSourceInfo;
				dragSource = (dragSourceInfo == null ? null : dragSourceInfo.DragSource);
				if(dragSource != null)
				{
					dragSource.Event = e;
					break;
				}
			}
			return dragSource;
		}
		public static void RegisterDragSourceFactory(IDragSourceFactory sourceFactory)
		{
			if(sourceFactory == null)
			{
				throw new ArgumentNullException("sourceFactory");
			}
			// Registering a signature that already exists replaces the entry and discards any
			// source the old entry had created.
			dragSources[sourceFactory.Signature] = new DragSourceInfo(sourceFactory);
		}
		public static void RegisterDragSourceFactory(IDragSourceFactory sourceFactory, IDictionary parameters)
		{
			if(sourceFactory == null)
			{
				throw new ArgumentNullException("sourceFactory");
			}
			dragSources[sourceFactory.Signature] = new DragSourceInfo(sourceFactory, parameters);
		}
		public static void UnregisterDragSourceFactory(string sourceFactoryId)
		{
			if(sourceFactoryId == null)
			{
				throw new ArgumentNullException("sourceFactoryId");
			}
			dragSources.Remove(sourceFactoryId);
		}
		private class DragSourceInfo
		{
			private IDragSource dragSource;
			private IDragSourceFactory dragSourceFactory;
			private IDictionary dragSourceParameters;

			public DragSourceInfo(IDragSourceFactory dragSourceFactory) :
				this(dragSourceFactory, null)
			{}
			public DragSourceInfo(IDragSourceFactory dragSourceFactory,
				IDictionary dragSourceParameters)
			{
				this.dragSourceFactory = dragSourceFactory;
				this.dragSourceParameters = dragSourceParameters;
			}
			/// <summary>
			/// Creates the source from the stored factory and parameters on first access only, then
			/// returns the same instance.
			/// </summary>
			public IDragSource DragSource
			{
				get
				{
					if(dragSource == null)
					{
						dragSource = dragSourceFactory.Create(dragSourceParameters);
					}
					return dragSource;
				}
			}
		}
	}
}
