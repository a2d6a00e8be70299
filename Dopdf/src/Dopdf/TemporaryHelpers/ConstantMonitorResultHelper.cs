/*
 * Carries one result record whose every field, including the counts and times, is held as text.
 */
namespace Dopdf.TemporaryHelpers
{
    public class ConstantMonitorResultHelper
    {
        public string date { get; set; }
        public string correctAnswers { get; set; }
        public string overreact { get; set; }
        public string noReaction { get; set; }
        public string averageTime { get; set; }
        public string testType { get; set; }
    }
}
