/*
 * Backs the patient form, which has two modes: new-patient mode (Edit false, a blank patient) and
 * edit mode (Edit true, a patient received through SelectedPatientChange). The birth date is
 * edited as three strings, Day, Month and Year. They are split from the patient's "dd.MM.yyyy"
 * Birthday on load and joined back into it just before saving. Adding, deleting, or saving a new
 * patient sends ForceRefresh so the list reloads.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Data.Interfaces;
using System.Windows;
using Immediate.Orvar.Messages;
using NLog;


namespace Immediate.Orvar.ViewModel
{
    public class PatientEditViewModel : PatientViewModelBase
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private readonly IOrvarService _dataService;

        private Patient _CurrentPatient;

        /// <summary>
        /// Loading a patient also refills Day, Month and Year from its Birthday and notifies
        /// SelectedSex and the date fields, which depend on it.
        /// </summary>
        public Patient CurrentPatient
        {
            get { return _CurrentPatient; }
            set {
                _CurrentPatient = value;
                RaisePropertyChanged("CurrentPatient");

                CheckDate();

                    RaisePropertyChanged("SelectedSex");
                    RaisePropertyChanged("Day");
                    RaisePropertyChanged("Month");
                    RaisePropertyChanged("Year");
                

            }
        }

        /// <summary>
        /// Splits Birthday on dots, e.g. "07.03.1985" gives Day "07", Month "03", Year "1985"; an
        /// empty Birthday restores the placeholders. A null Birthday or one with fewer than three
        /// parts throws, is logged, and leaves the fields unchanged or partly filled.
        /// </summary>
        public void CheckDate()
        {
            try
            {

                log.Debug("Check Date called");
                if (CurrentPatient.Birthday != "")
                {
                    var t = CurrentPatient.Birthday.Split('.');
                    Day = t[0];
                    Month = t[1];
                    Year = t[2];
                }
                else
                {
                    Day = "dd";
                    Month = "mm";
                    Year = "rrrr";
                }
            }
            catch(Exception ex)
            {
                log.Error("Check Date failed", ex);
                
            }

        }

        public RelayCommand SavePatientCommand { get; set; }

        public RelayCommand DeletePatientCommand { get; set; }

        public RelayCommand AddNewPatientCommand { get; set; }

        /// <summary>
        /// False for a blank new patient, true once a patient arrives from the list; it gates
        /// delete and reset and decides whether saving sends a refresh.
        /// </summary>
        public bool Edit { get; set; }

        public bool Editing()
        {
            return Edit;
        }

        /// <summary>
        /// Only new patients trigger a list reload after saving. createBirthday logs its own
        /// errors, so Save runs even when the date could not be built, with Birthday unchanged.
        /// </summary>
        private void SaveCurrentPatient()
        {
            log.Debug("Save Patient Command called");

            createBirthday();
            _dataService.Save(CurrentPatient);

            if (Edit == false)
                ForceRefresh();
        }

        /// <summary>
        /// Pads a one-digit day and month with a zero, then goes through DateTime so the stored
        /// text is a real date: Day "7", Month "3", Year "1985" become "07.03.1985". Escaped dots
        /// stay literal in any culture. A date that does not exist, such as day 31 of month 2,
        /// makes the constructor throw, which is logged.
        /// </summary>
        public void createBirthday()
        {
           

            try
            {

                log.Debug("Create Birthday called");
                if (Day.Length == 1)
                {
                    Day = "0" + Day;
                }

                if (Month.Length == 1)
                {
                    Month = "0" + Month;
                }

                CurrentPatient.Birthday = new DateTime(int.Parse(Year), int.Parse(Month), int.Parse(Day)).ToString("dd\\.MM\\.yyyy");
            }
            catch(Exception ex)
            {
                log.Error("Create Birthday failed", ex);
            }

        }

        /// <summary>
        /// Only OK deletes and reloads the list; Cancel does nothing.
        /// </summary>
        private void DeleteCurrentPatient()
        {
            MessageBoxResult result = MessageBox.Show
                                ("Uwaga! Usunięcie pacjenta jest nieodwracalne! Czy jesteś pewny?",
                                   "Uwaga!",
                                   MessageBoxButton.OKCancel
                               );
            switch (result)
            {
                case MessageBoxResult.OK:
                    {
                        _dataService.Delete(CurrentPatient);
                        ForceRefresh();
                    }
                    break;
                case MessageBoxResult.Cancel:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Replaces the patient with a blank one, all strings empty and Id 0, resets the date
        /// placeholders and leaves edit mode.
        /// </summary>
        public void AddNewPatientMode()
        {
            try
            {

                log.Debug("Add new patient mode called");

                var t = new Patient()
                {
                    Name = "",
                    Id = 0,
                    Surname = "",
                    Sex = "",
                    Phone = "",
                    PESEL = "",
                    ExtraData = "",
                    Birthday = "",
                    Address = ""
                };

                Day = "dd"; //for returning inputs to default string values instead of "0"
                Month = "mm";
                Year = "rrrr";

                CurrentPatient = t;

                Edit = false;
            }
            catch(Exception ex)
            {
                log.Error("Add new patient mode failed", ex);
            }
        }

        /// <summary>
        /// Enabled only in edit mode; clears the form and reloads the list.
        /// </summary>
        public void AddNewPatient()
        {
            AddNewPatientMode();
            ForceRefresh();
        }

        public String[] SexOptions
        {
            get { return new string[]{"mężczyzna", "kobieta"}; }
        }

        /// <summary>
        /// Reads and writes CurrentPatient.Sex directly, showing null as an empty string.
        /// </summary>
        public String SelectedSex
        {
            get {
                if (CurrentPatient.Sex == null)
                {
                    return "";
                }
                else
                {
                    return CurrentPatient.Sex;
                }
            }
            set
            {
                CurrentPatient.Sex = value;
                RaisePropertyChanged("SelectedSex");
            }
        }

        /// <summary>
        /// Gate for saving: name and surname must be non-empty and validateDate must return false.
        /// </summary>
        public bool canAddPatient()
        {
            if((CurrentPatient.Name != "" && CurrentPatient.Surname != "") && !validateDate())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the date is out of range: day 1–31, month 1–12, year 1901 to the
        /// current year, or a day past the end of its month, such as the 31st of February.
        /// Unparsable text counts as 0, so the placeholders "dd", "mm" and "rrrr" always fail.
        /// </summary>
        public bool validateDate()
        {
            try
            {

            int day = 0;
            int month = 0;
            int year = 0;

            int.TryParse(Day, out day);
            int.TryParse(Month, out month);
            int.TryParse(Year, out year);

            DateTime currentDate = DateTime.Now;

            if (!(day > 0 && day < 32 && month > 0 && month < 13 && year > 1900 && year < currentDate.Year + 1)
                || day > DateTime.DaysInMonth(year, month))
            {
                return true;
            }

            return false;
            }
            catch(Exception ex)
            {
                log.Error("Validate Date Failed", ex);
                return true;
            }
        }

        private string _day;

        public string Day
        {
            get { return _day; }
            set
            {
                _day = value;
                RaisePropertyChanged("Day");
            }
        }

        private string _month;

        public string Month
        {
            get { return _month; }
            set
            {
                _month = value;
                RaisePropertyChanged("Month");
            }
        }

        private string _year;

        public string Year
        {
            get { return _year; }
            set
            {
                _year = value;
                RaisePropertyChanged("Year");
            }
        }

        private void ForceRefresh()
        {
            Messenger.Default.Send(new ForceRefresh() { Force = true });
        }

        /// <summary>
        /// Enters new-patient mode first so the patient and date fields are set before the view
        /// binds; AddNewPatientMode does not use the data service, so it can run before the field
        /// is assigned.
        /// </summary>
        public PatientEditViewModel(IOrvarService dataService)
        {
            AddNewPatientMode();
            _dataService = dataService;

            log.Debug("Starting PatientEditViewModel");

            Messenger.Default.Register<SelectedPatientChange>(this, (SelectedPatientChange) =>
            {
                // A null selection returns to new-patient mode; otherwise the patient is loaded
                // first and Edit is set afterwards.
                if (SelectedPatientChange.patient == null)
                    AddNewPatientMode();
                else
                {
                    CurrentPatient = SelectedPatientChange.patient;
                    Edit = true;
                }
            });

            log.Debug("Wireing SavePatientCommand");

            SavePatientCommand = new RelayCommand(SaveCurrentPatient, canAddPatient);

            DeletePatientCommand = new RelayCommand(DeleteCurrentPatient, Editing);

            AddNewPatientCommand = new RelayCommand(AddNewPatient, Editing);

            log.Debug("Wireing Done");

        }


    }

}
