/*
 * Code-behind whose constructor only builds the window declared in XAML.
 */
using System.Windows;

namespace TiltShift
{
    public partial class wndMessage : Window
    {
        public wndMessage()
        {
            InitializeComponent();
        }
    }
}
