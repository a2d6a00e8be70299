/*
 * Code-behind of a user control that only loads its XAML layout.
 */
namespace Immediate.Orvar.Views
{
    public partial class PatientEditView : System.Windows.Controls.UserControl
    {
        public PatientEditView()
        {
            InitializeComponent();
        }
    }
}
