/*
 * Describes one collaboration server, with its address, ports, label, id and user limit, for use
 * through IYACollabServerInfos, and supports binary serialization. The properties are explicit
 * interface members, so callers need an IYACollabServerInfos reference to reach them. Equals and
 * GetHashCode use the id alone.
 */
using System;
using System.Runtime.Serialization;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3
{
	#region YACollabServerInfos
	[Serializable]
	public class YACollabServerInfos: IYACollabServerInfos, System.Runtime.Serialization.ISerializable
	{
			#region Variables

		private string serverip;
		private string ports;
		private string label;
		/// <summary>
		/// Starts at -1, and Equals treats any two servers with the same id as equal, including two
		/// that both still hold -1.
		/// </summary>
		private int id;
		private int maxConcurrentUsersCollab;
		private Guid guid;

		#endregion

		#region .ctor

		public YACollabServerInfos() : base()
		{
			serverip		= string.Empty;
			ports			= string.Empty;
			label			= string.Empty;
			id				= -1;
			maxConcurrentUsersCollab = 0;
			guid			= Guid.NewGuid();
		}

		#endregion

		#region Properties implementing IYAServerInfos

		
		int IYACollabServerInfos.ID 
		{
			get{return id;}
			set{id=value;}
		}

		string IYACollabServerInfos.ServerIP
		{
			// The getters pass stored strings through StringTools.NotNull on every read, while the
			// setters store the raw value.
			get{return StringTools.NotNull(serverip);}
			set{serverip=value;}
		}

		string IYACollabServerInfos.Ports
		{
			get{return StringTools.NotNull(ports);}
			set{ports=value;}
		}

		string IYACollabServerInfos.Label
		{
			get{return StringTools.NotNull(label);}
			set{label=value;}
		}

		/// <summary>
		/// MaxConcurrentUsers and MaxConcurrentUsersCollab read and write the same field, so
		/// setting either one changes both.
		/// </summary>
		int IYACollabServerInfos.MaxConcurrentUsers
		{
			get{return maxConcurrentUsersCollab;}
			set{maxConcurrentUsersCollab=value;}
		}

		#endregion

		#region Properties  not part of IYAServerInfos
		int IYACollabServerInfos.MaxConcurrentUsersCollab
		{
			get{return maxConcurrentUsersCollab;}
			set{maxConcurrentUsersCollab=value;}
		}

		#endregion

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("id",id);
			info.AddValue("serverip",serverip);
			info.AddValue("ports",ports);
			info.AddValue("label",label);
			info.AddValue("maxconcurrentusers",maxConcurrentUsersCollab);
			info.AddValue("guid",guid);
		}

		/// <summary>
		/// Chains to this(), so any missing key leaves the constructor default in place: id -1,
		/// empty strings, limit 0 and a fresh guid.
		/// </summary>
		protected YACollabServerInfos(SerializationInfo info, StreamingContext context): this()
		{
			try	{id=info.GetInt32("id");}
			catch(SerializationException){}

			try	{serverip=info.GetString("serverip");}
			catch(SerializationException){}
		
			try	{ports=info.GetString("ports");}
			catch(SerializationException){}
		
			try	{label=info.GetString("label");}
			catch(SerializationException){}
		
			try	{maxConcurrentUsersCollab=info.GetInt32("maxconcurrentusers");}
			catch(SerializationException){}

			try	{guid=(Guid)info.GetValue("guid",typeof(Guid));}
			catch(SerializationException)
			{guid=Guid.NewGuid();}
		}
		#endregion

		public override bool Equals(object obj)
		{
			YACollabServerInfos src=obj as YACollabServerInfos;

			if(src==null)
				return false;
			if(src.id !=id)
				return false;
			return true;
		}

		public override int GetHashCode()
		{
			return id.GetHashCode();
		}

		public override string ToString()
		{
			// Returns the raw field, without the StringTools.NotNull step the ServerIP getter
			// applies.
			return serverip;
		}
	}
	#endregion
}
