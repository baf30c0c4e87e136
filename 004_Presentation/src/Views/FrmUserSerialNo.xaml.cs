/*
 * A WPF page that asks for one text value and reports the outcome through two events. The view
 * model's OkAction raises OnOkClicked with the entered StructureName, and its CloseAction raises
 * OnCancelled. F2 and Escape reach the same actions, and a host can also call InvokeOk or
 * InvokeCancel. Before showing the page, a host calls configure to set the title, label and hint,
 * and setInitialValue to prefill the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmUserSerialNo : Page
    {
        private FrmUserSerialNoViewModel vm;
        
        // Events
        public event Action<string> OnOkClicked;
        public event Action OnCancelled;

        public FrmUserSerialNo()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            vm = new FrmUserSerialNoViewModel();
            
            vm.CloseAction = () => {
                OnCancelled?.Invoke();
            };
            
            // A blank or whitespace-only name raises no event at all.
            vm.OkAction = () => {
                if (!string.IsNullOrWhiteSpace(vm.StructureName))
                {
                    OnOkClicked?.Invoke(vm.StructureName);
                }
            };

            this.DataContext = vm;
            
            // PreviewKeyDown runs before the focused text box sees the key, so F2 and Escape work
            // while typing. Marking them handled keeps the text box from also receiving them.
            this.PreviewKeyDown += (s, e) => {
                if (e.Key == Key.F2)
                {
                    vm.OkAction?.Invoke();
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    vm.CloseAction?.Invoke();
                    e.Handled = true;
                }
            };

            this.Loaded += (s, e) => {
                txtStructureName?.Focus();
            };


        }

        /// <summary>
        /// Unlike F2, which calls OkAction directly, this goes through OKCommand and honours its
        /// CanExecute result.
        /// </summary>
        public void InvokeOk()
        {
            if (vm.OKCommand?.CanExecute(null) == true)
            {
                vm.OKCommand.Execute(null);
            }
        }

        public void InvokeCancel()
        {
            vm.CloseAction?.Invoke();
        }

        public string structureName => vm.StructureName;
        public bool dialogResultValue => vm.DialogResult;

        public void configure(string formTitle, string labelText, string textBoxHint)
        {
            vm.FormTitle = formTitle;
            vm.LabelText = labelText;
            vm.TextBoxHint = textBoxHint;
            // The hint is also set straight on the text box, as well as on the view model.
            txtStructureName.Hint = textBoxHint;
        }

        public void setInitialValue(string value)
        {
            vm.StructureName = value;
        }
    }
}
