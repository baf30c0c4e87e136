/*
 * Code-behind for a page that edits an item's sales price settings: level, mode, round-off mode
 * and purchase-price basis pick lists, plus numeric value and round-off boxes. A host loads an
 * ItemDTO through setData and reads the result back with getData and entryDone; all state lives in
 * the view model. Esc and F2 run the view model's quit and save commands.
 */
using Controller.Constants;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Presentation.Views
{
    public partial class Config_ItemSalesPrice : Page
    {
        private readonly Config_ItemSalesPriceViewModel _viewModel;

        /// <summary>
        /// The view model is created before initializeControls because that method binds to the
        /// view model's option lists.
        /// </summary>
        public Config_ItemSalesPrice()
        {
            InitializeComponent();            
            _viewModel = new Config_ItemSalesPriceViewModel();
            this.DataContext = _viewModel;
            ThemeManager.Attach(this);          // <-- Apply theme colors
            initializeControls();
            this.PreviewKeyDown += page_PreviewKeyDown;

            // Focus is set on Loaded because the control cannot take keyboard focus before it is
            // in the visual tree.
            this.Loaded += (s, e) =>
            {
                TxtLevel.Focus();
            };
        }

        private void initializeControls()
        {
            LstLevel.ItemsSource = _viewModel.levelOptions;
            TxtLevel.BoxType = 4;
            TxtLevel.UpdateListBox(LstLevel, PopupLevel);
            TxtLevel.ShowListAtStartup = true;
            
            LstMode.ItemsSource = _viewModel.modeOptions;
            // Caps the box's element count at the number of options; with three mode options,
            // MaxElmt becomes 3.
            TxtMode.MaxElmt = _viewModel.modeOptions.Count;
            TxtMode.BoxType = 4;
            TxtMode.UpdateListBox(LstMode, PopupMode);
            TxtMode.ShowListAtStartup = true;

            LstRoundOffMode.ItemsSource = _viewModel.roundOffOptions;
            TxtRoundOffMode.MaxElmt = _viewModel.roundOffOptions.Count;
            TxtRoundOffMode.BoxType = 4;
            TxtRoundOffMode.UpdateListBox(LstRoundOffMode, PopupRoundOffMode);
            TxtRoundOffMode.ShowListAtStartup = true;

            LstPPBasis.ItemsSource = _viewModel.ppBasisOptions;
            TxtPPBasis.MaxElmt = _viewModel.ppBasisOptions.Count;
            TxtPPBasis.BoxType = 4;
            TxtPPBasis.UpdateListBox(LstPPBasis, PopupPPBasis);
            TxtPPBasis.ShowListAtStartup = true;

            TxtValue.BoxType = 1;
            TxtValue.MaxChar = 16;
            // The value box's decimal places follow CompSettings.CurDecimal, so they are read when
            // the page is built.
            TxtValue.MaxDecimal = CompSettings.CurDecimal;

            TxtRoundOffNearestVal.BoxType = 1;
            TxtRoundOffNearestVal.MaxChar = 3;
        }

        /// <summary>
        /// TxtLevel's MaxElmt is set here and not in initializeControls, so it matches the level
        /// list as it stands after the view model has loaded this item.
        /// </summary>
        public void setData(ItemDTO p_udtData, bool p_EnableMrp, bool p_EnableParam)
        {
            _viewModel.setData(p_udtData, p_EnableMrp, p_EnableParam);

            // Re-init level options count
            TxtLevel.MaxElmt = _viewModel.levelOptions.Count;
        }

        public ItemDTO getData()
        {
            return _viewModel.getData();
        }

        public bool entryDone => _viewModel.EntryDone;
        public Config_ItemSalesPriceViewModel viewModel => _viewModel;
        private void TxtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            _viewModel.txtSpecifyMarkup_LostFocus();
        }

        private void TxtRoundOffNearestVal_LostFocus(object sender, RoutedEventArgs e)
        {
            _viewModel.txtRoundOffNearestVal_LostFocus();
        }
        /// <summary>
        /// Keys pressed with Ctrl, Alt, Shift or Windows are ignored, so only a bare Esc or F2
        /// triggers quit or save.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // --- Only handle if no modifier key is pressed ---
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            if (e.Key == Key.Escape)
            {
                _viewModel.quitCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                _viewModel.saveCommand.Execute(null);
                e.Handled = true;
            }
        }


    }
}
