/*
 * Drives the main window: it starts on a title screen, then shows the patient list in a first cell
 * and swaps a second cell between the patient form, the password form and the results list. Other
 * view models steer it through the messenger. SwitchViewMessage picks a layout by name,
 * SelectedPatientChange keeps SelectedPatient current for the results command, CloseProgramMessage
 * ends the program and WindowLoadedMessage opens the licence dialog. The menu commands call the
 * same SwitchView method, and the menu stays disabled until the "UserDisplayView" layout has been
 * built.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Views;
using Microsoft.Win32;
using System.Xml.Serialization;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Messages;
using NLog;


namespace Immediate.Orvar.ViewModel {
    public class MainViewModel : ViewModelBase {

        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private IOrvarService _dataService;

        public Patient _selectedPatient;

        /// <summary>
        /// Set only from SelectedPatientChange messages; the results command and the
        /// "DisplayResults" layout read it.
        /// </summary>
        public Patient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                _selectedPatient = value;
                RaisePropertyChanged("SelectedPatient");
            }
        }

        /// <summary>
        /// Holds the title screen set in the constructor; "UserDisplayView" only hides it and never
        /// replaces it.
        /// </summary>
        private FrameworkElement _contentControlView;

        public FrameworkElement ContentControlView
        {
            get { return _contentControlView; }
            set {
                _contentControlView = value;
                RaisePropertyChanged("ContentControlView");
            }
        }

        /// <summary>
        /// Receives the patient list when "UserDisplayView" runs; no other case changes it.
        /// </summary>
        private FrameworkElement _ContentControlFirstCellView;

        public FrameworkElement ContentControlFirstCellView
        {
            get { return _ContentControlFirstCellView; }
            set {
                _ContentControlFirstCellView = value;
                RaisePropertyChanged("ContentControlFirstCellView");
            }
        }

        /// <summary>
        /// The cell that every menu action replaces: patient form, password form or the shared
        /// results view.
        /// </summary>
        private FrameworkElement _ContentControlSecondCellView;

        public FrameworkElement ContentControlSecondCellView
        {
            get { return _ContentControlSecondCellView; }
            set {
                _ContentControlSecondCellView = value;
                RaisePropertyChanged("ContentControlSecondCellView");
            }
        }

        private bool _menuEnabled;

        private PatientDisplayViewModel patientDisplayViewModel;

        /// <summary>
        /// Created once in the constructor and reused on every "DisplayResults" switch, so the
        /// results view model and its file list live as long as this view model.
        /// </summary>
        private ResultsView resultsView;

        private ResultsViewModel resultsViewModel;

        /// <summary>
        /// Replaced with a new instance each time a WindowLoadedMessage arrives.
        /// </summary>
        private VerifyLicenceViewModel verifyLicenceViewModel { get; set; }

        /// <summary>
        /// Bound by the menu; false until the "UserDisplayView" layout is built, and nothing here
        /// sets it back.
        /// </summary>
        public bool MenuEnabled
        {
            get { return _menuEnabled; }
            set {
                _menuEnabled = value;
                RaisePropertyChanged("MenuEnabled");
            }
        }

        public RelayCommand PasswordChangeCommand { get; set; }

        public RelayCommand PatientEditCommand { get; set; }

        public RelayCommand ResultsDisplayCommand { get; set; }

        public RelayCommand ExitAppCommand { get; set; }

        public RelayCommand ImportDatabaseCommand { get; set; }
        
        public RelayCommand ExportDatabaseCommand { get; set; }

        /// <summary>
        /// The results command can run only while patientSelected returns true; the other commands
        /// are always enabled.
        /// </summary>
        public MainViewModel(IOrvarService dataService) {

            log.Trace("Creating Main View Model");
           
            _dataService = dataService;

            resultsView = new ResultsView();

            resultsViewModel = new ResultsViewModel();

            MenuEnabled = false;

            ContentControlView = new Views.TitleScreenView();
            // The title screen view model gets the same view through ITitleScreen, so the view
            // must implement that interface or this cast throws.
            ContentControlView.DataContext = new TitleScreenViewModel(dataService, (ITitleScreen)ContentControlView);
            PasswordChangeCommand = new RelayCommand(PasswordChange);
            PatientEditCommand = new RelayCommand(EditPatient);
            ResultsDisplayCommand = new RelayCommand(ResultsChange, patientSelected);
            ExitAppCommand = new RelayCommand(ExitApp);
            ImportDatabaseCommand = new RelayCommand(ImportDatabase);
            ExportDatabaseCommand = new RelayCommand(ExportDatabase);

            Messenger.Default.Register<SelectedPatientChange>(this, (SelectedPatientChange) =>
            {
                SelectedPatient = SelectedPatientChange.patient;
            });

            Messenger.Default.Register<CloseProgramMessage>(this, (closeProgramMessage) =>
            {
                log.Trace("Registered Closing Program Message Recieved");
                ExitApp();
            });

            Messenger.Default.Register<WindowLoadedMessage>(this, (windowLoadedMessage) =>
            {
                log.Trace("Main Window Loaded");

                VerifyLicenceView verifyLicenceView = new VerifyLicenceView();

                verifyLicenceViewModel = new VerifyLicenceViewModel(verifyLicenceView);

                verifyLicenceView.DataContext = verifyLicenceViewModel;

                // ShowDialog blocks this handler until the licence dialog closes, so whoever sent
                // WindowLoadedMessage waits as well.
                verifyLicenceView.ShowDialog();

            });

            Messenger.Default.Register<SwitchViewMessage>(this, (switchViewMessage) => 
            {
                log.Trace("Registered for SwitchMessage");
                SwitchView(switchViewMessage.ViewName);
            });

        }

        public void ImportDatabase() {
            try
            {
                log.Trace("Import Database called");
                OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = "Plik XML (*.xml)|*.xml" };
                if (openFileDialog.ShowDialog() == true)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Patient>));
                    using (var stream = File.OpenRead(openFileDialog.FileName))
                    {
                        var patients = (ObservableCollection<Patient>)serializer.Deserialize(stream);
                        foreach (var patient in patients)
                            _dataService.Save(patient);
                    }
                    Messenger.Default.Send(new ForceRefresh() { Force = true });
                }
            }
            catch (Exception ex)
            {
                log.Error("Import Database failed", ex);
            }
        }

        public void ExportDatabase() {
            try
            {
                log.Trace("Export Database called");
                SaveFileDialog saveFileDialog = new SaveFileDialog() { Filter = "Plik XML (*.xml)|*.xml", DefaultExt = "xml" };
                if (saveFileDialog.ShowDialog() == true)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Patient>));
                    using (var stream = File.Create(saveFileDialog.FileName))
                    {
                        serializer.Serialize(stream, _dataService.Refresh());
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Export Database failed", ex);
            }
        }

        /// <summary>
        /// Reached both from ExitAppCommand and from the CloseProgramMessage handler.
        /// </summary>
        public void ExitApp()
        {
            log.Trace("ExitApp command called");

            Application.Current.Shutdown(); 
        }

        public bool patientSelected()
        {
            if(SelectedPatient != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each menu action only names a layout; SwitchView does the work.
        /// </summary>
        public void PasswordChange()
        {
            log.Trace("Password Change Called from menu");
            SwitchView("DisplayPasswordChange");
        }

        public void EditPatient()
        {
            log.Trace("EditPatient called from menu");
            SwitchView("DisplayPatientEdit");
        }

        public void ResultsChange()
        {
            log.Trace("Results called from menu");
            SwitchView("DisplayResults");
        }

        /// <summary>
        /// Builds the content cells by layout name. "UserDisplayView" hides the title screen, fills
        /// both cells with fresh views and view models and enables the menu; every other name
        /// replaces only the second cell. Unknown names change nothing, and exceptions are logged,
        /// not rethrown.
        /// </summary>
        public void SwitchView(String viewName)
        {
            try
            {
                log.Debug("Switch View Called");

                switch (viewName)
                {
                    case "UserDisplayView":
                        {
                            log.Trace("Switch View - User Display View Called");
                            ContentControlView.Visibility = Visibility.Hidden;
                            // New view models each time, so the list is reloaded from the data
                            // service and the form starts in new-patient mode.
                            ContentControlFirstCellView = new PatientDisplayView();
                            patientDisplayViewModel = new PatientDisplayViewModel(_dataService);
                            ContentControlFirstCellView.DataContext = patientDisplayViewModel;
                            ContentControlSecondCellView = new PatientEditView();
                            ContentControlSecondCellView.DataContext = new PatientEditViewModel(_dataService);
                            // The button label is set here, not by PatientDisplayViewModel itself.
                            patientDisplayViewModel.ButtonText = "Zmień hasło";
                            MenuEnabled = true;
                        } break;

                    case "DisplayPasswordChange":
                        {
                            log.Trace("Switch View - Display Password Change Called");
                            ContentControlSecondCellView = new PasswordChangeView();
                            // The view is passed in as IPasswordChange so its view model can read
                            // the typed passwords from it.
                            ContentControlSecondCellView.DataContext = new PasswordChangeViewModel(_dataService, (IPasswordChange)ContentControlSecondCellView);
                        } break;

                    case "DisplayPatientEdit":
                        {
                            log.Trace("Switch View Called - Display Patient Edit Called");
                            ContentControlSecondCellView = new PatientEditView();
                            ContentControlSecondCellView.DataContext = new PatientEditViewModel(_dataService);
                        } break;

                    case "DisplayResults":
                        {
                            log.Trace("Switch View Called - Display Results Called");
                            // Setting CurrentPatient makes the results view model reread that
                            // patient's folder before the view is shown.
                            resultsViewModel.CurrentPatient = SelectedPatient;
                            ContentControlSecondCellView = resultsView;
                            ContentControlSecondCellView.DataContext = resultsViewModel;
                        } break;
                }
            }
            catch(Exception ex)
            {
                log.Error("Switch View Failed", ex);
            }
        }


    }
}
