using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Tests.Vouchers;
using Xunit;
using Det = Controller.DTOs.TDSCatMastDTO.TDSCategoryDet;

namespace Tests.Services
{
    /// <summary>
    /// The TDS category master as frmTDSMastViewModel saves, reopens and reloads it through TDSMastService, a
    /// voucher's TDS lines as the accounting voucher screens save them through InvoiceService, and the lines the TDS
    /// payment form ticks for a quarter.
    /// </summary>
    [Collection("ContextFactory")]
    public class TdsMasterAndVoucherTdsTests
    {
        private static readonly DateTime yearStart = new DateTime(2025, 4, 1);

        private static TDSCatMastDTO category(DateTime? wef, params Det[] rows)
            => new TDSCatMastDTO { MasterType = 22, TDSCatName = "194J Fees", TDSSecCode = "194J", wefDate = wef, TDSCategoryDetails = rows.ToList() };

        [Fact]
        public void TdsCategory_YearStartSavedAsZeroDate_ReopensSavesAgainAndReloadsWholeRows()
        {
            DateTime savedFY = CompSettings.CurFY;
            CompSettings.CurFY = yearStart;
            try
            {
                var db = new InMemoryMasterDbContext();
                var svc = new TDSMastService(new TDSMastRepository(db));
                string err = "";
                // As populateDTO gives the default w.e.f. date: the zero date.
                var row = new Det { SrNo = 1, PayeeCatCode = 2, ThresholdLimit = 30000, TDSNormalRate = 10, TDSNormalRateWithoutPAN = 20, TDSRateOfSurcharge = 1, TDSRateOfCess = 4 };
                Assert.True(svc.saveTDSMast(category(ConvertHelper.GetZeroDate(), row), ref err), err);

                var open = svc.getTDSMastByName(22, "194J Fees");
                Assert.Equal(yearStart, open.wefDate);
                row.TDSNormalRate = 5;
                Assert.True(svc.modifyTDSMast("194J Fees", category(ConvertHelper.GetZeroDate(), row), open.wefDate.Value, ref err), err);
                long code = db.Master1Set.Single().Code;
                Assert.False(svc.multipleDateExistInTDSCatDet(code));
                Assert.Equal(5, svc.getTDSMastByName(22, "194J Fees").TDSCategoryDetails.Single().TDSNormalRate);

                // A later date keyed on modify (onDateChanged) reloads every column of the rows in force.
                var rates = svc.loadDataFromMasterSupport(code, new DateTime(2025, 10, 1)).Single();
                Assert.Equal((2, 30000.0, 5.0, 20.0, 1.0, 4.0), (rates.PayeeCatCode, rates.ThresholdLimit, rates.TDSNormalRate, rates.TDSNormalRateWithoutPAN, rates.TDSRateofSurcharg, rates.TDSRateofCess));
            }
            finally
            {
                CompSettings.CurFY = savedFY;
            }
        }

        [Fact]
        public void TdsPayment_TheChosenQuarterTicksOnlyThatQuartersCredits()
        {
            DateTime savedFY = CompSettings.CurFY;
            CompSettings.CurFY = yearStart;
            try
            {
                // The payment form's pending lines: 100 credited in May, 70 in the February before the year; the first
                // quarter is chosen. (The constructor builds the top bar's WPF images, so the form runs uninitialised.)
                var form = (frmTDSPaymentViewModel)FormatterServices.GetUninitializedObject(typeof(frmTDSPaymentViewModel));
                var field = BindingFlags.NonPublic | BindingFlags.Instance;
                typeof(frmTDSPaymentViewModel).GetField("_input", field).SetValue(form, new TDSPaymentInputDTO());
                typeof(frmTDSPaymentViewModel).GetField("_mTDSCol", field).SetValue(form, new List<TDSInfoDTO>
                {
                    new TDSInfoDTO { TdsAmt = 100, DateOfCredit = new DateTime(2025, 5, 10) },
                    new TDSInfoDTO { TdsAmt = 70, DateOfCredit = new DateTime(2025, 2, 10) },
                });
                form.PaymentRows = new ObservableCollection<frmTDSPaymentViewModel.TDSPaymentRow> { new frmTDSPaymentViewModel.TDSPaymentRow(), new frmTDSPaymentViewModel.TDSPaymentRow() };
                form.PaymentForQuarterEnded = CommonFnc.QuarterNo2Name(1);
                Assert.Equal(new[] { true, false }, form.PaymentRows.Select(r => r.IsSelected));
                Assert.Equal(100, form.NettAmt);
            }
            finally
            {
                CompSettings.CurFY = savedFY;
            }
        }

        [Fact]
        public void Voucher_ModifiedToNoTds_KeepsNoTdsLinesNorPendingReference()
        {
            var db = new InMemoryMasterDbContext();
            db.master(10, 2, "Contract Exp");
            db.master(11, 2, "Ravi Traders");
            db.master(12, 2, "TDS Payable");
            db.master(60, 22, "194C Contractors");
            InfrastructureInitializer.RegisterRepositories(db);
            var day = new DateTime(2025, 6, 10);
            // As CreateAccVchDoubleEntryViewModel.populateDTO gives it: the TDS lines of this save, none without TDS.
            InvoiceDTO bill(bool tds)
            {
                var lines = new List<object>();
                if (tds) lines.Add(new TDSInfoDTO { Method = 1, RefNo = "J-1", AccName = "Ravi Traders", TDSCategory = "194C Contractors", VchAmt = 10000, TDSRate = 1, TdsAmt = 100, EntryDate = day });
                var dto = new InvoiceDTO { VchType = VoucherConstants.JOURNAL, VchNo = "J-1", Date = day, TDSApplicable = tds, TDSDets = lines };
                dto.AccEntries.Add(new AccDetail { AccountName = "Contract Exp", AmountType = 1, AmtMainCur = 10000 });
                dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = tds ? 9900 : 10000 });
                if (tds) dto.AccEntries.Add(new AccDetail { AccountName = "TDS Payable", AmountType = 2, AmtMainCur = 100 });
                return dto;
            }
            long code = VoucherTestData.save(bill(true));
            var repo = ServiceRegistry.Resolve<ITDSRepository>();
            Assert.Single(repo.getTDSPendingRef(60, 11, day));

            VoucherTestData.save(bill(false), code);
            Assert.Equal(0, repo.getTDSCountForVoucher(code));
            Assert.Empty(repo.getTDSPendingRef(0, 0, day));
        }
    }
}
