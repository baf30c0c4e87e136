/*
 * Sets up the help page: it attaches the theme, binds a HelpLegalViewModel, and after loading
 * moves keyboard focus to the first video card. If any lookup along the way finds nothing, the
 * page loads without moving focus.
 */
using System;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class CreateHelpPage : Page
    {
        public CreateHelpPage()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            this.DataContext = new HelpLegalViewModel();

            // Ensure the first card is focused on open
            this.Loaded += (s, e) =>
            {
                // Deferred at Input priority because on Loaded the item containers may not yet
                // exist, and ContainerFromIndex returns null until they are generated.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Find the first card in visual tree and give it focus
                    var itemsControl = this.VideoCardsControl;
                    if (itemsControl != null)
                    {
                        var firstPresenter = itemsControl.ItemContainerGenerator.ContainerFromIndex(0) as ContentPresenter;
                        if (firstPresenter != null && VisualTreeHelper.GetChildrenCount(firstPresenter) > 0)
                        {
                            // The first visual child of the container is expected to be a Border;
                            // any other template root makes the cast null, and no focus is set.
                            var card = VisualTreeHelper.GetChild(firstPresenter, 0) as Border;
                            card?.Focus();
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }
    }
}
