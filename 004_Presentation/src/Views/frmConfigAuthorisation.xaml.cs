// Plain view over frmConfigAuthorisationViewModel (voucher /
// master approval configuration, opened from the configuration menu). The view model
// saves through PersistHandler; this view loads and saves the rows through MasterService.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Services;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmConfigAuthorisation : Page
    {
        /// <summary>One editable grid row (the DTO carries fields, which WPF cannot bind).</summary>
        public class Row
        {
            public int SrNo { get; set; }
            public int TypeCode { get; set; }
            public long VchSeriesCode { get; set; }
            public string Users { get; set; }
            public bool RestrictPrintEmailSMS { get; set; }
            public bool PostVoucher { get; set; }
            public bool ShowMastersInList { get; set; }
            public bool CanNotChangeInfo { get; set; }
            public AuthorisationRowDTO Source { get; set; }
        }

        private readonly frmConfigAuthorisationViewModel vm;
        private readonly MasterService masterService = new MasterService();
        private readonly ObservableCollection<Row> rows = new ObservableCollection<Row>();

        public frmConfigAuthorisation(AuthorisationMode mode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmConfigAuthorisationViewModel(mode);
            DataContext = vm;
            ColType.Header = mode == AuthorisationMode.Voucher ? "Voucher Type" : "Master Type";
            GrdRows.ItemsSource = rows;
            vm.PersistHandler = persist;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            PreviewKeyDown += page_PreviewKeyDown;
            load();
        }

        private int authType => (int)vm.Mode;

        private void load()
        {
            try
            {
                foreach (AuthorisationRowDTO d in masterService.LoadAuthorisationData(authType))
                {
                    rows.Add(new Row
                    {
                        SrNo = d.SrNo,
                        TypeCode = vm.Mode == AuthorisationMode.Voucher ? d.Type : d.MasterType,
                        VchSeriesCode = d.VchSeriesCode,
                        Users = d.Users == null ? "" : string.Join(", ", d.Users),
                        RestrictPrintEmailSMS = d.RestrictPrintEmailSMS,
                        PostVoucher = d.PostVoucher,
                        ShowMastersInList = d.ShowMastersInList,
                        CanNotChangeInfo = d.CanNotChangeInfo,
                        Source = d
                    });
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(vm.TitleText, "Could not load the configuration: " + ex.Message);
            }
        }

        private bool persist()
        {
            var list = new List<AuthorisationRowDTO>();
            int srNo = 0;
            foreach (Row r in rows)
            {
                if (r == null || r.TypeCode == 0) continue;
                AuthorisationRowDTO d = r.Source ?? new AuthorisationRowDTO();
                d.SrNo = ++srNo;
                if (vm.Mode == AuthorisationMode.Voucher) d.Type = r.TypeCode; else d.MasterType = r.TypeCode;
                d.VchSeriesCode = r.VchSeriesCode;
                d.Users = (r.Users ?? "").Split(',').Select(u => u.Trim()).Where(u => u.Length > 0).ToList();
                d.RestrictPrintEmailSMS = r.RestrictPrintEmailSMS;
                d.PostVoucher = r.PostVoucher;
                d.ShowMastersInList = r.ShowMastersInList;
                d.CanNotChangeInfo = r.CanNotChangeInfo;
                list.Add(d);
            }
            try
            {
                if (!masterService.SaveAuthorisationData(list, authType))
                {
                    PopupService.Instance.ShowError(vm.TitleText, "The configuration could not be saved.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(vm.TitleText, "The configuration could not be saved: " + ex.Message);
                return false;
            }
            PopupService.Instance.ShowSuccess(vm.TitleText, "Settings saved successfully.", () => Presentation.Services.NavigationService.Instance.GoBack());
            return true;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                vm.CloseCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
