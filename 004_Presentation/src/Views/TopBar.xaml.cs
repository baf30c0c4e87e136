/*
 * Top bar user control that only loads its XAML and registers itself with ThemeManager.
 */
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class TopBar : System.Windows.Controls.UserControl
    {
        public TopBar()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
        }
    }
}
