/*
 * Builds a page whose DataContext is a new FrmItemHSNCodeViewModel. InitializeControls has an
 * empty body, so the page's behaviour comes from that view model through the bindings.
 */
using Controller.Services;
using CrossCutting;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class FrmItemHSNCode : Page
    {
        /// <summary>
        /// Created once in the constructor and kept for the life of the page.
        /// </summary>
        private FrmItemHSNCodeViewModel vm;
        public FrmItemHSNCode()
        {
            InitializeComponent();

            // DataContext binding
            vm = new FrmItemHSNCodeViewModel();
            this.DataContext = vm;

            InitializeControls();
        }

        private void InitializeControls()
        {
        }

    }
}
