/*
 * Entity row holding a key string for a series; LicensingService reads the PU1 row and passes its
 * Value to SecureConfigManager.
 */
using System.ComponentModel.DataAnnotations;

namespace Immediate.Orvar.Data.DataObjects
{
    public class CryptoKey
    {
        [Key]
        public int ID { get; set; }
        [Required]
        public string Series { get; set; }
        [Required]
        public string Value { get; set; }
    }
}
