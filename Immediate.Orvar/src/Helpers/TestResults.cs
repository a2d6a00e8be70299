/*
 * Plain data holders: a constant-monitor item with asterisk and correctness flags and a url, an
 * integer X/Y dot position, and a question Uri with its expected answer.
 */
namespace Immediate.Orvar.Helpers
{
    public class ConstantMonitorItem
    {
        public bool asterisk { get; set; }
        public string url { get; set; }
        public bool correct { get; set; }
    }

    public class DotPosition
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class SurrealityQuestion
    {
        public string Uri { get; set; }
        public bool correctAnswer { get; set; }
    }

}
