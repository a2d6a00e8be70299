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

namespace Immediate.Orvar.Views
{
    public partial class SquaresView : System.Windows.Window, ISquares
    {
        public SquaresView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// FindName searches the window's XAML namescope. An unknown name returns null, so setting
        /// Background throws. A named element that isn't a Button throws on the cast.
        /// </summary>
        public void ChangeButton(string name)
        {
            ((System.Windows.Controls.Button)FindName(name)).Background = System.Windows.Media.Brushes.DimGray;
        }

        /// <summary>
        /// Reverses ChangeButton by setting LightGray, with the same lookup rules and failures.
        /// </summary>
        public void ClearButton(string name)
        {
            ((System.Windows.Controls.Button)FindName(name)).Background = System.Windows.Media.Brushes.LightGray;
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
