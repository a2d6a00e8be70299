/*
 * Main window that, once loaded, announces it by sending a WindowLoadedMessage on the default MVVM
 * Light messenger for any registered recipient.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Messages;

namespace Immediate.Orvar
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new WindowLoadedMessage());
        }
    }
}
