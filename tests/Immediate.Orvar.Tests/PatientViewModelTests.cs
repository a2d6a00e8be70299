/*
 * Tests of the patient list and patient form view models, which are linked through the default
 * MVVM Light messenger. The constructor runs before each test and resets the messenger, so
 * recipients left by earlier tests cannot react to this test's messages. A save from the form
 * makes the list reload, selecting a patient in the list loads it into the form in edit mode, and
 * the save command is enabled only for a name, a surname and a real calendar date.
 */
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.ViewModel;
using Xunit;

namespace Immediate.Orvar.Tests
{
    public class PatientViewModelTests
    {
        private readonly OrvarService service = new OrvarService();

        public PatientViewModelTests()
        {
            Messenger.Reset();
        }

        [Fact]
        public void TheListLoadsTheStoredPatientsAndTheFormAddsOneThatTheListReloads()
        {
            var stored = OrvarServiceTests.NewPatient();
            // The id returned by Save is put back on the patient, so the list can be searched by
            // it and the row deleted afterwards.
            stored.Id = service.Save(stored);
            var display = new PatientDisplayViewModel(service);
            var form = new PatientEditViewModel(service);
            // A fresh random surname marks the patient the form adds, so cleanup can find and
            // delete it.
            var surname = OrvarServiceTests.NewPatient().Surname;
            try
            {
                Assert.Contains(display.Patients, x => x.Id == stored.Id);
                Assert.False(form.Edit);
                form.CurrentPatient.Name = "Anna";
                form.CurrentPatient.Surname = surname;
                // Day and month are entered as single digits; the stored birthday has them padded
                // to two digits, in day, month, year order.
                form.Day = "7";
                form.Month = "3";
                form.Year = "1985";
                Assert.True(form.SavePatientCommand.CanExecute(null));
                // The list built earlier must hold the new patient afterwards although the test
                // never reloads it.
                form.SavePatientCommand.Execute(null);

                var added = display.Patients.Single(x => x.Surname == surname);
                Assert.Equal("07.03.1985", added.Birthday);
                Assert.Equal("07.03.1985", service.Refresh().Single(x => x.Surname == surname).Birthday);
            }
            finally
            {
                service.Delete(stored);
                foreach (var p in service.Refresh().Where(x => x.Surname == surname))
                    service.Delete(p);
            }
        }

        [Fact]
        public void TheSaveGateNeedsNameSurnameAndARealDate()
        {
            var form = new PatientEditViewModel(service);
            form.CurrentPatient.Name = "Anna";
            form.CurrentPatient.Surname = "Nowak";
            // With no date entered, saving stays disabled even though name and surname are set.
            Assert.False(form.SavePatientCommand.CanExecute(null));
            form.Day = "31";
            form.Month = "12";
            form.Year = "1999";
            Assert.True(form.SavePatientCommand.CanExecute(null));
            form.CurrentPatient.Surname = "";
            Assert.False(form.SavePatientCommand.CanExecute(null));
            form.CurrentPatient.Surname = "Nowak";
            form.Month = "13";
            Assert.False(form.SavePatientCommand.CanExecute(null));
            // February has no 31st, so day 31 with month 2 still disables saving, as month 13 did.
            form.Month = "2";
            Assert.False(form.SavePatientCommand.CanExecute(null));
        }

        [Fact]
        public void SelectingAPatientPutsTheFormIntoEditModeAndSavingChangesThatPatient()
        {
            var patient = OrvarServiceTests.NewPatient();
            patient.Id = service.Save(patient);
            try
            {
                var display = new PatientDisplayViewModel(service);
                var form = new PatientEditViewModel(service);
                var count = service.Refresh().Count;

                // Setting the list's current patient is enough to switch the separate form into
                // edit mode, with the birthday split into two-digit day and month and a four-digit
                // year.
                display.CurrentPatient = display.Patients.Single(x => x.Id == patient.Id);

                Assert.True(form.Edit);
                Assert.Equal(patient.Id, form.CurrentPatient.Id);
                Assert.Equal(new[] { "07", "03", "1985" }, new[] { form.Day, form.Month, form.Year });
                Assert.True(form.DeletePatientCommand.CanExecute(null));

                form.CurrentPatient.Address = "Gdańsk";
                form.Year = "1986";
                // Saving in edit mode changes that patient in place: the count stays the same and
                // the new year appears in the stored birthday.
                form.SavePatientCommand.Execute(null);

                var patients = service.Refresh();
                Assert.Equal(count, patients.Count);
                var stored = patients.Single(x => x.Id == patient.Id);
                Assert.Equal("Gdańsk", stored.Address);
                Assert.Equal("07.03.1986", stored.Birthday);
            }
            finally { service.Delete(patient); }
        }
    }
}
