/*
 * Carries the target view's name as a plain string.
 */
namespace Immediate.Orvar.Messages
{
    public class SwitchViewMessage
    {
        public string ViewName { get; set; }
    }
}
