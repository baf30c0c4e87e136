/*
 * Lets the user set a default broker and a default commission for an account or item master
 * record. The constructor creates the view model, makes it the DataContext and sets up the
 * broker-name and mode dropdown boxes and the commission boxes. It then hooks page loading and key
 * handling. The setData methods copy a DTO's broker fields into the view model, and the getData
 * methods copy them back. When a switch is off, getData clears every field that depends on it.
 */
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Controller.DTOs;

using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Presentation.Views;

/// <summary>
/// Interaction logic for FrmBrokerDetails.xaml
/// </summary>
public partial class FrmBrokerDetails : Page
{
    // ====================================================================
    // Fields
    // ====================================================================

    private FrmBrokerDetailsViewModel? _vm;
    public FrmBrokerDetailsViewModel? ViewModel => _vm;

    // ====================================================================
    // Constructor
    // ====================================================================

    public FrmBrokerDetails()
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        ThemeManager.Attach(PopupBrokerNameCard);
        ThemeManager.Attach(LstBrokerName);
        ThemeManager.Attach(PopupModeCard);
        ThemeManager.Attach(LstMode);

        // The view model must exist before initializeDropdowns runs, because that method reads
        // _vm.ModeOptions through a null-forgiving operator.
        _vm = new FrmBrokerDetailsViewModel();
        this.DataContext = _vm;

