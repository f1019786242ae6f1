/*
 * Wraps a server error message as a distributed event with a fixed name, and stores that message
 * under the key "errorMsg" so the event can be rebuilt from serialized data.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SyriFen.DistributedEventService;

namespace SyriFen.YA3 {
  [Serializable]
  public class YAServerErrorOccuredEvent : 
    DistributedEvent, ISerializable {
    private string errorMsg;

    public static string EventName {
      get {return "SyriFen.YA.Admin.YAServerErrorOccured";}
    }

    public YAServerErrorOccuredEvent() {}

    public YAServerErrorOccuredEvent(string errorMsg) {
      this.errorMsg = errorMsg;
    }

    /// <summary>
    /// The setter ignores any value, so Name always returns EventName.
    /// </summary>
    public override string Name {
      get {return EventName;}
      set {}
    }

    /// <summary>
    /// Data exposes only the message, and assignments are discarded.
    /// </summary>
    public override object Data {
      get {return errorMsg;}
      set {}
    }

    public void GetObjectData(SerializationInfo info, 
      StreamingContext context) {
      info.AddValue("errorMsg", errorMsg);
    }

    protected YAServerErrorOccuredEvent(SerializationInfo info, 
      StreamingContext context) : this() {
      // If reading "errorMsg" throws for any reason, the exception is swallowed and errorMsg stays
      // null.
      try {
        errorMsg = info.GetString("errorMsg");
      } catch {}
    }

  }

}
