/*
 * Holds four strings for one network adapter, as filled by Adapter.GetAdapterProperties: its first
 * IP, description, MAC and gateway IP. Setters store values without checks.
 */
using System;

namespace SyriFen.Networking
{
  public class AdapterProperties : System.ICloneable
  {
    private string ip;

    private string mac;

    private string description;

    private string ipGateway;

    public AdapterProperties()
    {
    }

    //Description
    public string Description
    {
      set
      {
        this.description = value;
      }
      get
      {
        return this.description;
      }
    }
    //IP
    public string IP
    {
      set
      {
        this.ip = value;
      }
      get
      {
        return this.ip;
      }
    }
    //IPGateway
    public string IPGateway
    {
      set
      {
        this.ipGateway = value;
      }
      get
      {
        return this.ipGateway;
      }
    }
    //MAC
    public string Mac
    {
      set
      {
        this.mac = value;
      }
      get
      {
        return this.mac;
      }
    }

    /// <summary>
    /// Copies all four fields into a new instance. Strings are immutable, so either copy can be
    /// changed without affecting the other.
    /// </summary>
    public object Clone()
    {
      AdapterProperties ap = new AdapterProperties();
      ap.ip = this.ip;
      ap.mac = this.mac;
      ap.description = this.description;
      ap.ipGateway = this.ipGateway;
      return ap;
    }
  }
}
