using Microsoft.Win32;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmZALSAZOInputPrintOpt : Page
    {
        private frmZALSAZOInputPrintOptViewModel _vm;

        public frmZALSAZOInputPrintOpt()
        {
            InitializeComponent();

            _vm = new frmZALSAZOInputPrintOptViewModel();
            this.DataContext = _vm;
            _vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            InitializeDropdowns();
        }

        private void InitializeDropdowns()
        {
            // Only format and Excel column get a box type; the other fields keep the control's
            // default.
            TxtFormat.BoxType = 5;

            TxtExcelColumn.BoxType = 5;

            attachList(TxtFormat, PopupFormat, LstFormat);
            attachList(TxtExcelColumn, PopupExcelColumn, LstExcelColumn);
        }

        // The list of a box opens while the box has the focus and an entry picked in it becomes the box's text.
        private void attachList(Presentation.Controls.QuaraNex box, System.Windows.Controls.Primitives.Popup popup, ListBox list)
        {
            box.GotFocus += (s, e) => popup.IsOpen = true;
            box.LostFocus += (s, e) => Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!list.IsKeyboardFocusWithin) popup.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
            list.SelectionChanged += (s, e) =>
            {
                if (list.SelectedItem == null) return;
                box.Text = list.SelectedItem.ToString();
                popup.IsOpen = false;
            };
        }
    }
}
