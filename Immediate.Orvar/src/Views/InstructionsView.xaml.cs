/*
 * Instructions window code-behind that only loads its XAML-defined layout.
 */
namespace Immediate.Orvar.Views
{
    public partial class InstructionsView : System.Windows.Window
    {
        public InstructionsView()
        {
            InitializeComponent();
        }
    }
}
