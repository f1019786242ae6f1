/*
 * Exposes a Store persisted at a configurable file path as a bootable service. Initialize loads
 * the store and registers the service; Shutdown saves it and unregisters it.
 */
using System;
using SyriFen.Application;
using SyriFen.Application.BootStrapper;

namespace SyriFen.Services
{
  [Bootable(BootableType.Service)]
  public sealed class StoreService : Utilities.Store, IBootable
  {
    /// <summary>
    /// The path is read when the instance is built, so StoreLocation must be set beforehand to take
    /// effect.
    /// </summary>
    public StoreService():base(StoreLocation){}

    #region public static properties
    public static string StoreLocation
    {
      set
      {
        // Null or empty values are ignored, and the previous path is kept.
        if (value != null && value.Length > 0)
        {
          storeLocation = value;
        }
      }
      get
      {
        return storeLocation;
      }
    }
    #endregion

    #region IBootable Members

    void IBootable.Initialize()
    {
      lock (this)
      {
        if (!Initialized)
        {
          Load();
          App.ServiceRegistry.Register(GetType().FullName, this);
          Initialized = true;
        }
      }
    }

    void IBootable.Shutdown()
    {
      lock (this)
      {
        if (Initialized)
        {
          Save();
          App.ServiceRegistry.Unregister(GetType().FullName);
          Initialized = false;
        }
      }
    }

    string IBootable.Id
    {
      get
      {
        return "Store";
      }
    }

    /// <summary>
    /// The default path is store.dat in the user data directory.
    /// </summary>
    private static string storeLocation = Application.Environment.UserDataDirectory + "\\store.dat";
    #endregion
  }//StoreService
}//SyriFen.Services
