using System.Windows;

namespace Immediate.Orvar
{
    public partial class App : Application
    {
    }
}
