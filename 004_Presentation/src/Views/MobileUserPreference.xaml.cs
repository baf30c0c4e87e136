using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// User preference page: 11 toggles plus a select-all toggle, OK confirms.
    /// </summary>
    public partial class MobileUserPreference : Page
    {
        private MobileUserPreferenceViewModel vm;

        /// <summary>Default constructor — opens in the account book
        /// configuration mode.</summary>
        public MobileUserPreference()
            : this(MobileUserPreferenceMode.AccountBookConfiguration)
        {
        }

        /// <summary>Caller picks the mode, which is handed to the
        /// view model.</summary>
        public MobileUserPreference(MobileUserPreferenceMode mode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new MobileUserPreferenceViewModel(mode);
            DataContext = vm;
        }

        /// <summary>
        /// Only this constructor hooks KeyDown, so F2 and Esc work only when a view model is passed
        /// in, as ShowDialog does.
        /// </summary>
        public MobileUserPreference(MobileUserPreferenceViewModel viewModel)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = viewModel;
            DataContext = vm;
            KeyDown += MobileUserPreference_KeyDown;
        }

        private void MobileUserPreference_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // F2 runs OK only when the command exists and can execute. The key is marked
                // handled either way.
                if (vm.OkCommand != null && vm.OkCommand.CanExecute(null))
                    vm.OkCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // With no CloseAction set, Esc is still consumed but nothing closes.
                vm.CloseAction?.Invoke();
                e.Handled = true;
            }
        }

        /// <summary>Seeds the view model with the given settings, shows the
        /// page modally and returns the updated instance (or the input if
        /// the entry was not completed).</summary>
        public static CloudSyncUserDTO ShowDialog(CloudSyncUserDTO config,
                                                  MobileUserPreferenceMode mode)
        {
            var vm = new MobileUserPreferenceViewModel(mode);
            vm.SetData(config);
            var view = new MobileUserPreference(vm);

            var wnd = new Window
            {
                Content = view,
                Title = vm.TopMenu.TitleText,
                Width = 450, Height = 500,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = System.Windows.Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.SingleBorderWindow,
            };
            // Blocks until the window closes, so the result is read only after the user is done.
            wnd.ShowDialog();

            // Unless the view model reports EntryDone, the caller gets back the same config
            // instance it passed in.
            return vm.EntryDone ? vm.GetData() : config;
        }
    }
}
