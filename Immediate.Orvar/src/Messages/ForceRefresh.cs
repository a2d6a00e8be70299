/*
 * Internal message holding one Force flag, visible only inside this assembly.
 */
namespace Immediate.Orvar.Messages
{
    class ForceRefresh
    {
        public bool Force { get; set; }
    }
}
