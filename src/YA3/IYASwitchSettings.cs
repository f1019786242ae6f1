namespace SyriFen.YA3 {
  /// <summary>
  /// Interface for switch settings. Holds a multitude of properties required
  /// to access and uniquely identify a switch used by YA.
  /// </summary>
  public interface IYASwitchSettings {
    /// <summary>
    /// Length of the switch prefix (i.e. 10-digit domestic calls in the US 
    /// would have prefix length of 1).
    /// </summary>
    string DiallingPrefix { get; set; }

    /// <summary>
    /// Length of the extension.
    /// </summary>
    int ExtensionLength { get; set; }

    /// <summary>
    /// DB primary key.
    /// </summary>
    int ID { get; set; }

    /// <summary>
    /// Amount of time that the call should ring unanswered before YA forwards
    /// it to voicemail (if voice mail is available).
    /// </summary>
    int NoAnswerTime { get; set; }

    /// <summary>
    /// Unencrypted password to use when accessing switch management interface. 
    /// This property is set only if YA plans to access the switch. If it does
    /// not, the field is set to empty string. Set to empty by default.
    /// </summary>
    string Password { get; set; }

    /// <summary>
    /// Encrypted password to use when accessing switch management interface. 
    /// This property is set only if YA plans to access the switch. If it does
    /// not, the field is set to empty string. Set to empty by default.
    /// </summary>
    string RegistrationCode { get; set; }

    /// <summary>
    /// IP Address of the switch. IP Address unqiuely identifies a switch.
    /// </summary>
    string SwitchIP { get; set; }

    /// <summary>
    /// Username to use when accessing switch management interface. This property 
    /// is set only if YA plans to access the switch. If it does not, the field 
    /// is set to empty string. Set to empty by default.
    /// </summary>
    string Username { get; set; }

    /// <summary>
    /// Voicemail number for the switch. No need to set to empty by default if
    /// if there is no voicemail on the system.
    /// </summary>
    string VoiceMailNumber { get; set; }

    /// <summary>
    /// Arbitrary label to display for the swtich.
    /// </summary>
    string Label { get; set; }
  }
}
