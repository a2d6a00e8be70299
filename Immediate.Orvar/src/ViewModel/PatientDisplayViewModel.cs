/*
 * Backs the patient list: it loads patients from the data service and reloads them on command or
 * on a ForceRefresh message. Every selection is broadcast as a SelectedPatientChange message,
 * which the main, form and results view models follow. For the selected patient it can open the
 * modal test chooser, or ask the main view model through SwitchViewMessage to show the results
 * cell. Both of those commands run only while a patient is selected.
 */
using System;
using System.Collections.ObjectModel;
using Immediate.Orvar.Views;
using GalaSoft.MvvmLight.CommandWpf;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Data.DataObjects;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Messages;
using NLog;


namespace Immediate.Orvar.ViewModel
{
    public class PatientDisplayViewModel : PatientViewModelBase
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private readonly IOrvarService _dataService;

        private string _buttonText;

        /// <summary>
        /// Label text that the main view model sets after construction.
        /// </summary>
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }

        private Patient _CurrentPatient;

        /// <summary>
        /// The message goes out before the change notification, so listeners already hold the new
        /// patient when the bound view updates; a null selection puts the form into new-patient
        /// mode.
        /// </summary>
        public Patient CurrentPatient
        {
            get { return _CurrentPatient; }
            set
            {
                _CurrentPatient = value;

                Messenger.Default.Send(new SelectedPatientChange() { patient = _CurrentPatient });

                RaisePropertyChanged("CurrentPatient");
            }
        }

        private ObservableCollection<Patient> _Patients;

        public ObservableCollection<Patient> Patients
        {
            get { return _Patients; }
            set
            {
                _Patients = value;
                RaisePropertyChanged("Patients");
            }
        }

        public RelayCommand RefreshCommand { get; set; }

        /// <summary>
        /// Empties the current collection, then replaces it with the one the data service returns,
        /// so bindings see a new collection rather than item changes. If the service throws, the
        /// error is logged and the emptied list stays.
        /// </summary>
        private void GetPatients()
        {
            try
            {
                log.Debug("Refresh command called");

                if (Patients == null)
                {
                    Patients = new ObservableCollection<Patient>();
                }
                Patients.Clear();
                Patients = _dataService.Refresh();
            }
            catch(Exception ex)
            {
                log.Error("Refresh command failed", ex);

            }

        }

        public RelayCommand<Patient> SaveCommand { get; set; }

        /// <summary>
        /// Saves whichever patient the command parameter carries, not necessarily CurrentPatient;
        /// exceptions are not caught here.
        /// </summary>
        private void SavePatient(Patient p)
        {
            log.Trace("Save Patient Called");
            _dataService.Save(p);
        }

        public RelayCommand ChooseTestCommand { get; set; }

        /// <summary>
        /// The chooser is modal, so this call returns only after the dialog closes.
        /// </summary>
        private void ChooseTest()
        {
            try
            {
                log.Trace("Choose test command called");

                ChooseTestView chooseView = new ChooseTestView();

                ChooseTestViewModel chooseViewModel = new ChooseTestViewModel(chooseView);

                chooseView.DataContext = chooseViewModel;

                chooseViewModel.SelectedPatient = CurrentPatient;

                chooseView.ShowDialog();
            }
            catch(Exception ex)
            {
                log.Error("Choose test command failed", ex);
            }
        }

        public RelayCommand ToResultsCommand { get; set; }

        public void ToResults()
        {
            try
            {
                log.Trace("To Results Command called");

                Messenger.Default.Send(new SwitchViewMessage { ViewName = "DisplayResults" });
            }
            catch(Exception ex)
            {
                log.Error("to Results command failed", ex);
            }
        }

        public bool PatientSelected() {
            return CurrentPatient != null;
        }

        public PatientDisplayViewModel(IOrvarService dataService)
        {

            _dataService = dataService;

            Patients = new ObservableCollection<Patient>();

            // Loads once at construction, so each new instance shows current data.
            GetPatients();

            RefreshCommand = new RelayCommand(GetPatients);

            SaveCommand = new RelayCommand<Patient>(SavePatient);

            ChooseTestCommand = new RelayCommand(ChooseTest, PatientSelected);

            ToResultsCommand = new RelayCommand(ToResults, PatientSelected);

            // Only messages with Force set to true trigger a reload.
            Messenger.Default.Register<ForceRefresh>(this, (ForceRefresh) =>
            {
                log.Debug("Force Refresh registered");
                if (ForceRefresh.Force == true)
                    GetPatients();
            });

        }
    }


}
