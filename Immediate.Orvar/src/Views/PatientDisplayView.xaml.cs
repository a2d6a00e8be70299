/*
 * User control code-behind that only builds its XAML-defined content.
 */
namespace Immediate.Orvar.Views
{
    public partial class PatientDisplayView : System.Windows.Controls.UserControl
    {
        public PatientDisplayView()
        {
            InitializeComponent();
        }
    }
}
