/*
 * Shows a page where the user enters a format name, with a view model built from the constructor
 * arguments doing the checks and the saving. The name box takes text capped at 35 characters, its
 * ValidateEntry event asks the view model whether the name is acceptable, and F2 runs the save
 * command. The view model can ask for focus back on the name box through FocusRequested, which is
 * deferred to Input priority.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmPRFormatName.xaml
    /// </summary>
    public partial class frmPRFormatName : Page
    {
        FrmPRFormatNameViewModel vm;


        /// <summary>
        /// Every argument is passed unchanged to the view model; all but the type name are
        /// optional.
        /// </summary>
        public frmPRFormatName(string typeName, int mode = 0,
                              string existingName = "",
                              FormatNodeViewModel targetNode = null,
                              Func<string, bool> nameUniquenessCheck = null,
                              FrmConfigPRRepViewModel parentVm = null,
                              Func<string, bool> onPersist = null)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new FrmPRFormatNameViewModel(typeName, mode, existingName,
                                              targetNode, nameUniquenessCheck,
                                              parentVm, onPersist);
            DataContext = vm;

            initializeControls();

            TxtFormatName.ValidateEntry += TxtFormatName_ValidateEntry;
            // Deferring lets pending input and layout settle before focus moves to the name box.
            vm.FocusRequested += () => Dispatcher.BeginInvoke(new Action(() => TxtFormatName.Focus()),
                DispatcherPriority.Input);

            Loaded += page_Loaded;
            PreviewKeyDown += (s, e) => {
                if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            TxtFormatName.Focus();
        }

        private void initializeControls()
        {
            TxtFormatName.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtFormatName.MaxChar = 35;

        }


        private void TxtFormatName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // The view model's result decides whether the entry is accepted.
            e.IsValid = vm.validateFormatName();
        }
    }
}
