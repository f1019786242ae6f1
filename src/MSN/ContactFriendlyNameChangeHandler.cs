/*
 * Signature for contact name-change callbacks, passing the result code and the previous name.
 */
namespace SyriFen.MSN {
    public delegate void ContactFriendlyNameChangeHandler(int result, object pContact, string previousName);

}
