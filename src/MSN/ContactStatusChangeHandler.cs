/*
 * Signature for callbacks reporting a contact's new status in MISTATUSW form.
 */
namespace SyriFen.MSN {
    public delegate void ContactStatusChangeHandler(object pContact, MISTATUSW status);

}
