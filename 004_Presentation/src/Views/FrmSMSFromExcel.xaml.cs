/*
 * Sets up a page that creates its view model, binds it as the DataContext and goes back in
 * navigation when the view model raises CloseRequested. It then configures two search boxes, one
 * for the mobile number column and one for the message column, each showing its list at startup
 * and filled from the matching view model collection.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class FrmSMSFromExcel : Page
    {
        private FrmSMSFromExcelViewModel vm;
        public FrmSMSFromExcel()
        {
            InitializeComponent();
            vm = new FrmSMSFromExcelViewModel();
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // This must run after vm is assigned, because it reads the view model's column
            // collections and binds them as list sources.
            initializeControls();
        }

        private void initializeControls()
        {
            LstMobileNumberColumn.Visibility = Visibility.Visible;
            // Items is cleared first because WPF throws when ItemsSource is set while Items still
            // holds entries.
            LstMobileNumberColumn.Items.Clear();
            TxtMobileNumberColumn.BoxType = Controls.QuaraNex.eBoxType.Search;
            TxtMobileNumberColumn.MaxChar = 20;
            // MaxElmt takes the collection's count at this moment, so it does not follow items
            // added to the collection later.
            TxtMobileNumberColumn.MaxElmt = vm.MobileNumberColumns.Count;
            LstMobileNumberColumn.ItemsSource = vm.MobileNumberColumns;
            TxtMobileNumberColumn.UpdateListBox(LstMobileNumberColumn);
            TxtMobileNumberColumn.ShowListAtStartup = true;

            LstPickMessageColumn.Visibility = Visibility.Visible;
            LstPickMessageColumn.Items.Clear();
            TxtPickMessageColumn.BoxType = Controls.QuaraNex.eBoxType.Search;
            TxtPickMessageColumn.MaxChar = 20;
            TxtPickMessageColumn.MaxElmt = vm.PickMessageColumns.Count;
            LstPickMessageColumn.ItemsSource = vm.PickMessageColumns;
            TxtPickMessageColumn.UpdateListBox(LstPickMessageColumn);
            TxtPickMessageColumn.ShowListAtStartup = true;
        }
    }
}