        initializeDropdowns();
        this.Loaded += frmBrokerDetailsLoaded;
        this.PreviewKeyDown += page_PreviewKeyDown;
    }

    private void page_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // F2 runs the OK command only when no modifier is held and the command can execute. The
        // key is marked handled either way, so other handlers never see a bare F2.
        if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
        {
            if (_vm?.OkCommand?.CanExecute(null) == true) _vm.OkCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            // Escape cancels whatever modifiers are held.
            _vm?.Cancel();
            e.Handled = true;
        }
        else if (e.Key == Key.Return)
        {
            // Toggle checkbox if focused — consume Return for this component.
            if (Keyboard.FocusedElement is System.Windows.Controls.Primitives.ToggleButton tb)
            {
                // A null IsChecked counts as false, so an indeterminate toggle becomes checked.
                // Return is consumed only when a toggle button has focus; otherwise it passes on.
                tb.IsChecked = !(tb.IsChecked ?? false);
                e.Handled = true;
            }
        }
    }

    // ====================================================================
    // Initialization
    // ====================================================================

    private void frmBrokerDetailsLoaded(object sender, RoutedEventArgs e)
    {
        // Focus Broker Name if visible, otherwise Brokerage Mode.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            // This runs queued at Loaded priority rather than inside the handler itself. TxtMode
            // gets focus whenever TxtBrokerName is not visible, for example when it or an ancestor
            // is hidden.
            var focusTarget = TxtBrokerName.IsVisible ? (UIElement)TxtBrokerName : TxtMode;
            focusTarget.Focus();
            Keyboard.Focus(focusTarget);
        }), DispatcherPriority.Loaded);
    }

    private void initializeDropdowns()
    {
        // Broker name dropdown
        LstBrokerName.Visibility = Visibility.Visible;
        // The broker box's MaxElmt of 10 matches the browse helper's MaxElmt set below.
        TxtBrokerName.MaxChar = 40;
        TxtBrokerName.MaxElmt = 10;
        TxtBrokerName.ShowListAtStartup = true;

        // The browse helper is fully configured before it is handed to TxtBrokerName through
        // UpdateBrowse.
        var browse = new CBrHelp1();
        browse.MaxElmt = 10;
        browse.ShowAllMasters = false;
        browse.RecType = 15;

        TxtBrokerName.MasterType = MasterConstants.BROKER_MAST;
        TxtBrokerName.UpdateBrowse(browse, false);
        TxtBrokerName.UpdateListBox(LstBrokerName);
        TxtBrokerName.BoxType = 5;

        // Mode dropdown (static options)
        LstMode.Visibility = Visibility.Visible;
        LstMode.Visibility = Visibility.Visible;
        TxtMode.MaxChar = 50;
        TxtMode.MaxElmt = 3;
        TxtMode.ShowListAtStartup = true;
        // The mode list is filled from the view model's ModeOptions rather than from a master
        // browse.
        LstMode.ItemsSource = _vm!.ModeOptions;
        TxtMode.UpdateListBox(LstMode);
        TxtMode.BoxType = 4;

        // Commission numeric boxes
        TxtCommission.BoxType = 1;
        // Both commission boxes use the same CompSettings.CurDecimal that setData uses when
        // formatting Commission, so the box precision and the displayed text agree.
        TxtCommission.MaxDecimal = CompSettings.CurDecimal;
        TxtCommissionAmount.BoxType = 1;
        TxtCommissionAmount.MaxDecimal = CompSettings.CurDecimal;
    }

    private bool isNavigationBypass()
    {
        // While the left button is pressed, this walks up the visual tree from the element under
        // the mouse. It returns true if any ancestor is the top bar, side bar, menu master or
        // window control buttons. It returns false when no button is pressed or no such ancestor
        // is found.
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
            DependencyObject? current = Mouse.DirectlyOver as DependencyObject;
            while (current != null)
            {
                if (current is Controls.TopBarMenuMaster
                    || current is TopBar
                    || current is SideBar
                    || current is Controls.WindowControlButtons)
                {
                    return true;
                }
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
        }
        return false;
    }

    // ====================================================================
    // Data Methods
    // ====================================================================

    public void setDataForAccMast(AccountDTO? dto, int mode)
    {
        // A null DTO leaves the view model unchanged.
        if (dto == null) return;
        _vm.SpecifyDefaultBroker = dto.BrokerAssigned;
        _vm.BrokerName = dto.BrokerName ?? "";
        _vm.FreezeBroker = dto.FreezeBroker;
        _vm.SpecifyDefaultCommission = dto.DefaultBrokerage;
        _vm.Mode = CommonFnc.getBrokerageType2Str(dto.BrokerageMode);
        // The amount is formatted with CurDecimal places, so Brokerage 2.5 with CurDecimal 3
        // becomes "2.500".
        _vm.Commission = dto.Brokerage.ToString(string.Format("F{0}", CompSettings.CurDecimal));
        _vm.FreezeCommission = dto.FreezeBrokerage;
    }

    public AccountDTO getDataForAccMast(AccountDTO dto)
    {
        // A null argument is replaced by a new AccountDTO, so the caller always gets a filled
        // object back.
        if (dto == null) dto = new AccountDTO();
        dto.BrokerAssigned = _vm.SpecifyDefaultBroker;
        // BrokerAssigned gates every other field, and DefaultBrokerage gates mode, amount and
        // freeze. Fields under a switch that is off are reset to "", false or 0, so stale values
        // are never written back.
        if (dto.BrokerAssigned)
        {
            dto.BrokerName = _vm.BrokerName;
            dto.FreezeBroker = _vm.FreezeBroker;
            dto.DefaultBrokerage = _vm.SpecifyDefaultCommission;
            if (dto.DefaultBrokerage)
            {
                dto.BrokerageMode = CommonFnc.getBrokerageStr2Type(_vm.Mode);
                // Commission is parsed with the current culture. Empty or unparsable text, such as
                // "abc", is stored as 0.
                dto.Brokerage = double.TryParse(_vm.Commission, out double amt) ? amt : 0;
                dto.FreezeBrokerage = _vm.FreezeCommission;
            }
            else
            {
                dto.BrokerageMode = 0;
                dto.Brokerage = 0;
                dto.FreezeBrokerage = false;
            }
        }
        else
        {
            dto.BrokerName = "";
            dto.FreezeBroker = false;
            dto.DefaultBrokerage = false;
            dto.BrokerageMode = 0;
            dto.Brokerage = 0;
            dto.FreezeBrokerage = false;
        }
        return dto;
    }

    /// <summary>
    /// This mirrors setDataForAccMast field for field, for ItemDTO.
    /// </summary>
    public void setDataForItemMast(ItemDTO? dto, int mode)
    {
        if (dto == null) return;
        _vm.SpecifyDefaultBroker = dto.BrokerAssigned;
        _vm.BrokerName = dto.BrokerName ?? "";
        _vm.FreezeBroker = dto.FreezeBroker;
        _vm.SpecifyDefaultCommission = dto.DefaultBrokerage;
        _vm.Mode = CommonFnc.getBrokerageType2Str(dto.BrokerageMode);
        _vm.Commission = dto.Brokerage.ToString(string.Format("F{0}", CompSettings.CurDecimal));
        _vm.FreezeCommission = dto.FreezeBrokerage;
    }

    /// <summary>
    /// This follows the same gating and reset rules as getDataForAccMast. A null argument yields a
    /// new ItemDTO.
    /// </summary>
    public ItemDTO getDataForItemMast(ItemDTO dto)
    {
        if (dto == null) dto = new ItemDTO();
        dto.BrokerAssigned = _vm.SpecifyDefaultBroker;
        if (dto.BrokerAssigned)
        {
            dto.BrokerName = _vm.BrokerName;
            dto.FreezeBroker = _vm.FreezeBroker;
            dto.DefaultBrokerage = _vm.SpecifyDefaultCommission;
            if (dto.DefaultBrokerage)
            {
                dto.BrokerageMode = CommonFnc.getBrokerageStr2Type(_vm.Mode);
                dto.Brokerage = double.TryParse(_vm.Commission, out double amt) ? amt : 0;
                dto.FreezeBrokerage = _vm.FreezeCommission;
            }
            else
            {
                dto.BrokerageMode = 0;
                dto.Brokerage = 0;
                dto.FreezeBrokerage = false;
            }
        }
        else
        {
            dto.BrokerName = "";
            dto.FreezeBroker = false;
            dto.DefaultBrokerage = false;
            dto.BrokerageMode = 0;
            dto.Brokerage = 0;
            dto.FreezeBrokerage = false;
        }
        return dto;
    }
}
