/*
 * Plain holder of three strings: Date, Test and Path.
 */
namespace Immediate.Orvar.Helpers
{
    public class RaportDisplayHelper
    {
        public string Date { get; set; }
        public string Test { get; set; }
        public string Path { get; set; }
    }
}
