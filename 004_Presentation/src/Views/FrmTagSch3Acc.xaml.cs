/*
 * Code-behind for a page with two list-backed text boxes, one for a balance-sheet tag and one for
 * a profit-and-loss tag. Both constructors theme the page, its two popup cards and its two lists,
 * build the view model, and bind each list to a view-model collection. On load, each box receives
 * the view model's current tag and the balance-sheet box takes focus.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmTagSch3Acc : System.Windows.Controls.Page
    {
        private FrmTagSch3AccViewModel? vm;

        public FrmTagSch3Acc()
        {
            this.InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(this.PopupTagBalanceSheetCard);
            ThemeManager.Attach(this.PopupTagProfitLossCard);
            ThemeManager.Attach(this.LstTagBalanceSheet);
            ThemeManager.Attach(this.LstTagProfitLoss);
            this.vm = new FrmTagSch3AccViewModel();
            this.DataContext = this.vm;
            this.initializeControls();
            this.Loaded += this.page_Loaded;
        }

        public FrmTagSch3Acc(int mode, string name = "")
        {
            this.InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(this.PopupTagBalanceSheetCard);
            ThemeManager.Attach(this.PopupTagProfitLossCard);
            ThemeManager.Attach(this.LstTagBalanceSheet);
            ThemeManager.Attach(this.LstTagProfitLoss);
            this.vm = new FrmTagSch3AccViewModel(mode, name, false);
            this.DataContext = this.vm;
            this.initializeControls();
            this.Loaded += this.page_Loaded;
        }

        public FrmTagSch3AccViewModel ViewModel => this.vm!;

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Tags are copied into the boxes when the page loads, after the view model is built in
            // the constructor.
            this.TxtTagBalanceSheet.Text = this.vm!.TagBalanceSheet;
            this.TxtTagProfitLoss.Text = this.vm.TagProfitLoss;

            // Forces a layout pass on both boxes before focus is set.
            this.TxtTagBalanceSheet.UpdateLayout();
            this.TxtTagProfitLoss.UpdateLayout();

            this.TxtTagBalanceSheet.Focus();
        }

        private void initializeControls()
        {
            this.LstTagBalanceSheet.Visibility = Visibility.Visible;
            // Items is cleared first because WPF throws when ItemsSource is set while the Items
            // collection still holds entries.
            this.LstTagBalanceSheet.Items.Clear();
            this.TxtTagBalanceSheet.BoxType = 4;
            this.TxtTagBalanceSheet.MaxChar = 40;
            // Each box allows up to 40 characters and MaxElmt 10, with box type 4. Its list is
            // handed over through UpdateListBox before ShowListAtStartup is set.
            this.TxtTagBalanceSheet.MaxElmt = 10;
            this.LstTagBalanceSheet.ItemsSource = this.vm!.TagBalanceSheetList;
            this.TxtTagBalanceSheet.UpdateListBox(this.LstTagBalanceSheet);
            this.TxtTagBalanceSheet.ShowListAtStartup = true;

            this.LstTagProfitLoss.Visibility = Visibility.Visible;
            this.LstTagProfitLoss.Items.Clear();
            this.TxtTagProfitLoss.BoxType = 4;
            this.TxtTagProfitLoss.MaxChar = 40;
            this.TxtTagProfitLoss.MaxElmt = 10;
            this.LstTagProfitLoss.ItemsSource = this.vm.TagProfitLossList;
            this.TxtTagProfitLoss.UpdateListBox(this.LstTagProfitLoss);
            this.TxtTagProfitLoss.ShowListAtStartup = true;
        }

        private void TxtTagBalanceSheet_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTagBalanceSheet_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTagProfitLoss_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTagProfitLoss_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
