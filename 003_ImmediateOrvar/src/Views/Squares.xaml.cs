/*
 * Lets a view model change, clear, or close view elements by name.
 */
namespace Immediate.Orvar.Views
{
    public interface ISquares
    {
        void ChangeButton(string name);
        void ClearButton(string name);
        void CloseWindow();
    }
}
