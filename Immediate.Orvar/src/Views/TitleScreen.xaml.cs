/*
 * Lets a view model read the password text from the view.
 */
namespace Immediate.Orvar.Views
{
    public interface ITitleScreen
    {
        string getPassword();
    }
}

namespace Immediate.Orvar.Views
{
    public partial class TitleScreenView : System.Windows.Controls.UserControl, ITitleScreen
    {
        public TitleScreenView()
        {
            InitializeComponent();
        }

        public string getPassword()
        {
            return PasswordInput.Password;
        }
    }
}
