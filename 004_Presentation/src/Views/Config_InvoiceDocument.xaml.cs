/*
 * Builds the invoice document configuration page around one view model, which it creates and binds
 * in the constructor. The page then turns view model close requests and the Escape key into back
 * navigation. It also turns tree view selections into a document type and format name on the view
 * model.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_InvoiceDocument : Page
    {
        private Config_InvoiceDocumentViewModel viewModel;
        public Config_InvoiceDocument()
        {
            InitializeComponent();
            viewModel = new Config_InvoiceDocumentViewModel();
            this.DataContext = viewModel;

            // Close requests go back only when the page's frame has history to return to.
            viewModel.RequestClose += ViewModel_RequestClose;
            // PreviewKeyDown tunnels, so the page sees Escape before child controls; marking it
            // handled stops further processing.
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            };
        }

        private void ViewModel_RequestClose(object sender, System.EventArgs e)
        {
            // NavigationService is null when the page is not hosted in a navigation container.
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        private void TvDocumentTypes_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // A selection that is not a TreeViewItem leaves the view model unchanged.
            if (e.NewValue is TreeViewItem selectedItem)
            {
                var headerStr = selectedItem.Header?.ToString() ?? string.Empty;
                this.viewModel.SelectedDocumentType = headerStr;
                this.viewModel.SelectedFormatName = string.Empty;

                // For example, child "A" under parent "B" gives type "B" and format "A"; a
                // top-level item keeps its own header as type and an empty format.
                if (selectedItem.Parent is TreeViewItem parentItem)
                {
                    this.viewModel.SelectedDocumentType = parentItem.Header?.ToString() ?? string.Empty;
                    this.viewModel.SelectedFormatName = headerStr;
                }
            }
        }
    }
}
