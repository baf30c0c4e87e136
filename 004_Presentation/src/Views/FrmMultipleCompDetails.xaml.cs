/*
 * Code-behind for a WPF page that creates its view model, sets it as the data context, and
 * attaches a GSTIN input filter to the TxtGSTIN text box.
 */
using System.Windows;
using System.Windows.Controls;
using Controller;
using Domain.Models;
using Presentation.ViewModels;
using Presentation.Helpers;

namespace Presentation.Views
{
    public partial class FrmMultipleCompDetails : Page
    {
        private MultipleCompDetailsViewModel viewModel;
        public FrmMultipleCompDetails()
        {
            InitializeComponent();

            viewModel = new MultipleCompDetailsViewModel();
            this.DataContext = viewModel;
            CommonFunctions.AttachGSTINInputFilter(TxtGSTIN);
        }
    }
}
