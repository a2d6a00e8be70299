/*
 * Changes the administrator password: the current password and the two new entries are read from
 * the view through IPasswordChange when the command runs. The outcome is reported through three
 * bound status strings. The data service both checks the old password and stores the new one,
 * always for the user "admin".
 */
using System;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Views;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using NLog;

namespace Immediate.Orvar.ViewModel
{
    public class PasswordChangeViewModel : ViewModelBase
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private IOrvarService _dataService;

        /// <summary>
        /// Source of the typed passwords; this view model keeps no password text of its own.
        /// </summary>
        private IPasswordChange passwordScreen;

        public RelayCommand ChangePasswordCommand { get; set; }

        private string _wrongPassword;

        public string WrongPassword
        {
            get { return _wrongPassword; }
            set
            {
                _wrongPassword = value;
                RaisePropertyChanged("WrongPassword");
            }
        }

        private string _Confirmed;

        public string Confirmed
        {
            get { return _Confirmed; }
            set
            {
                _Confirmed = value;
                RaisePropertyChanged("Confirmed");
            }
        }

        private string _PassMatch;

        public string PassMatch
        {
            get { return _PassMatch; }
            set { _PassMatch = value;
            RaisePropertyChanged("PassMatch");
            }
        }

        public PasswordChangeViewModel(IOrvarService dataService, IPasswordChange _passwordScreen)
        {
            passwordScreen = _passwordScreen;

            _dataService = dataService;

            ChangePasswordCommand = new RelayCommand(ChangePassword);
        }

        /// <summary>
        /// Clears all three messages first, then sets exactly one: wrong current password,
        /// mismatched new entries, or confirmation. The new entries are compared as plain strings
        /// with no length rule, so two empty entries count as a match. On an exception the error is
        /// logged and the messages stay cleared.
        /// </summary>
        public void ChangePassword()
        {
            try
            {
                log.Trace("Password Change Called");

                WrongPassword = "";

                PassMatch = " ";

                Confirmed = " ";


                        if (_dataService.Authenticate("admin", passwordScreen.getPassword()))
                        {
                            if (passwordScreen.getNewPassword() == passwordScreen.getNewPassword2())
                            {

                                _dataService.SetPassword("admin", passwordScreen.getNewPassword());
                                Confirmed = "Zmieniono Hasło";
                            }
                            else
                            {
                                PassMatch = "Podano różne hasła";
                            }
                        }
                        else
                        {
                            WrongPassword = "Błędne hasło";
                        }
            }
            catch(Exception ex)
            { log.Error("Password Change failed", ex); }

        }
    }


}
