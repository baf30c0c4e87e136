/*
 * Creates FrmGenEPaymentFileViewModel as the page's DataContext and navigates back when the view
 * model raises RequestClose.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Controller.Helpers;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmGenEPaymentFile : Page
    {
        FrmGenEPaymentFileViewModel vm;

        public FrmGenEPaymentFile()
        {
            InitializeComponent();

            vm = new FrmGenEPaymentFileViewModel();
            this.DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
