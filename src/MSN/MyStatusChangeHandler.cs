/*
 * Signature for callbacks reporting the signed-in user's own new status.
 */
namespace SyriFen.MSN {
    public delegate void MyStatusChangeHandler(MISTATUSW status);

}
