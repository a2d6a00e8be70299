/*
 * Entity Framework context exposing the four tables. Every service method opens its own
 * short-lived instance in a using block.
 */
using Immediate.Orvar.Data.DataObjects;
using System.Data.Entity;

namespace Immediate.Orvar.Data
{
    public class OrvarContext:DbContext
    {
        public DbSet<Patient> Patients { get; set; }
        public DbSet<User> Users { get; set; }
        /// <summary>
        /// LicensingService reads the public key from this set, which maps CryptoKey rows.
        /// </summary>
        public DbSet<CryptoKey> KeyStore { get; set; }

        public DbSet<License> Licenses { get; set; }
    }
}
