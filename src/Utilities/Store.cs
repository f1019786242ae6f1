/*
 * Holds key/value data in memory and loads it from, or saves it to, one file through
 * DataPersister. Load must run before any read, write or removal, which otherwise throw
 * InvalidOperationException. Every access locks the instance.
 */
using System;
using System.Collections;

namespace SyriFen.Utilities
{
  public class Store
  {
    private bool        initialized;
    private Hashtable   data;
    private string      fileName;

    public Store(string fileName)
    {
      // A null file name is stored as an empty string, so later calls never pass null.
      if(fileName == null)
      {
        this.fileName = String.Empty;
      }else
      {
        this.fileName = fileName;
      }
    }

    protected bool Initialized
    {
      get{return initialized;}
      set{initialized = value;}
    }//Initialized

    public void Load()
    {
      lock(this)
      {
        // When DataPersister returns null, an empty table is used instead, so the store still
        // becomes usable.
        data = (Hashtable) DataPersister.Load(fileName);
        if (data == null)
        {
          data = new Hashtable();
        }
        initialized = true;
      }//lock
    }//Load

    public void Save()
    {
      lock(this)
      {
        DataPersister.Save(fileName, data);
      }//lock
    }//Save

    public void Remove(string key)
    {
      lock(this)
      {
        if(initialized == false)
        {
          throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.DataNotLoaded"));
        }
        data.Remove(key);
      }//lock
    }//Remove

    public object this[string key]
    {
      get
      {
        object obj;
        lock(this)
        {
          if(initialized == false)
          {
            throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.DataNotLoaded"));
          }
          // A missing key returns null rather than throwing, as Hashtable does.
          obj = data[key];
        }//lock
          return obj;
      }//get
      set
      {
        lock(this)
        {
          if(initialized == false)
          {
            throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.DataNotLoaded"));
          }
          // Assigning to an existing key overwrites its value.
          data[key] = value;
        }//lock
      }//set
    }//this
  }//Store
}//Utilities
