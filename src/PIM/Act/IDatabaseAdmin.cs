namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Encapsulates an ACT! connection on an application scope.
	/// </summary>
	internal interface IDatabaseAdmin
	{
	    /// <summary>
	    /// Logon returns false on failure instead of throwing.
	    /// </summary>
	    bool Logon();
	    void LogOff();
	    bool IsLoggedOn { get; }
	    /// <summary>
	    /// Framework object used after a successful logon.
	    /// </summary>
	    object Framework { get; }	
	}
}
