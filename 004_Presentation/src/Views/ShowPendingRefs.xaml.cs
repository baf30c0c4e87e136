/*
 * Loads its XAML and binds it to a new ShowPendingRefsViewModel, with no other logic.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class ShowPendingRefs : Page
    {
        public ShowPendingRefs()
        {
            InitializeComponent();
            DataContext = new ShowPendingRefsViewModel();
        }
    }
}
