/*
 * Lets a view model close the window without referencing the concrete view.
 */
namespace Immediate.Orvar.Views
{
	/// <summary>
	/// The view model closes this window through CloseWindow, so it never needs the concrete
	/// ConstantMonitorView type.
	/// </summary>
	public interface IConstantMonitor
	{
        void CloseWindow();
    }
}

namespace Immediate.Orvar.Views
{
    public partial class ConstantMonitorView : System.Windows.Window, IConstantMonitor
    {
        public ConstantMonitorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any mouse press in the window runs MouseClickCommand with no parameter, caught in the
        /// preview phase before child controls see it. The cast throws if DataContext isn't a
        /// ConstantMonitorViewModel.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((ViewModel.ConstantMonitorViewModel)DataContext).MouseClickCommand.Execute(null);
        }

        /// <summary>
        /// The CancelEventArgs is passed on, so the view model can set Cancel to keep the window
        /// open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((ViewModel.ConstantMonitorViewModel)DataContext).OnWindowClosing(sender, e);
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
