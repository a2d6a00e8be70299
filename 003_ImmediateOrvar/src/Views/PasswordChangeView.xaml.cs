/*
 * Returns three strings from the view: the current password and two new-password entries.
 */
namespace Immediate.Orvar.Views
{
    public interface IPasswordChange
    {
        string getPassword();
        string getNewPassword();
        string getNewPassword2();
    }
}
