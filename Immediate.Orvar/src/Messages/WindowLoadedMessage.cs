/*
 * Carries no data; its type alone is the signal.
 */
namespace Immediate.Orvar.Messages
{
    public class WindowLoadedMessage
    {
    }
}
