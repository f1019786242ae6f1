/*
 * Signature for callbacks raised when a contact joins the contact list.
 */
namespace SyriFen.MSN {
    public delegate void ContactListAddHandler(object pContact);

}
