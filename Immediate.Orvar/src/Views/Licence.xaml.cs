/*
 * Close request that also passes a closeApp flag to the implementing view.
 */
namespace Immediate.Orvar.Views
{
    public interface ILicence
    {
        void CloseWindow(bool closeApp);
    }
}

namespace Immediate.Orvar.Views
{
    public partial class LicenceView : System.Windows.Window, ILicence
    {
        public LicenceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The CancelEventArgs is forwarded, so setting Cancel in LicenceViewModel keeps the window
        /// open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((ViewModel.LicenceViewModel)DataContext).OnWindowClosing(sender, e);
        }

        public void CloseWindow(bool closeApp)
        {
            // Close raises the Closing event, so OnWindowClosing in the view model also runs on
            // this path and can cancel it.
            Close();
        }
    }
}
