/*
 * Hosts a page whose view model is created in the constructor and becomes its data context. The
 * DTO constructor chains to the default one first, so the view model exists before the DTO is
 * loaded into it. WriteToDTO copies the edited values back into a DTO the caller supplies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmBSMastChs : Page
    {
        private FrmBSMastChsViewModel vm;

        public FrmBSMastChs()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            DataContext = new FrmBSMastChsViewModel();
            vm = (FrmBSMastChsViewModel)DataContext;

            Focusable = true;
            Loaded += (s, e) =>
            {
                // Deferred at Input priority so focus is taken after the Loaded handler has
                // returned, then moved to the first focusable field.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Focus();
                    Keyboard.Focus(this);
                    // Move focus to the first focusable field
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        public FrmBSMastChs(BSMastDTO dto)
            : this()
        {
            vm.SetData(dto);
        }

        public void WriteToDTO(BSMastDTO dto)
        {
            vm.WriteToDTO(dto);
        }
    }
}
