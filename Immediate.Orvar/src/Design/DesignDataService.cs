/*
 * Supplies IOrvarService to view models inside the XAML designer; the locator registers it instead
 * of OrvarService when design mode is detected. Only Refresh returns data.
 */
using System.Collections.ObjectModel;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Data;
using Immediate.Orvar.Helpers;

namespace Immediate.Orvar.Design
{
    public class DesignDataService : IOrvarService
    {
        /// <summary>
        /// Each call builds a new collection of three patients with only Id and Name set, so
        /// designer bindings have rows to show.
        /// </summary>
        public ObservableCollection<Patient> Refresh()
        {
            var collection = new ObservableCollection<Patient>();
            collection.Add(new Patient() {Id = 1, Name = "Frank"});
            collection.Add(new Patient() {Id = 2, Name = "Molly"});
            collection.Add(new Patient() {Id = 3, Name = "Fred Wells"});
            return collection;
        }

        /// <summary>
        /// This member and all those below throw, so design-time code must not save, delete,
        /// authenticate, or query licences or machine IDs.
        /// </summary>
        public int Save(Patient patient)
        {
            throw new System.NotImplementedException();
        }

        public bool Delete(Patient patient)
        {
            throw new System.NotImplementedException();
        }

        public bool Authenticate(string user, string password)
        {
            throw new System.NotImplementedException();
        }

        public bool SetPassword(string user, string newPassword)
        {
            throw new System.NotImplementedException();
        }

        public bool checkIfExists(string user)
        {
            throw new System.NotImplementedException();
        }

        public ValidateLicenseResult ValidateLicense()
        {
            throw new System.NotImplementedException();
        }

        public string GetMachineID()
        {
            throw new System.NotImplementedException();
        }

        public License GetLicense()
        {
            throw new System.NotImplementedException();
        }
    }
}
