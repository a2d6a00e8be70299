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

namespace Immediate.Orvar.Views
{
    public partial class DotView : System.Windows.Window, IDot
    {
        public DotView()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((ViewModel.DotViewModel)DataContext).MouseClickCommand.Execute(null);
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
