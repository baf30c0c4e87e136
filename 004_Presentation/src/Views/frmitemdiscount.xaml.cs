/*
 * Wraps a FrmItemDiscountViewModel as the page's DataContext and passes its IsSaved flag through,
 * so a caller holding the page can read the result without touching the view-model.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Controller;
using Controller.DTOs;

namespace Presentation.Views
{
    public partial class FrmItemDiscount : Page
    {
        FrmItemDiscountViewModel vm;
        public FrmItemDiscount()
        {
            InitializeComponent();

            // Create the viewmodel and bind the view to it.
            this.DataContext = new FrmItemDiscountViewModel();
            // The cast reads back the same instance that was just assigned, so vm and DataContext
            // share one view-model.
            vm = (FrmItemDiscountViewModel)this.DataContext;
        }

        public bool IsSaved
        {
            get { return vm.IsSaved; }
        }
    }
}
