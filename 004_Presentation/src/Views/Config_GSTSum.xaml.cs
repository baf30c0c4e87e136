/*
 * Builds the GST sum configuration page and binds it to a new view model instance.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_GSTSum : Page
    {
        public Config_GSTSum()
        {
            InitializeComponent();
            DataContext = new Config_GSTSumViewModel();
        }
    }
}
