/*
 * Window code-behind that only builds its layout from XAML.
 */
namespace Immediate.Orvar.Views
{
    public partial class SurrealityMvvmView : System.Windows.Window
    {
        public SurrealityMvvmView()
        {
            InitializeComponent();
        }
    }
}
