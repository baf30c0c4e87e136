// This is the screen's plainest working form. It hosts STPTMultiTaxAccViewModel:
// the grid edits the view model's 15 rows (MultiTaxData[1..15]); OK resolves the account names typed in each
// row to their codes, lets the view model gather the filled rows (GridUDT2Col) and reports a saved close.
// Opened from the menu (not as a popup), the page goes back when it closes.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmSTPTMultiTaxAcc : Page
    {
        private readonly STPTMultiTaxAccViewModel vm;

        public FrmSTPTMultiTaxAcc(string mode, int masterType, int locType, bool multiTax, bool adjustTaxInSalesAcc,
            System.Collections.Generic.List<MultiTaxAccInfo> existingData,
            string defaultAccName = "", string defTaxAcc = "", string defSGSTTaxAcc = "", string defSchgAcc = "",
            string defAddSchgAcc = "", string defStateCessAcc = "", string defServiceAcc = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new STPTMultiTaxAccViewModel(mode, masterType, locType, multiTax, adjustTaxInSalesAcc, existingData,
                defaultAccName, defTaxAcc, defSGSTTaxAcc, defSchgAcc, defAddSchgAcc, defStateCessAcc, defServiceAcc);
            DataContext = vm;
            vm.LoadDataFromCollection();
            GrdMultiTax.ItemsSource = vm.MultiTaxData.Skip(1).ToList();

            // SGST columns only for local GST; cess columns only when the company has them.
            bool taxCols = multiTax && !adjustTaxInSalesAcc;
            ColTaxRate1.Visibility = ColTaxAcc1.Visibility = vm.IsSGSTDefaultVisible;
            ColSchgAcc.Visibility = taxCols && vm.CessApplicable ? Visibility.Visible : Visibility.Collapsed;
            ColAddSchgAcc.Visibility = taxCols && vm.AddCessApplicable ? Visibility.Visible : Visibility.Collapsed;
            ColStateCessAcc.Visibility = taxCols && vm.StateCessApplicable ? Visibility.Visible : Visibility.Collapsed;

            vm.OnSaveRequested = save;
            vm.RequestClose += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CurrentContent == this && Presentation.Services.NavigationService.Instance.CanGoBack)
                    Presentation.Services.NavigationService.Instance.GoBack();
            };
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.OkCommand.CanExecute(null)) { vm.OkCommand.Execute(null); e.Handled = true; }
            };
        }

        private void save()
        {
            GrdMultiTax.CommitEdit(DataGridEditingUnit.Row, true);
            for (int i = 1; i < vm.MultiTaxData.Length; i++)
            {
                var r = vm.MultiTaxData[i];
                r.SalePurcAccCode = accCode(r.AccName);
                r.TaxAccCode = accCode(r.TaxAccName);
                r.TaxAccCode1 = accCode(r.TaxAccName1);
                r.SchgAccCode = accCode(r.SchgAccName);
                r.AddSchgAccCode = accCode(r.AddSchgAccName);
                r.StateCessAccCode = accCode(r.StateCessAccName);
            }
            vm.GridUDT2Col();
            vm.EntryDone = true;
            vm.RaiseRequestClose(true);
        }

        // Account master (type 2); a blank or unknown name gives 0.
        private static int accCode(string name) => string.IsNullOrWhiteSpace(name) ? 0 : MasterHelper.MasterName2CodeIfExist(name.Trim(), MasterConstants.ACC_MAST);
    }
}
