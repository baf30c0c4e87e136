using System;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// Journals saved through InvoiceService as CreateAccVchDoubleEntryViewModel saves them: the number an
    /// automatic series gives a voucher left blank or the screen numbered, the series renumbered as its numbering
    /// screen saves it, and the sub-ledger split of an account line kept and reopened.
    /// </summary>
    [Collection("ContextFactory")]
    public class AutoNumberAndSubLedgerTests : VoucherTestData
    {
        private readonly InvoiceService service = new InvoiceService();

        public AutoNumberAndSubLedgerTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Sundry Debtors");
            db.master(12, 2, "Ravi Traders");
            db.master(13, 2, "Mohan Stores");
            db.master(60, 21, "Main", option1: 16);
            db.master(61, 21, "Dated", option1: 16);
        }

        private static InvoiceDTO journal(DateTime date, double amount = 300, string series = "Main")
        {
            var dto = new InvoiceDTO { VchType = 16, VchSeriesName = series, Date = date };
            dto.AccEntries.Add(new AccDetail { SrNo = 1, AccountName = "Sundry Debtors", AmtMainCur = amount, AmountType = 1 });
            dto.AccEntries.Add(new AccDetail { SrNo = 2, AccountName = "Cash", AmtMainCur = amount, AmountType = 2 });
            return dto;
        }

        private string numberOf(long vchCode) => service.getInvoiceByCode(vchCode, 16).VchNo;

        private VoucherNumberingDTO automatic(int reNumFrequency = 0, Action<VoucherNumberingDTO> set = null)
        {
            string err = "";
            var numbering = new VoucherNumberingDTO { VSCode = 60, NumberingType = (int)enuNumType.Automatic, StartingNo = 1, ReNumFrequency = reNumFrequency };
            set?.Invoke(numbering);
            Assert.True(new VoucherNumberingRepository(db).modify(numbering, ref err), err);
            return numbering;
        }

        /// <summary>As the voucher screens number a new voucher (VchHelper.GenerateAutoVchNumber) and save it with its number.</summary>
        private string numbered(VoucherNumberingDTO numbering, string series)
        {
            var dto = journal(new DateTime(2025, 4, 10), series: series);
            string vchNo = "";
            dto.AutoVchNo = (int)VchHelper.GenerateAutoVchNumber(numbering, ref vchNo, dto.Date);
            dto.VchNo = vchNo;
            return numberOf(save(dto));
        }

        [Fact]
        public void PaddedAndDateEmbeddingSeries_NumberOneTwoThree()
        {
            register<IVoucherNumberingRepository>(new VoucherNumberingRepository(db));
            var padded = automatic(0, n => { n.Prefix = "S/"; n.NoOfDigits = 4; n.PadChar = "*"; });
            Assert.Equal(new[] { "S/***1", "S/***2", "S/***3" }, Enumerable.Range(0, 3).Select(_ => numbered(padded, "Main")).ToArray());
            // A voucher saved with its number left blank takes the series' next one in the same form.
            Assert.Equal("S/***4", numberOf(save(journal(new DateTime(2025, 4, 10)))));
            var dated = automatic(0, n => { n.VSCode = 61; n.Prefix = "S/"; n.NoOfDigits = 4; n.EmbedDateAsPrefixSuffix = (int)enuEmbedDateType.BeforeNo; n.AutoEmbedFormat = (int)enuEmbedFormatType.EveryMonth; n.EmbbededDateSeparator = "-"; });
            Assert.Equal(new[] { "S/0425-0001", "S/0425-0002", "S/0425-0003" }, Enumerable.Range(0, 3).Select(_ => numbered(dated, "Dated")).ToArray());
        }

        [Fact]
        public void MonthlyHashPaddedSeries_RenumberedFromOneEachMonth()
        {
            var codes = new[] { new DateTime(2025, 4, 1), new DateTime(2025, 4, 5), new DateTime(2025, 5, 2) }
                .Select((d, i) => { var dto = journal(d); dto.VchNo = "M" + i; return save(dto); }).ToList();
            // As VoucherNumberingViewModel saves the series' numbering and offers the renumbering.
            var numberingService = new VoucherNumberingService(new VoucherNumberingRepository(db));
            var numbering = new VoucherNumberingDTO { VSCode = 60, NumberingType = (int)enuNumType.Automatic, StartingNo = 1, ReNumFrequency = (int)enuNumFreqType.Monthly,
                Prefix = "S/", NoOfDigits = 4, PadChar = "#", RenumFlag = true };
            numberingService.SetState(numbering, false);
            string err = "";
            Assert.True(numberingService.Save(numbering, ref err, true), err);
            numberingService.UpdateDependentVchNumTypeConfig((m, t) => true, (t, m) => { }, (t, m) => { });
            Assert.Equal(new[] { ("S/###1", 1), ("S/###2", 2), ("S/###1", 1) },
                codes.Select(c => service.getInvoiceByCode(c, 16)).Select(v => (v.VchNo, v.AutoVchNo)).ToArray());
        }

        [Fact]
        public void BackDatedVoucher_TakesANumberTheSeriesDoesNotHold()
        {
            automatic();
            Assert.Equal("1", numberOf(save(journal(new DateTime(2025, 4, 1)))));
            Assert.Equal("2", numberOf(save(journal(new DateTime(2025, 4, 5)))));
            long backDated = save(journal(new DateTime(2025, 4, 3)));
            Assert.Equal("3", numberOf(backDated));
            Assert.Equal(3, service.getInvoiceByCode(backDated, 16).AutoVchNo);
        }

        [Fact]
        public void MonthlyRenumberedSeries_StartsAgainEachMonth()
        {
            automatic((int)enuNumFreqType.Monthly);
            save(journal(new DateTime(2025, 4, 1)));
            save(journal(new DateTime(2025, 4, 5)));
            Assert.Equal("1", numberOf(save(journal(new DateTime(2025, 5, 2)))));
            // April goes on from its own last number.
            Assert.Equal("3", numberOf(save(journal(new DateTime(2025, 4, 20)))));
        }

        [Fact]
        public void JournalWithASubLedgerSplit_ReopensWithTheSplit()
        {
            // As populateDTO gives the split of the first line (the sub-ledger popup's rows, under the line's SrNo).
            var dto = journal(new DateTime(2025, 4, 1));
            dto.SubAccEntries = new System.Collections.Generic.List<SubAccDetail>
            {
                new SubAccDetail { SrNo = 1, GridSrNo = 1, AccountName = "Ravi Traders", AmtMainCur = 100, AmountType = 1, ShortNar = "Bill 7" },
                new SubAccDetail { SrNo = 2, GridSrNo = 1, AccountName = "Mohan Stores", AmtMainCur = 200, AmountType = 1 }
            };
            long code = save(dto);

            var open = service.getInvoiceByCode(code, 16);
            Assert.Equal(new[] { (1, 1, "Ravi Traders", 100.0, "Bill 7"), (1, 2, "Mohan Stores", 200.0, null) },
                open.SubAccEntries.Select(s => (s.GridSrNo, s.SrNo, s.AccountName, s.AmtMainCur, s.ShortNar)).ToArray());
            Assert.Equal(2, open.AccEntries.Count);
            // The ledger of the split line knows its sub-ledger has transactions.
            Assert.True(new MasterServiceRepository(db).ifTranExistForSL(12, out _));

            // Modified as reopened, the split is replaced, not repeated.
            Assert.Equal(code, save(open, code));
            Assert.Equal(2, service.getInvoiceByCode(code, 16).SubAccEntries.Count);

            // A sub-ledger that is no account refuses the save.
            dto.SubAccEntries[0].AccountName = "Nobody";
            string err = "";
            long none = 0;
            Assert.False(service.createInvoice(dto, ref err, false, 0, ref none));
            Assert.Contains("Nobody", err);
        }
    }
}
