/*
 * Patient and user operations over OrvarContext. Each method opens a new context, does its work
 * and saves inside it. Any exception is logged and turned into a sentinel: null, -1 or false. As a
 * result, callers cannot tell a failure from a normal negative answer.
 */
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Data.Interfaces;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Immediate.Orvar.Data {

    public class OrvarService : IOrvarService {

        private static Logger log = LogManager.GetCurrentClassLogger();

        public OrvarService() {
            log.Trace("Creating OrvarService");
        }

        /// <summary>
        /// Loads every patient into a new collection. On any error it returns null, not an empty
        /// collection.
        /// </summary>
        public ObservableCollection<Patient> Refresh() {
            try {
                log.Trace("Refresh Patients called");
                var result = new ObservableCollection<Patient>();
                using (var context = new OrvarContext()) {
                    context.Patients.ToList().ForEach(x => result.Add(x));
                    // The Count here runs a second database query, used only for the log message.
                    log.Trace("Found {0} patients", context.Patients.Count());
                    return result;
                }
            } catch (Exception e) {
                log.Error("Refresh failed", e);
                return null;
            }
        }

        /// <summary>
        /// Upserts by Id and returns the stored Id, or -1 on any failure, including a null
        /// argument, because the throw below is caught by the surrounding catch.
        /// </summary>
        public int Save(Patient patient) {
            try {
                log.Trace("Saving patient started");
                if (patient == null) {
                    log.Error("Patient is null");
                    throw new ArgumentNullException("Patient cannot be null");
                }
                log.Trace("Saving patient id={0}", patient.Id);
                using (var context = new OrvarContext()) {
                    var p = context.Patients.SingleOrDefault(x => x.Id == patient.Id);
                    if (p == null) {
                        log.Trace("New patient. Adding to db");
                        // Any Id with no matching row is reset so the database assigns a new key.
                        // For example, a patient sent with Id 42 that is missing from the table is
                        // inserted, and the returned Id can differ from 42.
                        patient.Id = 0;
                        var k = context.Patients.Add(patient);
                        context.SaveChanges();
                        return k.Id;
                    } else {
                        log.Trace("Existing patient, editing");
                        // Copies the incoming values onto the tracked row, so SaveChanges writes
                        // them as an update.
                        p.Update(patient);

                        context.SaveChanges();
                        return p.Id;
                    }
                }
            } catch (Exception e) {
                log.Error("Save failed.", e);
                return -1;
            }
        }

        /// <summary>
        /// Returns false both when no row matches the Id and when an error occurs, including a null
        /// argument.
        /// </summary>
        public bool Delete(Patient patient) {
            try {
                log.Trace("Starting delete");
                if (patient == null) {
                    throw new ArgumentNullException("Patient cannot be null");
                }
                using (var context = new OrvarContext()) {
                    var p = context.Patients.SingleOrDefault(x => x.Id == patient.Id);
                    if (p == null) {
                        log.Debug("No patient with id={0} found in database", patient.Id);
                        return false;
                    } else {
                        context.Patients.Remove(p);
                        context.SaveChanges();
                        return true;
                    }
                }
            } catch (Exception e) {
                log.Error("Delete patient failed.", e);
                return false;
            }
        }

        /// <summary>
        /// The password argument is compared as given with the stored PasswordHash. It therefore
        /// has to be in the same form that SetPassword stored.
        /// </summary>
        public bool Authenticate(string user, string password) {
            try {
                using (var context = new OrvarContext()) {
                    var u = context.Users.SingleOrDefault(x => String.Equals(x.Username, user));
                    // A missing user and a wrong password both return false. Duplicate usernames
                    // make SingleOrDefault throw, so they also return false.
                    if (u != null && String.Equals(u.PasswordHash, password)) {
                        log.Trace("Authentication successful");
                        return true;
                    } else {
                        log.Trace("Authentication failed");
                        return false;
                    }
                }
            } catch (Exception e) {
                log.Error("Authenticate failed.", e);
                return false;
            }
        }

        /// <summary>
        /// Creates the user when absent, otherwise replaces the stored value. It returns false only
        /// when an exception occurs, such as a null user failing the Required check.
        /// </summary>
        public bool SetPassword(string user, string newPassword) {
            try {
                log.Trace("Starting SetPassword for user={0}", user);
                using (var context = new OrvarContext()) {
                    var u = context.Users.SingleOrDefault(x => String.Equals(x.Username, user));
                    if (u == null) {
                        log.Trace("User {0} does not exist. Adding user to database", user);
                        // newPassword is stored exactly as passed, in the PasswordHash column.
                        var k = new User() { Username = user, PasswordHash = newPassword };
                        context.Users.Add(k);
                        context.SaveChanges();
                        return true;
                    } else {
                        log.Trace("User {0} exists. Changing password", user);
                        u.PasswordHash = newPassword;
                        context.SaveChanges();
                        return true;
                    }
                }
            } catch (Exception e) {
                log.Error("Set password failed.", e);
                return false;
            }
        }

        /// <summary>
        /// Returns false for an unknown user and also on any error, including duplicate usernames.
        /// </summary>
        public bool checkIfExists(string user) {
            try {
                log.Trace("Checking if user={0}", user);
                using (var context = new OrvarContext()) {
                    var u = context.Users.SingleOrDefault(x => String.Equals(x.Username, user));
                    if (u == null) { return false; } else { return true; }
                };
            } catch (Exception ex) {
                log.Error("Exist Check Failed", ex);
                return false;
            }
        }
    }
}
