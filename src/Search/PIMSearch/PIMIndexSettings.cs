/*
 * Holds the PIMIndex state that is persisted: the active type ID, the auto-index schedule and
 * every index parameter set. It serializes through ISerializable with named entries. Each entry is
 * read back on its own, so a stream lacking some names still restores the rest, and
 * IndexParameterArray is never left null by the constructors shown.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

using SyriFen.Contacts;
using SyriFen.Search.Engine;

namespace SyriFen.Search.PIMSearch
{
	  /// <summary>
	  /// Object containing settings for PIMIndex
	  /// </summary>
	  [Serializable()]
	  public class PIMIndexSettings : ISerializable
	  {

		    /// <summary>
		    /// Empty means no active index.
		    /// </summary>
		    public string ActiveIndex = "";
		    public DateTime AutoIndexTime;
		    public TimeSpan AutoIndexInterval;
		    public bool AutoIndexEnabled;
		    /// <summary>
		    /// The default constructor sets an empty array, because PIMIndex copies it into an
		    /// ArrayList, which rejects null.
		    /// </summary>
		    public IIndexParameters[] IndexParameterArray;
		    #region Constructors
		    public PIMIndexSettings()
		    {
			      IndexParameterArray = new IIndexParameters[0];
		    }

		    /// <summary>
		    /// The names written here must match the ones read in the protected constructor.
		    /// </summary>
		    public void GetObjectData(SerializationInfo info, StreamingContext context)
		    {
			      info.AddValue("AutoIndexTime", AutoIndexTime);
			      info.AddValue("AutoIndexInterval", AutoIndexInterval);
			      info.AddValue("AutoIndexEnabled", AutoIndexEnabled);
			      info.AddValue("ActiveIndex", ActiveIndex);
			      info.AddValue("IndexParameterArray", IndexParameterArray);
		    }

		    /// <summary>
		    /// SerializationInfo throws SerializationException for a missing name. Each read is
		    /// wrapped on its own, so a missing value keeps its field default: DateTime.MinValue,
		    /// TimeSpan.Zero, false or "".
		    /// </summary>
		    protected PIMIndexSettings(SerializationInfo info, StreamingContext context)
		    {
			      try
			      {
				        this.AutoIndexTime = (DateTime)info.GetValue("AutoIndexTime", typeof(DateTime));
			      }
			      catch (SerializationException)
			      {
				        //Don't set variable
			      }
			      try
			      {
				        this.AutoIndexInterval = (TimeSpan)info.GetValue("AutoIndexInterval", typeof(TimeSpan));
			      }
			      catch (SerializationException)
			      {
				        //Don't set variable
			      }
			      try
			      {
				        this.AutoIndexEnabled = info.GetBoolean("AutoIndexEnabled");
			      }
			      catch (SerializationException)
			      {
				        //Don't set variable
			      }
			      try
			      {
				        this.ActiveIndex = info.GetString("ActiveIndex");
			      }
			      catch (SerializationException)
			      {
				        //Don't set variable
			      }
			      try
			      {
				        this.ActiveIndex = info.GetString("ActiveIndex");
			      }
			      catch (SerializationException)
			      {
				        //Don't set variable
			      }
			      try
			      {
				        this.IndexParameterArray = info.GetValue("IndexParameterArray", typeof(IIndexParameters[])) as IIndexParameters[];
			      }
			      catch (SerializationException)
			      {
				        // A missing array becomes empty, not null, so the PIMIndex constructor can
				        // still copy it.
				        this.IndexParameterArray = new IIndexParameters[0];
			      }
		    }
		    #endregion
	  }
}
