/*
 * Carries one squares result record; all fields are strings and stay null until set.
 */
namespace Dopdf.TemporaryHelpers
{
    public class SquaresResultHelper
    {
        public string date { get; set; }
        public string correctSequences { get; set; }
        public string correctLayouts { get; set; }
        public string averageFirstReaction { get; set; }
        public string averageTime { get; set; }
    }
}
