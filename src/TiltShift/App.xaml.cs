using System.Windows;

namespace TiltShift
{
    public partial class App : Application
    {
    }
}
