/*
 * Entity for a patient record, stored through OrvarContext.Patients. Name is the only required
 * field, and every other field, Birthday and Sex included, is a free-form string.
 */
using System.ComponentModel.DataAnnotations;

namespace Immediate.Orvar.Data.DataObjects {
    public class Patient {
        public Patient() {
            //empty constructor is neccessary for correct working of EF assembly. Do not delete.
        }

        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Entity Framework checks these attributes on SaveChanges, so a missing Name or one longer
        /// than 30 characters makes OrvarService.Save throw internally and return -1.
        /// </summary>
        [Required]
        [StringLength(30)]
        public string Name { get; set; }

        public string Surname { get; set; }

        public string Address { get; set; }

        public string PESEL { get; set; }

        public string ExtraData { get; set; }

        public string Phone { get; set; }

        public string Birthday { get; set; }

        public string Sex { get; set; }

        /// <summary>
        /// Copies every property from p onto this instance, Id included. OrvarService.Save calls
        /// this on the tracked row it found by the same Id, so the copied Id leaves the key
        /// unchanged.
        /// </summary>
        public void Update(Patient p)
        {
            Id = p.Id;
            Name = p.Name;
            Address = p.Address;
            PESEL = p.PESEL;
            Surname = p.Surname;
            ExtraData = p.ExtraData;
            Phone = p.Phone;
            Birthday = p.Birthday;
            Sex = p.Sex;
        }
    }
}
