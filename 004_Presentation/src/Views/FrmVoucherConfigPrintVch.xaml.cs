using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
	public partial class FrmVoucherConfigPrintVch : Page
	{
		public FrmVoucherConfigPrintVch()
		{
            InitializeComponent();
            ThemeManager.Attach(this);
            var vm = new FrmVoucherConfigPrintVchViewModel();
            DataContext = vm;
            Title = vm.SectionTitle;

            // Uses the vm captured here, not DataContext. The key is marked handled only when a
            // save actually runs.
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    if (vm?.SaveCommand?.CanExecute(null) ?? false)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };

            // Must run after DataContext is set, because it reads the view model from there.
            initializeControls();

            // Set keyboard focus on the page so F2/Esc work immediately
            Focusable = true;

            // F2 = Save, Esc = Back
            this.PreviewKeyDown += Page_PreviewKeyDown;

			// Focus on first control when page is loaded
			this.Loaded += (s, e) =>
			{
				this.Dispatcher.BeginInvoke(new System.Action(() =>
				{
					TxtNoOfFormats.Focus();
				}), System.Windows.Threading.DispatcherPriority.Input);
			};
		}

		public void initializeControls()
		{
			var vm = this.DataContext as FrmVoucherConfigPrintVchViewModel;

			// Initialize SelectFormat popup
			TxtSelectFormat.BoxType = (int)TxtBoxName.SELECTFORMAT;
			// Items has to be empty before ItemsSource is assigned, because WPF throws when a
			// source is bound while Items has entries.
			LstSelectFormat.Items.Clear();
			if (vm != null)
			{
				LstSelectFormat.ItemsSource = vm.SelectFormatItemsSource;
			}
			TxtSelectFormat.UpdateListBox(LstSelectFormat);
			TxtSelectFormat.AutoResizeList = true;
			TxtSelectFormat.MaxElmt = 6;
			TxtSelectFormat.ShowListAtStartup = true;

			// Initialize FormatName popup (same as SelectFormat, filled from the format list)
			TxtFormatName.BoxType = (int)TxtBoxName.SELECTFORMAT;
			LstFormatName.Items.Clear();
			if (vm != null)
			{
				LstFormatName.ItemsSource = vm.FormatList;
			}
			TxtFormatName.UpdateListBox(LstFormatName);
			TxtFormatName.AutoResizeList = true;
			TxtFormatName.MaxElmt = 6;
			TxtFormatName.ShowListAtStartup = true;

			// Initialize other controls
			TxtNoOfFormats.BoxType = (int)TxtBoxName.NUMERIC;
			// One character with no decimals limits the count to a single digit.
			TxtNoOfFormats.MaxChar = 1;
			TxtNoOfFormats.MaxDecimal = 0;

			TxtSelfContact.BoxType = (int)TxtBoxName.NORMAL;
		}

		/// <summary>
		/// Constructor with a configuration type
		/// </summary>
		public FrmVoucherConfigPrintVch(int configType)
		{
            InitializeComponent();
            ThemeManager.Attach(this);
            var vm = new FrmVoucherConfigPrintVchViewModel(configType);
            DataContext = vm;
            Title = vm.SectionTitle;

            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    if (vm?.SaveCommand?.CanExecute(null) ?? false)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };

            initializeControls();

            // The page must be focusable for the Loaded fallback below to focus it, so F2 reaches
            // the page when the first field is hidden
            Focusable = true;

            // Subscribe to collection changes to refresh format name dropdown when collection is updated
            // This ensures saved format names are displayed in the dropdown list
            if (vm.FormatSelectionList != null)
            {
                vm.FormatSelectionList.CollectionChanged += (s, e) =>
                {
                    // Reset ItemsSource to trigger UI refresh
                    // This ensures the dropdown list shows all formats including newly saved ones
                    if (LstSelectFormat.ItemsSource != null)
                    {
                        // Items.Clear throws while ItemsSource is bound, and assigning the same
                        // collection again does not refresh. So the source is cleared, then set
                        // again.
                        LstSelectFormat.ItemsSource = null;
                    }
                    LstSelectFormat.Items.Clear();
                    LstSelectFormat.ItemsSource = vm.SelectFormatItemsSource;
                    // Reset after rebinding so filtering works on the new items.
                    TxtSelectFormat.ResetFilterCache();
                };
            }

			// Focus on first control when page is loaded
			this.Loaded += (s, e) =>
			{
				this.Dispatcher.BeginInvoke(new System.Action(() =>
				{
					// Focus on first textbox if visible, otherwise focus page for F2/Esc shortcuts
					if (TxtNoOfFormats.IsVisible)
					{
						TxtNoOfFormats.Focus();
					}
					else
					{
						// Focus the page itself so F2/Esc keyboard shortcuts work
						this.Focus();
						System.Windows.Input.Keyboard.Focus(this);
					}
				}), System.Windows.Threading.DispatcherPriority.Input);
			};
		}

		private void TxtNoOfFormats_ValidateEntry(object sender, ValidateEntryEventArgs e)
		{
			var vm = this.DataContext as FrmVoucherConfigPrintVchViewModel;
			if (vm == null) return;

			// Only failure touches e.IsValid; on success it is left as it arrived.
			if (!vm.validateNoOfFormats(out string errMsg))
			{
				PopupService.Instance.FieldInvalidMsg(errMsg, "Validation");
				e.IsValid = false;
				vm.NoOfFormatsErrorJustShown = true;
			}
		}

		private void TxtSelectFormat_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtSelectFormat_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtFormatName_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtFormatName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		// ── Page Keyboard Shortcuts: F2=Save, Esc=Back ─────────────────────
		private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2)
			{
				var vm = DataContext as FrmVoucherConfigPrintVchViewModel;
				if (vm?.SaveCommand?.CanExecute(null) == true)
					vm.SaveCommand.Execute(null);
				// Consumed even when Save cannot run, so F2 never reaches the focused control.
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				// GoBack needs a journal entry. Esc is consumed either way.
				if (NavigationService != null && NavigationService.CanGoBack)
					NavigationService.GoBack();
				e.Handled = true;
			}
		}
	}
}
