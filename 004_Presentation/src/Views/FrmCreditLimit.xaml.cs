/*
 * Edits whether a credit limit applies and the maximum credit allowed. The constructor creates the
 * view model, makes it the DataContext, turns its CloseRequested event into a back navigation and
 * maps F2 to the OK command. On load, the amount box is configured and bound, its enabled state is
 * synced to the toggle, and the toggle takes focus. The Checked and Unchecked handlers keep the
 * amount box enabled only while the toggle is on.
 */
using Controller.Constants;
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views;

/// <summary>
/// Interaction logic for FrmCreditLimit.xaml
/// </summary>
public partial class FrmCreditLimit : Page
{
    // ====================================================================
    // Fields
    // ====================================================================

    private FrmCreditLimitViewModel? _vm;

    // ====================================================================
    // Constructor
    // ====================================================================

    public FrmCreditLimit()
    {
        InitializeComponent();

        _vm = new FrmCreditLimitViewModel();
        this.DataContext = _vm;
        // Closing always means navigating back through the shared NavigationService instance.
        _vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

        Loaded += FrmCreditLimit_Loaded;
        PreviewKeyDown += (s, ev) =>
        {
            // F2 triggers OK here whatever modifiers are held, and it is marked handled even when
            // the command cannot execute.
            if (ev.Key == Key.F2)
            {
                if (_vm?.OkCommand?.CanExecute(null) == true) _vm.OkCommand.Execute(null);
                ev.Handled = true;
            }
        };
    }

    // ====================================================================
    // Initialization
    // ====================================================================

    private void FrmCreditLimit_Loaded(object sender, RoutedEventArgs e)
    {
        // The box is set up and bound before its enabled state is synced. The toggle is focused
        // last, so it keeps focus even when UpdateMaxCreditVisibility has just focused the amount
        // box.
        InitializeControls();
        UpdateMaxCreditVisibility();
        TglCreditLimit.Focus();
    }

    private void InitializeControls()
    {
        TxtMaxCreditAllowed.BoxType = 1;
        TxtMaxCreditAllowed.MaxChar = 15;
        TxtMaxCreditAllowed.MaxDecimal = CompSettings.CurDecimal;

        // The two-way binding with PropertyChanged pushes every keystroke straight to the view
        // model's MaximumCreditAllowed.
        TxtMaxCreditAllowed.SetBinding(QuaraNex.TextProperty, new System.Windows.Data.Binding("MaximumCreditAllowed")
        {
            Source = _vm,
            Mode = System.Windows.Data.BindingMode.TwoWay,
            UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
        });
    }

    // ====================================================================
    // Event Handlers
    // ====================================================================

    private void TglCreditLimit_Checked(object sender, RoutedEventArgs e)
    {
        UpdateMaxCreditVisibility();
    }

    private void TglCreditLimit_Unchecked(object sender, RoutedEventArgs e)
    {
        UpdateMaxCreditVisibility();
    }

    private void UpdateMaxCreditVisibility()
    {
        // Only a value of true enables the box; false and null both disable it and set DoubleVal
        // to 0, so a disabled box holds zero.
        if (TglCreditLimit.IsChecked == true)
        {
            TxtMaxCreditAllowed.IsEnabled = true;
            TxtMaxCreditAllowed.Focus();
        }
        else
        {
            TxtMaxCreditAllowed.IsEnabled = false;
            TxtMaxCreditAllowed.DoubleVal = 0;
        }
    }
}
