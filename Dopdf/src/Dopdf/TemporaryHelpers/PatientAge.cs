/*
 * Holds an age as separate integer years, months and days.
 */
namespace Dopdf.TemporaryHelpers
{
    public class PatientAge
    {
        public int years { get; set; }

        public int months { get; set; }
        public int days { get; set; }
    }
}
