/*
 * User control code-behind whose only work is loading its XAML.
 */
namespace Immediate.Orvar.Views
{
    public partial class ResultsView : System.Windows.Controls.UserControl
    {
        public ResultsView()
        {
            InitializeComponent();
        }
    }
}
