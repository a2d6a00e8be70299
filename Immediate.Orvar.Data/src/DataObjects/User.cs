/*
 * Entity row for a login; OrvarService finds it by Username and compares PasswordHash with the
 * string it is given.
 */
using System.ComponentModel.DataAnnotations;

namespace Immediate.Orvar.Data.DataObjects
{
    public class User
    {
        [Key]
        public int ID { get; set; }
        [Required]
        public string Username { get; set; }
        [Required]
        public string PasswordHash { get; set; }
    }
}
