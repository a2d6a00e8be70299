/*
 * Contracts for the data layer. One interface checks and stores a license against this machine's
 * fingerprint; the other covers patient records and user logins. ValidateLicenseResult reports how
 * a license check or store ended.
 */
using System.Collections.ObjectModel;
using Immediate.Orvar.Data.DataObjects;

namespace Immediate.Orvar.Data.Interfaces
{
    /// <summary>
    /// The numbers are fixed explicitly, so each outcome keeps its value even if members are
    /// reordered.
    /// </summary>
    public enum ValidateLicenseResult:int
    {
        LicenseOK=0,
        LicenseMissing=1,
        PublicKeyMissing=2,
        InvalidLicense=3,
        InternalError=4
    }

    public interface ILicensingService
    {
        ValidateLicenseResult ValidateLicense();
        string GetMachineID();
        string GetOldMachineID();
        string GetVersion();
        string GetLicensingSerivceURL();
        ValidateLicenseResult StoreLicense();
    }

    public interface IOrvarService
    {
        /// <summary>
        /// Implementations may return null rather than an empty collection when loading fails.
        /// </summary>
        ObservableCollection<Patient> Refresh();
        int Save(Patient patient);
        bool Delete(Patient patient);
        bool Authenticate(string user, string password);
        bool SetPassword(string user, string newPassword);
        bool checkIfExists(string user);
    }
}
