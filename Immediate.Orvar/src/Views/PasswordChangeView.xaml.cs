/*
 * Returns three strings from the view: the current password and two new-password entries.
 */
namespace Immediate.Orvar.Views
{
    /// <summary>
    /// Each getter reads a control's Password at the moment of the call, so callers see whatever is
    /// typed then.
    /// </summary>
    public interface IPasswordChange
    {
        string getPassword();
        string getNewPassword();
        string getNewPassword2();
    }
}

namespace Immediate.Orvar.Views
{
    public partial class PasswordChangeView : System.Windows.Controls.UserControl, IPasswordChange
    {
        public PasswordChangeView()
        {
            InitializeComponent();
        }

        public string getPassword()
        {
            return CurrentPassword.Password;
        }

        public string getNewPassword()
        {
            return NewPassword.Password;
        }

        /// <summary>
        /// Only the second new-password entry is returned; nothing in this class compares it with
        /// getNewPassword or checks it.
        /// </summary>
        public string getNewPassword2()
        {
            return NewPassword2.Password;
        }
    }
}
