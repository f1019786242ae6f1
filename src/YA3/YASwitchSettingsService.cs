using SyriFen.Database;

namespace SyriFen.YA3 {
  public delegate void SwitchSettingsChangedEventHandler(object sender, SwitchSettingsChangedEventArgs args);

  /// <summary>
  /// Server-side switch store; an IP address uniquely identifies a switch, while ID is the database
  /// key.
  /// </summary>
  public interface IYASwitchSettingsService {
   
    /// <summary>
    /// Stores switch settings in the database and makes the switch contacts
    /// available for all activity. Or, updates an existing switch settings.
    /// </summary>
    /// <param name="switchSettings">Settings for a switch to add or update</param>
    /// <returns>true, if operation was successful; false otherwise</returns>
    bool SetSwitch( IYASwitchSettings switchSettings );

    /// <summary>
    /// Removes settings for a switch from the DB. Switch contacts will
    /// also be removed from all activity.
    /// </summary>
    /// <param name="switchSettings">Settings for a switch to remove</param>
    /// <returns>true, if operation was successful, false otherwise</returns>
    bool RemoveSwitch( IYASwitchSettings switchSettings );

    /// <summary>
    /// Removes settings for a switch from the DB. Switch contacts will
    /// also be removed from all activity.
    /// </summary>
    /// <param name="switchIP">IP address of the switch to remove</param>
    /// <returns>true, if operation was successful, false otherwise</returns>
    bool RemoveSwitch( string switchIP );

    /// <summary>
    /// Returns settings for all switches that are present in the DB.
    /// </summary>
    /// <returns>Settings for all switches in the DB</returns>
    IYASwitchSettings[] GetAllSwitches();

    /// <summary>
    /// Returns contact settings by the switch IP
    /// </summary>
    /// <param name="switchIP">IP of the switch for which settings to retrieve</param>
    /// <returns>Settings for the switch with a given IP</returns>
    IYASwitchSettings GetSwitchByIP( string switchIP );

    /// <summary>
    /// Returns switch settings for the switches which DB IDs are provided
    /// </summary>
    /// <param name="switchIDs">Switch IDs by which settings should be retrieved</param>
    /// <returns>Settings for requested switches</returns>
    IYASwitchSettings[] GetSwitchesByID( int[] switchIDs );
    
    /// <summary>
    /// Triggers when switch contact settings are changed
    /// </summary>
    event SwitchSettingsChangedEventHandler SwitchSettingsChanged;
  }
}
