/*
 * Lists the telephony actions a HID button can be bound to; Undefined, as the first member, has
 * value 0 and is the default for any unset field.
 */
using System;

namespace SyriFen.HidService {
  [Serializable]
  public enum HidButtonAction {
    Undefined,
    Answer,
    Dial,
    Hangup,
    Hold_RetrieveHeld,
    VolumeUp,
    VolumeDown,
    DTMF_1,
    DTMF_2,
    DTMF_3,
    DTMF_4,
    DTMF_5,
    DTMF_6,
    DTMF_7,
    DTMF_8,
    DTMF_9,
    DTMF_STAR,
    DTMF_0,
    DTMF_POUND,
    Answer_Hangup,
    Mute_Unmute
  }
}
