/*
 * Carries one dot test result; all five values are strings, so nothing here parses or checks them.
 */
namespace Dopdf.TemporaryHelpers
{
    public class DotResultHelper
    {
        public string date { get; set; }
        public string timeElapsed { get; set; }
        public string correctAnswers { get; set; }
        public string wrongAnswers { get; set; }
        public string timeAverage { get; set; }
    }
}
