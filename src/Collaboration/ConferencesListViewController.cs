/*
 * Supplies the conference rows to a list view. GetConferences fetches the collaborations for the
 * configured user name, fills in missing owner names and wraps each one as a row;
 * RenderOwnerDisplayNames then formats the names, sorts the rows and rebuilds a parallel list of
 * public URLs. The list reads rows by position or id, and IndexOf looks rows up through the URL
 * list, so both lists must stay in the same order. The constructor throws ApplicationException
 * when either service is missing from the registry.
 */
namespace SyriFen.Collaboration
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Controls.ListViewControl;

	#region class ConferencesListViewController

	public class ConferencesListViewController : SyriFen.Controls.ListViewControl.ListViewController
	{
		readonly SyriFen.YA3.AppSettingsService appSettingsService;
		readonly CollaborationServiceProxy collabSvcProxy;

		/// <summary>
		/// conferenceKeys holds each row's JoinCollabPublicURL at the same index as its row, so
		/// every change to conferences must be matched here.
		/// </summary>
		readonly List<IRowData> conferences = new List<IRowData>();
		readonly List<string> conferenceKeys = new List<string>();

		public ConferencesListViewController()
		{
			appSettingsService = SyriFen.Framework.App.ServiceRegistry.Lookup( typeof( SyriFen.YA3.AppSettingsService ).FullName ) as SyriFen.YA3.AppSettingsService;
			if( appSettingsService == null )
			{
				throw new System.ApplicationException( "Cannnot find " + typeof( SyriFen.YA3.AppSettingsService ).FullName + " service." );
			}
			collabSvcProxy = SyriFen.Framework.App.ServiceRegistry.Lookup( typeof( CollaborationServiceProxy ).FullName ) as CollaborationServiceProxy;
			if( collabSvcProxy == null )
			{
				throw new System.ApplicationException( "Cannnot find " + typeof( CollaborationServiceProxy ).FullName + " service." );
			}
		}

		public void Update()
		{
			this.RestoreFocus();
		}

		public void RenderOwnerDisplayNames()
		{
			foreach(ConferenceRowData conf in conferences)
			{
				conf.OwnerDisplayName = SyriFen.Text.StringTools.FormatDisplayName( conf.OwnerDisplayName, appSettingsService.DefaultNameFormat );
			}

			// The rows are sorted with the default comparer, so the elements must be comparable;
			// the URL list is rebuilt afterwards to follow the new order.
			conferences.Sort();

			conferenceKeys.Clear();
			foreach(IRowData c in conferences)
			{
				ConferenceRowData conf = c as ConferenceRowData;
				conferenceKeys.Add( conf.JoinCollabPublicURL );
			}
		}

		public void GetConferences()
		{
			conferences.Clear();
			conferenceKeys.Clear();

			CollaborationSettings[] cs = collabSvcProxy.GetCollaborations( appSettingsService.CollabUserName );
			foreach(CollaborationSettings c in cs)
			{
				// An empty display name falls back to the owner id, or to the localized "unknown"
				// text when the owner is empty too.
				if( c.OwnerDisplayName == string.Empty )
				{
					c.OwnerDisplayName = c.Owner.Length == 0 ? SyriFen.Library.LocalizationHelper.LoadString( "unknownsentencecase", SyriFen.YA3.ResourceHelper.GetResourceManager() ) : c.Owner;
				}

				ConferenceRowData data = new ConferenceRowData( c );
				conferences.Add( data );
			}

			RenderOwnerDisplayNames();
		}

		public void RemoveConferences( string[] confsDNs )
		{
			// The DNs are collected into a table for lookup, and duplicate DNs collapse to one
			// entry.
			Hashtable h = new Hashtable();
			foreach(string dn in confsDNs)
			{
				h[dn] = 1;
			}

			ArrayList rows = new ArrayList();

			foreach(ConferenceRowData c in conferences)
			{
				if( h.ContainsKey(c.DN) )
				{
					rows.Add( c );
				}
			}

			// Matches are removed in a second pass, since removing from a List while enumerating
			// it with foreach throws.
			foreach(ConferenceRowData rd in rows)
			{
				conferences.Remove( rd );
				conferenceKeys.Remove( rd.JoinCollabPublicURL );
			}
		}

		public void ClearConferences()
		{
			conferences.Clear();
			conferenceKeys.Clear();
		}

		public override int RowCount
		{
			get
			{
				return conferences.Count;
			}
		}

		public override bool GetRowAt( int index, ref SyriFen.Controls.ListViewControl.IRowData row )
		{
			// There is no bounds check, so an index outside 0 to RowCount-1 throws from the list
			// indexer.
			row = conferences[index];
			return base.GetRowAt (index, ref row);
		}

		public override bool GetRowsAt( int index, int count, ref IRowData[] rows )
		{
			// Rejects ranges that leave the list; for example, index 2 with count 3 over 4 rows
			// gives 5 > 4, which returns false.
			if( index < 0 || index >= conferences.Count || index + count > conferences.Count )
			{
				return false;
			}

			rows = new IRowData[ count ];
			for(int i = index; i < index + count; i++)
			{
				rows[ i - index ] = conferences[ i ];
			}

			return base.GetRowsAt (index, count, ref rows);
		}

		public override bool GetRowFromId( string id, ref IRowData row )
		{
			// This is a linear scan on PrimaryKey; if nothing matches, row keeps the value passed
			// in.
			foreach(IRowData r in conferences)
			{
				if( r.PrimaryKey == id )
				{
					row = r;
					break;
				}
			}

			return base.GetRowFromId (id, ref row);
		}

		public override int IndexOf(IRowData row)
		{
			ConferenceRowData rd = row as ConferenceRowData;
			if( rd != null )
			{
				// Position comes from the URL list, so rows that share a public URL all resolve to
				// the first one's index.
				return conferenceKeys.IndexOf( rd.JoinCollabPublicURL );
			}

			return -1;
		}
	}

	#endregion
}
