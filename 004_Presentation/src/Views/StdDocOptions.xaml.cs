using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>A Configure button's group of print switches (StdDocOptionsViewModel).</summary>
    public partial class StdDocOptions : Page
    {
        public StdDocOptions(StdDocOptionsViewModel vm)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            DataContext = vm;
        }
    }
}
