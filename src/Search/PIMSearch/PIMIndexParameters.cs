/*
 * Pairs a data source's display name with its index parameters. PIMIndex keeps one per registered
 * type ID, creates it with null parameters and then fills them through the IndexParameters setter,
 * either from stored settings or with defaults.
 */
using SyriFen.Search.Engine;

namespace SyriFen.Search.PIMSearch
{
	  /// <summary>
	  /// Data object for storing/organizing index parameters and data source parameters.
	  /// </summary>
	  internal class PIMIndexParameters
	  {
		    #region Private variables
		    private string displayName;
		    private Engine.IIndexParameters indexParameters;
		    #endregion
		    #region Constructors
		    /// <summary>
		    /// indexParameters may be null; the caller is expected to set it later.
		    /// </summary>
		    public PIMIndexParameters(string displayName, IIndexParameters indexParameters)
		    {
			      this.displayName = displayName;
			      this.indexParameters = indexParameters;
		    }
		    #endregion
		    #region Special Accessors
		    internal string DisplayName
		    {
			      set
			      {
				        displayName = value;
			      }
			      get
			      {
				        return displayName;
			      }
		    }
		    /// <summary>
		    /// Settable so PIMIndex can attach or replace parameters after construction; readers
		    /// must allow for null.
		    /// </summary>
		    public IIndexParameters IndexParameters
		    {
			      set
			      {
				        indexParameters = value;
			      }
			      get
			      {
				        return indexParameters;
			      }
		    }
		    #endregion
	  }
}
