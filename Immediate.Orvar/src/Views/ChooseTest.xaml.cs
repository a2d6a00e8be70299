/*
 * Lets a view model close the window without referencing the concrete view.
 */
namespace Immediate.Orvar.Views
{
	public interface IChooseTest
	{
		void CloseWindow();
	}
}

namespace Immediate.Orvar.Views
{
	public partial class ChooseTestView : System.Windows.Window, IChooseTest
	{
		public ChooseTestView()
		{
			InitializeComponent();
		}

		public void CloseWindow()
		{
			Close();
		}
	}
}
