// A new voucher's optional fields: the payment and stock journal pages start with a bare VchOtherInfoDTO
// (CreateAccVchSingleEntryViewModel's VchOtherInfoDetails, frmStockJournalVchViewModel's _vchOtherInfo); the popup's
// boxes are typed and its Save writes them into that DTO (OptionalFieldsViewModel.saveValuesToVchOtherInfo, as the
// pages' SaveRequested handlers call it). The popup's constructor and setupFieldsFromVchConfig reach WPF, so its rows are
// built as setupFieldsFromVchConfig builds a text field's; the voucher is saved with the DTO as populateDTO /
// writeData2Object hand it on (neither loads under Mono: the payment's view model holds WPF fields, the journal's
// writeData2Object a WPF page), and opened again its values are the ones setupFieldsFromVchConfig puts in the boxes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Initializer;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;
using SJ = Presentation.ViewModels.frmStockJournalVchViewModel;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class NewVoucherOptionalFieldsTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private static readonly FieldInfo journalInfo = typeof(SJ).GetField("_vchOtherInfo", BindingFlags.NonPublic | BindingFlags.Instance);

        public NewVoucherOptionalFieldsTests()
        {
            InfrastructureInitializer.RegisterRepositories(db);
            db.master(10, MasterConstants.ACC_MAST, "Cash");
            db.master(11, MasterConstants.ACC_MAST, "Office Rent");
            db.master(20, MasterConstants.ITEM_MAST, "Pen");
            db.master(21, MasterConstants.ITEM_MAST, "Ink");
            db.master(30, MasterConstants.MC_MAST, "Main Store");
            db.master(50, MasterConstants.SERIES_MAST, "Main", option1: VoucherConstants.PAYMENT);
            db.master(51, MasterConstants.SERIES_MAST, "08Main", option1: VoucherConstants.STOCK_JOURNAL);
        }

        /// <summary>The series' two typed fields, as Voucher Series Configuration saves them.</summary>
        private static VchConfigDTO twoFields(long series)
        {
            string err = "";
            Assert.True(new VchConfigService().Save(new VchConfigDTO
            {
                VsCode = series, NoOfFld = 2, OfDet = new List<VchOFDetDTO>
                {
                    new VchOFDetDTO { FieldName = "Cheque No.", OFType = 1, VchSubDetails = 1 },
                    new VchOFDetDTO { FieldName = "Remark", OFType = 1, VchSubDetails = 1 },
                },
            }, ref err), err);
            return new VchConfigService().Load(series);
        }

        /// <summary>The popup's two text boxes typed, then its Save as the page handles it.</summary>
        private static void typeAndSave(VchOtherInfoDTO info)
        {
            var vm = (OptionalFieldsViewModel)FormatterServices.GetUninitializedObject(typeof(OptionalFieldsViewModel));
            vm.rows = new ObservableCollection<OptionalFieldRow>();
            foreach (string typed in new[] { "CHQ-42", "Rent for June" })
                vm.rows.Add(new OptionalFieldRow { left = new FieldCell { ofType = 1, vchSubDetails = 1, ofIndex = vm.rows.Count, inputType = "Text", value = typed } });
            vm.saveValuesToVchOtherInfo(info);
        }

        [Fact]
        public void ANewPaymentSavesTheTypedOptionalFieldsAndShowsThemWhenOpened()
        {
            VchConfigDTO config = twoFields(50);
            var info = new VchOtherInfoDTO();
            typeAndSave(info);

            var payment = new InvoiceDTO { VchType = VoucherConstants.PAYMENT, VchSeriesName = "Main", VchNo = "P-1", Date = day, tmpVchConfig = config, VchOtherInfoDetails = info };
            payment.AccEntries.Add(new AccDetail { AccountName = "Office Rent", AmountType = 1, AmtMainCur = 1200 });
            payment.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 2, AmtMainCur = 1200 });
            long code = save(payment);

            var opened = new InvoiceService().getInvoiceByCode(code, VoucherConstants.PAYMENT);
            Assert.Equal(new[] { "CHQ-42", "Rent for June" }, opened.VchOtherInfoDetails.OFValues.Take(config.NoOfFld));
        }

        [Fact]
        public void ANewStockJournalSavesTheTypedOptionalFieldsAndShowsThemWhenOpened()
        {
            VchConfigDTO config = twoFields(51);
            var journal = new SJ(1, 0) { VchNumber = "SJ-1" };
            journal.takeItemGridEntry(false, 0, SJ.COL_ITEM, "Pen");
            journal.takeItemGridEntry(false, 0, SJ.COL_QTY, "5");
            journal.takeItemGridEntry(true, 0, SJ.COL_ITEM, "Ink");
            journal.takeItemGridEntry(true, 0, SJ.COL_QTY, "2");
            var info = (VchOtherInfoDTO)journalInfo.GetValue(journal);
            typeAndSave(info);

            var dto = new InvoiceDTO { VchType = VoucherConstants.STOCK_JOURNAL, VchSeriesName = "08Main", VchNo = "SJ-1", Date = day, MasterName1 = "Main Store", ConMCName = "Main Store", tmpVchConfig = config, tmpVchSeriesCode = 51, VchOtherInfoDetails = info };
            dto.ItemEntries.AddRange(journal.m_udtItemData);
            dto.ItemEntries1.AddRange(journal.m_udtRMData);
            long code = save(dto);

            var open = new SJ(2, code);
            // Its last step refreshes the image commands through WPF's CommandManager, which does not load under Mono.
            try { open.loadVars(); } catch (FileNotFoundException) { }
            Assert.Equal(new[] { "CHQ-42", "Rent for June" }, ((VchOtherInfoDTO)journalInfo.GetValue(open)).OFValues.Take(config.NoOfFld));
        }
    }
}
