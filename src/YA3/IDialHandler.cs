/*
 * Carries a dial request: the contact and phone, the number as first given and an editable copy,
 * with Clone available through ICloneable.
 */
using System;
using SyriFen.Contacts;

namespace SyriFen.YA3 {
  public interface IDialHandler : ICloneable {
    IContact Contact { get; }
    IPhone Phone { get; }
    string OriginalNumber { get; }
    string EditedNumber { get; set; }
  }
}
