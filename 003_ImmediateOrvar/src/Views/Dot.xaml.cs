/*
 * Lets a view model close the window without referencing the concrete view.
 */
namespace Immediate.Orvar.Views
{
    public interface IDot
    {
        void CloseWindow();
    }
}
