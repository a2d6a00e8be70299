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
