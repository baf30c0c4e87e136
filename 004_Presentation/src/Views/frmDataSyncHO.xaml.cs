/*
 * Code-behind for a WPF page that sets up HO sync. It accepts a view model or builds a default
 * one, makes the view model's close request navigate back, maps Escape to QuitCommand, and calls
 * OnViewClosing when the page unloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views;

public partial class frmDataSyncHO : Page
{
    private frmDataSyncHOViewModel vm;

    /// <summary>
    /// Delegates to the other constructor with a new view model.
    /// </summary>
    public frmDataSyncHO()
        : this(new frmDataSyncHOViewModel()) { }

    public frmDataSyncHO(frmDataSyncHOViewModel viewModel)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        vm = viewModel;
        DataContext = vm;
        vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        PreviewKeyDown += page_PreviewKeyDown;

        // Notify the view model when the page is unloaded.
        Unloaded += (s, e) => vm.OnViewClosing();
    }

    /// <summary>
    /// PreviewKeyDown tunnels, so the page sees Escape before the focused child does. The key is
    /// marked handled even when QuitCommand cannot execute.
    /// </summary>
    private void page_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            if (vm.QuitCommand.CanExecute(null)) vm.QuitCommand.Execute(null);
            e.Handled = true;
        }
    }
}
