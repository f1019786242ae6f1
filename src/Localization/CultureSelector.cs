/*
 * Chooses the culture an application runs under and keeps choices made at two levels,
 * administrator and user, in a state file. The constructor restores saved choices through
 * DataPersister, keeping only those the CultureDiscoverer reports as installed, and then resolves
 * the current culture. The resolution order is the user choice, the administrator choice, the
 * CultureCode entry of the LocalizationSettings configuration section, the machine's installed UI
 * culture, and finally "en". Setting either level through its property saves both values together.
 * Public members lock the instance.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Runtime.Serialization;
using SyriFen.Utilities;

namespace SyriFen.Localization
{
  /// <summary>
  /// This class supports selection of the culture for an
  /// application running on single computer.
  /// This class can supports the concept of system level
  /// selections by the Administrator and user level selections
  /// which take priority over the system level.
  /// </summary>
  public class CultureSelector
  {
    /// <summary>
    /// Resolved once, when the class is first used, from Application.Environment.UserDataDirectory.
    /// </summary>
    static string DefaultStateStorageFile = Application.Environment.UserDataDirectory + "\\culture.xml";

    #region culture selection data

    /// <summary>
    /// Empty means no choice. Both fields start empty and are only replaced by names the discoverer
    /// reports as installed, so the Length checks in UpdateCurrentCulture never meet null.
    /// </summary>
    private string administratorCulture = string.Empty;
    private string userCulture = string.Empty;
    private CultureDiscoverer cutureDiscoverer;
    private string currentCulture;
    private string stateStorageFile;

    #endregion

    /// <summary>
    /// The serialized form of the two saved choices. Null inputs become empty strings, so neither
    /// field is null when saved or loaded.
    /// </summary>
    [Serializable]
    class CultureSelectorState : ISerializable
    {
      public string AdministratorCulture;
      public string UserCulture;

      public CultureSelectorState(string administratorCulture, string userCulture)
      {
        if (administratorCulture != null)
          this.AdministratorCulture = administratorCulture;
        else
          AdministratorCulture = string.Empty;

        if (userCulture != null)
          this.UserCulture = userCulture;
        else
          this.UserCulture = string.Empty;
      }

      /// <summary>
      /// Each value is read on its own and any failure leaves it empty, so a file lacking one entry
      /// still yields the other.
      /// </summary>
      protected CultureSelectorState(SerializationInfo info, StreamingContext context)
      {
        try
        {
          AdministratorCulture = info.GetString("AdministratorCulture");
        }
        catch
        {
          AdministratorCulture = string.Empty;
        }

        try
        {
          UserCulture = info.GetString("UserCulture");
        }
        catch
        {
          UserCulture = string.Empty;
        }

      }

      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
        info.AddValue("AdministratorCulture", AdministratorCulture);
        info.AddValue("UserCulture", this.UserCulture);
      }
    }

    public CultureSelector(CultureDiscoverer cultureDiscoverer)
      : this(cultureDiscoverer, DefaultStateStorageFile)
    {
    }

    public CultureSelector(CultureDiscoverer cultureDiscoverer, string stateStorageFile)
    {
      ExceptionHelper.ThrowIfStringNullOrEmpty(stateStorageFile, "stateStorageLocation");
      if (cultureDiscoverer == null)
        throw new ArgumentNullException("cultureDiscoverer");

      this.stateStorageFile = stateStorageFile;
      this.cutureDiscoverer = cultureDiscoverer;
      // LoadState must run before UpdateCurrentCulture, so that saved choices are in place when
      // the current culture is resolved.
      LoadState();
      UpdateCurrentCulture();
    }

    #region Public Properties


    public string AdministratorCulture
    {
      get
      {
        lock (this)
        {
          return administratorCulture;
        }
      }
      set
      {
        lock (this)
        {
          ExceptionHelper.ThrowIfStringNullOrEmpty(value, "value");
          // An unchanged value returns before any check or save. A value that is not installed is
          // ignored silently rather than raising an error.
          if (administratorCulture == value)
            return;

          if (false == cutureDiscoverer.IsLanguageForCultureInstalled(value))
            return;

          administratorCulture = value;
          // Setting the administrator culture makes it current only when no user culture exists,
          // since the user choice takes priority.
          if (userCulture.Length == 0)
            currentCulture = administratorCulture;

          // Saving writes both levels, so the file always holds the latest pair.
          SaveState();

        }
      }
    }

    public CultureDiscoverer CultureDiscoverer
    {
      get
      {
        lock (this)
        {
          return cutureDiscoverer;
        }
      }
    }

    public string CurrentCulture
    {
      get
      {
        lock (this)
        {
          return currentCulture;
        }
      }
    }

    public string UserCulture
    {
      get
      {
        lock (this)
        {
          return userCulture;
        }
      }
      set
      {
        lock (this)
        {
          ExceptionHelper.ThrowIfStringNullOrEmpty(value, "value");
          // An unchanged value returns without saving, and a culture that is not installed is
          // ignored silently.
          if (userCulture == value)
            return;

          if (false == cutureDiscoverer.IsLanguageForCultureInstalled(value))
            return;

          userCulture = value;
          // The user choice becomes current at once, because it outranks the administrator level.
          currentCulture = userCulture;

          SaveState();

        }
      }
    }

    #endregion

    /// <summary>
    /// Changes only the in-memory current culture and saves nothing, so the next construction
    /// resolves it afresh. Names that are not installed are ignored.
    /// </summary>
    protected void SetCurrentCulture(string currentCulture)
    {
      if (cutureDiscoverer.IsLanguageForCultureInstalled(currentCulture))
        this.currentCulture = currentCulture;
    }

    /// <summary>
    /// Example: with no saved choices, a config CultureCode of "fr" that is not installed, and an
    /// installed UI culture "de-DE" that is installed, the result is "de-DE".
    /// </summary>
    protected virtual void UpdateCurrentCulture()
    {
      if (userCulture.Length != 0)
      {
        currentCulture = userCulture;
        return;
      }

      if (administratorCulture.Length != 0)
      {
        currentCulture = administratorCulture;
        return;
      }

      //	Load from application configuration
      NameValueCollection settings = ConfigurationSettings.GetConfig("LocalizationSettings") as NameValueCollection;
      if (settings != null)
      {
        string cultureCode = settings["CultureCode"];
        if (cultureCode != null)
        {
          if (cutureDiscoverer.IsLanguageForCultureInstalled(cultureCode))
          {
            currentCulture = cultureCode;
            return;
          }
        }
        // When the config section's code is missing or not installed, the search continues below.
      }

      // The full specific name, such as "de-DE", is looked up, so a folder named only "de" does
      // not match.
      if (cutureDiscoverer.IsLanguageForCultureInstalled(CultureInfo.InstalledUICulture.Name))
      {
        currentCulture = CultureInfo.InstalledUICulture.Name;
        return;
      }

      // This last fallback is not checked against the discoverer.
      currentCulture = "en";
    }

    void LoadState()
    {
      // Anything other than a CultureSelectorState, including null, leaves both levels at their
      // empty defaults.
      CultureSelectorState state = DataPersister.Load(stateStorageFile) as CultureSelectorState;
      if (state == null)
        return;

      // Saved values no longer installed are dropped in memory, but they stay in the file until
      // the next save.
      if (cutureDiscoverer.IsLanguageForCultureInstalled(state.AdministratorCulture))
        administratorCulture = state.AdministratorCulture;

      if (cutureDiscoverer.IsLanguageForCultureInstalled(state.UserCulture))
        userCulture = state.UserCulture;
    }

    void SaveState()
    {
      CultureSelectorState state = new CultureSelectorState(administratorCulture, userCulture);
      DataPersister.Save(stateStorageFile, state);
    }
  }
}
