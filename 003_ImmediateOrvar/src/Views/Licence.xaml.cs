/*
 * Close request that also passes a closeApp flag to the implementing view.
 */
namespace Immediate.Orvar.Views
{
    public interface ILicence
    {
        void CloseWindow(bool closeApp);
    }
}
