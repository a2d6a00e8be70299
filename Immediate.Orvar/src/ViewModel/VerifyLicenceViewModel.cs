/*
 * Runs the licence check behind a small status window and picks the outcome from the result of
 * ValidateLicense. A valid licence closes the window straight away; a missing or invalid licence
 * first shows a modal licence dialog with an explanatory message and then closes it. An internal
 * or public-key error leaves the window open, shows a message and reveals a button that closes it
 * through CloseCommand. The window is always closed through the ILicence interface, with true from
 * the button and false from every automatic path.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Messages;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Views;
using System.Windows;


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
    /// 
    public class VerifyLicenceViewModel : ViewModelBase
     {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private string _labelText;
        public string LabelText
        {
            get
            {
                return _labelText;
            }
            set
            {
                _labelText = value;
                RaisePropertyChanged("LabelText");
            }
        }
        private string _buttonText;
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }
        /// <summary>
        /// Created by the constructor rather than injected, so every instance of this view model
        /// checks the licence through its own LicensingService.
        /// </summary>
        private ILicensingService licenceservice { get; set; }
        /// <summary>
        /// The status window, reached only through ILicence; all closing goes through its
        /// CloseWindow method.
        /// </summary>
        private ILicence VerifyLicenceViewControl { get; set; }
        /// <summary>
        /// Set only when the licence dialog is needed, and replaced each time it is shown.
        /// </summary>
        private LicenceViewModel licenceViewModel { get; set; }

        public RelayCommand CloseCommand { get; set; }
        /// <summary>
        /// Starts with the "checking" text and a hidden button; the check itself does not run here
        /// but waits for windowLoaded.
        /// </summary>
        public VerifyLicenceViewModel(ILicence _verifyLicenceView)
        {
            log.Trace("Creating VerifyLicenceViewModel");
            licenceservice = new LicensingService();

            VerifyLicenceViewControl = _verifyLicenceView;
            LabelText = "Trwa Sprawdzanie Licencji";
            BtnVisible = Visibility.Hidden;
            CloseCommand = new RelayCommand(Close);

        }
        /// <summary>
        /// The only path that passes true to CloseWindow; it is reachable only after an error has
        /// made the button visible.
        /// </summary>
        public void Close()
        {
            VerifyLicenceViewControl.CloseWindow(true);
        }
        private Visibility _btnVisible;
       public Visibility BtnVisible
       {
           get { return _btnVisible; }
           set
           {
               _btnVisible = value;
               RaisePropertyChanged("BtnVisible");
           }
       }
        /// <summary>
        /// Calls ValidateLicense exactly once per call and acts on the result; a result not listed
        /// among the cases leaves the window unchanged, with the button still hidden.
        /// </summary>
        public void windowLoaded()
         {
            log.Trace("Window Loaded function called");
            switch (licenceservice.ValidateLicense())
            {
                /*Valid license*/
                case ValidateLicenseResult.LicenseOK:
                    {
                        log.Trace("Licence ok");
                        // Passing false here matches the two licence-dialog paths, as opposed to
                        // the true passed when the user clicks the close button.
                        VerifyLicenceViewControl.CloseWindow(false);
                        break;
                    }
                /*No license file*/
                case ValidateLicenseResult.LicenseMissing:
                    {
                        log.Trace("Licence Missing");
                        LicenceView licenseView = new LicenceView();
                        licenceViewModel = new LicenceViewModel(licenseView);
                        licenseView.DataContext = licenceViewModel;
                        licenceViewModel.LicenceInfo = "Program wymaga licencji.";
                        // ShowDialog blocks, so the status window closes only after the licence
                        // dialog has been dismissed.
                        licenseView.ShowDialog();
                        VerifyLicenceViewControl.CloseWindow(false);
                        break;
                    }
                case ValidateLicenseResult.InvalidLicense:
                    {
                        log.Trace("Invalid Licence Case Detected");
                        LicenceView licenseView = new LicenceView();
                        licenceViewModel = new LicenceViewModel(licenseView);
                        licenseView.DataContext = licenceViewModel;
                        // This case differs from the missing-licence case only in the message
                        // shown in the dialog.
                        licenceViewModel.LicenceInfo = "Program posiada nieprawidłową licencję.";
                        licenseView.ShowDialog();
                        VerifyLicenceViewControl.CloseWindow(false);
                        break;
                    }
                case ValidateLicenseResult.InternalError:
                    {
                        log.Trace("Internal Error");
                        LabelText = "Program uległ uszkodzeniu, skontaktuj się z FenraTia. Błąd programu";
                        // The button is shown only for the two error results, and its command is
                        // the single way those paths close the window.
                        BtnVisible = Visibility.Visible;
                        break;
                    }
                case ValidateLicenseResult.PublicKeyMissing:
                    {
                        log.Trace("Public Key Missing");
                        LabelText = "Program uległ uszkodzeniu, skontaktuj się z FenraTia. Brak klucza publicznego.";
                        BtnVisible = Visibility.Visible;
                        break;
                    }
            }
         }

       
    }
}
