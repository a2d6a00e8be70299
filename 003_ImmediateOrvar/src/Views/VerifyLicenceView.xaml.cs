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

        public void CloseWindow(bool closeApp)
        {
            if (closeApp)
                Messenger.Default.Send(new CloseProgramMessage() { Close = true });
            else
                Close();
        }
    }
}
