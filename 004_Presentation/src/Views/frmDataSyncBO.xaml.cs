/*
 * Runs the branch-side send/receive page. On Loaded it awaits the view model's LoadData, styles
 * the buttons, then calls DataSyncEnforced. Whenever DefaultAction or IsBusy changes,
 * applyDefaultAction marks the button for the default action as filled with an arrow and the rest
 * as transparent, unless Enforced is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmDataSyncBO : Page
    {
        private frmDataSyncBOViewModel vm;

        public frmDataSyncBO()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmDataSyncBOViewModel();
            DataContext = vm;
            vm.RequestClose += (s, e) => { Services.NavigationService.Instance.GoBack(); };
            PreviewKeyDown += page_PreviewKeyDown;

            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(frmDataSyncBOViewModel.DefaultAction) ||
                    e.PropertyName == nameof(frmDataSyncBOViewModel.IsBusy))
                    applyDefaultAction();
            };

            // This async handler runs each time Loaded is raised, and button styling waits until
            // loading has finished.
            Loaded += async (s, e) =>
            {
                await vm.LoadData();
                applyDefaultAction();
                vm.DataSyncEnforced();
            };
        }

        private void applyDefaultAction()
        {
            if (vm.Enforced) return;

            ButtonControl defaultBtn = defaultButton(vm.DefaultAction);
            ButtonControl[] all = { BtnSendToHO, BtnReceiveFromHO, BtnSendReceive, BtnRefresh };
            foreach (ButtonControl btn in all)
            {
                // For example, DefaultAction Receive maps to BtnReceiveFromHO, which becomes
                // filled with an arrow while the other three turn transparent. Any other action
                // maps to BtnRefresh.
                bool isDefault = ReferenceEquals(btn, defaultBtn);
                btn.ButtonStyleType = isDefault ? Controls.ButtonStyleType.Filled : Controls.ButtonStyleType.Transparent;
                btn.ShowArrow = isDefault;
            }
            if (defaultBtn == null) return;

            // Only take keyboard focus when this page already owns it or nothing has focus.
            if (IsKeyboardFocusWithin || Keyboard.FocusedElement == null)
                Keyboard.Focus(defaultBtn);
        }

        private ButtonControl defaultButton(DataSyncDefaultAction action)
        {
            switch (action)
            {
                case DataSyncDefaultAction.Send: return BtnSendToHO;
                case DataSyncDefaultAction.Receive: return BtnReceiveFromHO;
                case DataSyncDefaultAction.SendReceive: return BtnSendReceive;
                default: return BtnRefresh;
            }
        }

        /// <summary>
        /// Enforced is set after this() has registered the Loaded handler, so the flag is in place
        /// before that handler first runs.
        /// </summary>
        public frmDataSyncBO(bool enforced) : this()
        {
            vm.Enforced = enforced;
        }
        private void page_PreviewKeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Escape) { Services.NavigationService.Instance.GoBack(); e.Handled = true; } }
    }
}
