/*
 * Code-behind for a page that binds a new ConfigStdDoc1ViewModel as its data context and listens
 * on the tunnelling PreviewKeyDown event, so Escape pressed anywhere on the page navigates back
 * and is marked handled.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class ConfigStdDoc1 : Page
    {
        public ConfigStdDoc1()
        {
            InitializeComponent();
            DataContext = new ConfigStdDoc1ViewModel();
            var vm = (ConfigStdDoc1ViewModel)DataContext;
            this.PreviewKeyDown += (s, e) =>
            {
                // Escape support
                if (e.Key == Key.Escape)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                    return;
                }
            };
        }

    }
}
