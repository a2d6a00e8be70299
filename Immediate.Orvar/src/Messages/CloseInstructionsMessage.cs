/*
 * Carries one Close flag and has no behaviour of its own.
 */
namespace Immediate.Orvar.Messages
{
    public class CloseInstructionsMessage
    {
        public bool Close { get; set; }
    }
}
