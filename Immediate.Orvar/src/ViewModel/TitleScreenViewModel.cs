/*
 * Backs the password start screen: it shows the program version and two fixed logos, makes sure an
 * "admin" account exists, and on the command checks the typed password against that account. A
 * match broadcasts a message asking for the user display view; a mismatch only shows an error text
 * on the screen.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Input;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Messages;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Views;

namespace Immediate.Orvar.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class TitleScreenViewModel : ViewModelBase
    {
        /// <summary>
        /// The service that stores and checks passwords; every call in this class uses the single
        /// account name "admin".
        /// </summary>
        private IOrvarService _dataService;
        /// <summary>
        /// Supplies the typed password when Verify runs, so the password is not held in a bound
        /// property of this class.
        /// </summary>
        private ITitleScreen titleScreen;
        public string _version;
        /// <summary>
        /// The version comes from a new LicensingService instead of the injected service; the admin
        /// account is created with a default password only when checkIfExists reports that it is
        /// missing, so an existing password is never overwritten.
        /// </summary>
        public TitleScreenViewModel(IOrvarService dataService, ITitleScreen _titleScreen)
        {
            LicensingService licenseService = new LicensingService();

        
            Version = licenseService.GetVersion();
            titleScreen = _titleScreen;
            _dataService = dataService;
            if (!_dataService.checkIfExists("admin"))
            {
                _dataService.SetPassword("admin", "admin");
            }
            ChangeToUserViewCommand = new RelayCommand(Verify);
        }
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                RaisePropertyChanged("Version");
            }
        }
        /// <summary>
        /// Run by ChangeToUserViewCommand; it reads the password at the moment of the click.
        /// </summary>
        public void Verify()
        {
            if (_dataService.Authenticate("admin", titleScreen.getPassword()))
            {
                // Focus is cleared before the view switch, so the password field is no longer
                // focused.
                Keyboard.ClearFocus();
                var changeViewMessage = new SwitchViewMessage();
                changeViewMessage.ViewName = "UserDisplayView";
                // Sent through the default Messenger, so whoever is registered for
                // SwitchViewMessage performs the actual view change.
                Messenger.Default.Send(changeViewMessage);

            }
            else
            {
                // Stays set once a wrong password has been entered; a later successful login does
                // not clear it.
                WrongPassword = "Błędne Hasło";
            }
        }

        private string _wrongPassword;
        public string WrongPassword
        {
            get
            {
                return _wrongPassword;
            }
            set
            {
                _wrongPassword = value;
                RaisePropertyChanged("WrongPassword");
            }
        }
        /// <summary>
        /// Fixed pack URIs to embedded logo images; they never change, so no change notification is
        /// raised.
        /// </summary>
        public string SourceUri { get { return "pack://application:,,,/Images/logo_FenraTia_na_raporty.jpg"; } }
        public string SourceUri2 { get { return "pack://application:,,,/Images/logo_PU1_na_raporty.jpg"; } }
        public RelayCommand ChangeToUserViewCommand { get; set; }
    }
}
