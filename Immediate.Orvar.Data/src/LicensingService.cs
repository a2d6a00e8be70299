/*
 * Checks and stores a license tied to the machine fingerprint, and reads settings from an
 * encrypted config file. The license and public key are rows in OrvarContext whose Series is PU1.
 * ValidateLicense compares the stored license with the current and the old fingerprint.
 * StoreLicense replaces that row with the current fingerprint. GetVersion and
 * GetLicensingSerivceURL decrypt the file named by the SecureConfigFile app setting, using the
 * stored public key.
 */
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Data.Interfaces;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Immediate.Orvar.Data
{
    public class LicensingService: ILicensingService
    {
        static private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Series value shared by the license row and the key row, so both are looked up with the
        /// same filter.
        /// </summary>
        static string PU1_SERIES = "PU1";

        /// <summary>
        /// Most failures come back as InternalError, including a database error or more than one
        /// PU1 row, which makes SingleOrDefault throw.
        /// </summary>
        public ValidateLicenseResult ValidateLicense()
        {
            try
            {
                using(var context = new OrvarContext())
                {
                    var l = context.Licenses.SingleOrDefault(x => x.Series == PU1_SERIES);
                    if(l == null)
                    {
                        log.Trace("licence not found");
                        return ValidateLicenseResult.LicenseMissing;
                    }

                    // GetMachineID returns null when the fingerprint cannot be computed, so this
                    // test fails and the old fingerprint is tried next.
                    if(l.Value == GetMachineID())
                    {
                        log.Trace("licence confirmed correct");
                        return ValidateLicenseResult.LicenseOK;
                    }

                    // Accepts a license bound to the older fingerprint scheme, so a license stored
                    // under the old scheme still validates.
                    if(l.Value == GetOldMachineID())
                    {
                        log.Trace("licence confirmed correct");
                        return ValidateLicenseResult.LicenseOK;
                    }

                    log.Trace("Invalid Licence detected");
                    return ValidateLicenseResult.InvalidLicense;
                }
            }
            catch(Exception ex)
            {
                log.Error("VerifyLicense failed", ex);
                return ValidateLicenseResult.InternalError;
            }

        }

        /// <summary>
        /// Unlike the license methods, this has no try/catch, so database, file-read and decryption
        /// errors reach the caller. It returns null when the key row is missing and an empty string
        /// when the file is missing.
        /// </summary>
        public string GetLicensingSerivceURL()
        {
            log.Trace("Getting License Service URL");
            using(var context = new OrvarContext())
            {
                var pk = context.KeyStore.SingleOrDefault(x => x.Series == PU1_SERIES);
                if(pk == null)
                {
                    log.Trace("Public key not found");
                    return null;
                }

                // The stored key Value is what lets LoadConfig read the secure config text.
                Baldr.Client.SecureConfigManager scm = new Baldr.Client.SecureConfigManager(pk.Value);

                // If the setting is absent, filename is null, File.Exists returns false, and the
                // method returns an empty string.
                string filename = System.Configuration.ConfigurationManager.AppSettings["SecureConfigFile"];
                if(System.IO.File.Exists(filename))
                {
                    log.Trace("Reading secure config: {0} ",filename);
                    var text = System.IO.File.ReadAllText(filename);
                    var config = scm.LoadConfig(text);
                    var url = config.GetValue("APIUrl");
                    log.Trace("Returning WS: {0}",url);
                    return url;
                }
                else
                {
                    log.Error("Secure config not found under: {0}",filename);
                    return "";
                }
            }
        }

        /// <summary>
        /// Same flow as GetLicensingSerivceURL, but reads the Version entry. The result is null if
        /// the key is missing and an empty string if the file is missing.
        /// </summary>
        public string GetVersion()
        {
            log.Trace("Getting Version");
            using(var context = new OrvarContext())
            {
                var pk = context.KeyStore.SingleOrDefault(x => x.Series == PU1_SERIES);
                if(pk == null)
                {
                    log.Trace("Public key not found");
                    return null;
                }

                Baldr.Client.SecureConfigManager scm = new Baldr.Client.SecureConfigManager(pk.Value);

                string filename = System.Configuration.ConfigurationManager.AppSettings["SecureConfigFile"];
                if(System.IO.File.Exists(filename))
                {
                    log.Trace("Reading secure config: {0} ",filename);
                    var text = System.IO.File.ReadAllText(filename);
                    var config = scm.LoadConfig(text);
                    var version = config.GetValue("Version");
                    log.Trace("Returning Version: {0}",version);
                    return version;
                }
                else
                {
                    log.Error("Secure config not found under: {0}",filename);
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the fingerprint fails, so callers compare against
        /// null without a try/catch.
        /// </summary>
        public string GetMachineID()
        {
            log.Trace("Getting MachineID");
            try
            {
                var id = Baldr.Client.FingerPrint.Value();
                log.Trace("MachineID: {0}", id);
                return id;
            }
            catch(Exception ex)
            {
                log.Error("Calculating machine ID failed",ex);
                return null;
            }
        }

        /// <summary>
        /// Same contract as GetMachineID, using the older fingerprint algorithm.
        /// </summary>
        public string GetOldMachineID()
        {
            log.Trace("Getting Old MachineID");
            try
            {
                var id = Baldr.Client.OldFingerPrint.Value();
                log.Trace("Old MachineID: {0}", id);
                return id;
            }
            catch(Exception ex)
            {
                log.Error("Calculating old machine ID failed",ex);
                return null;
            }
        }

        /// <summary>
        /// This method is not in ILicensingService. Null means either no PU1 row or a failed query,
        /// and the log is the only way to tell which.
        /// </summary>
        public License GetLicense()
        {
            try
            {
                using(var context = new OrvarContext())
                {
                    log.Trace("Getting licence");
                    var license = context.Licenses.SingleOrDefault(x => x.Series == PU1_SERIES);
                    return license;
                }
            }
            catch(Exception ex)
            {
                log.Error("GetLicense failed",ex);
                return null;
            }
        }

        /// <summary>
        /// Binds the license to this machine by saving the current fingerprint; it checks nothing
        /// beforehand.
        /// </summary>
        public ValidateLicenseResult StoreLicense()
        {
            try
            {
                using(var context = new OrvarContext())
                {
                    log.Trace("Store licence called");

                    // If GetMachineID returned null, the required Value fails validation in
                    // SaveChanges and the method returns InternalError.
                    var license = new DataObjects.License() 
                    { 
                        Series = PU1_SERIES, 
                        Value = GetMachineID() 
                    };

                    // Removing the existing row keeps a single PU1 license, so later
                    // SingleOrDefault calls do not throw.
                    var old = context.Licenses.SingleOrDefault(x => x.Series == PU1_SERIES);
                    if(old != null)
                    {
                        context.Licenses.Remove(old);
                    }

                    context.Licenses.Add(license);
                    // The remove and the add are saved together in this one call.
                    context.SaveChanges();
                    log.Trace("licence stored correctly");
                    
                    return ValidateLicenseResult.LicenseOK;
                }
            }
            catch(Exception ex)
            {
                log.Error("Storing license failed",ex);
                return ValidateLicenseResult.InternalError;
            }
        }
    }
}
