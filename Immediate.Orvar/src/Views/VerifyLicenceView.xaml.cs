using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Messages;
using Immediate.Orvar.ViewModel;

namespace Immediate.Orvar.Views
{
    public partial class VerifyLicenceView : Window, ILicence
    {
        public VerifyLicenceView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((VerifyLicenceViewModel)DataContext).windowLoaded();
        }

        /// <summary>
        /// Only CloseWindow(false) lets the program go on; any other way of closing this window,
        /// the button or the title bar, ends it, so the licence check cannot be skipped.
        /// </summary>
        public void CloseWindow(bool closeApp)
        {
            checkPassed = !closeApp;
            Close();
        }

        private bool checkPassed;

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!checkPassed)
                Messenger.Default.Send(new CloseProgramMessage() { Close = true });
        }
    }
}
