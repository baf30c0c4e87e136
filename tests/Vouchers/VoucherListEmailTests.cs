using System;
using System.Collections.Generic;
using System.IO;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Tests.Services;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// The voucher list's e-mail row action. Followed for the view part (WPF does not run here): the action
    /// raises PrintRequested with mode 62, Vch_Listing.printVoucher writes the voucher's PDF through
    /// PrintingService and opens frmEmail on it, and frmEmailViewModel.SendEmail hands it to MailService.
    /// </summary>
    [Collection("ContextFactory")]
    public class VoucherListEmailTests : VoucherTestData
    {
        [Fact]
        public void EmailActionOfASelectedVoucher_ReachesTheMailServiceWithItsPdf()
        {
            var config = Vch_ListingConfig.getConfig(9);
            Assert.Contains("SendEmail", config.AvailableActions);

            db.master(30, 2, "Ravi Traders");
            db.Tran1Set.Add(new Tran1Entity { VchCode = 5, VchType = 9, VchNo = "S/5", Date = new DateTime(2025, 4, 5), MasterCode1 = 30, VchAmtBaseCur = 500 });
            register<IInvoiceRepository>(new InvoiceRepository(db));
            string dir = Path.Combine(Path.GetTempPath(), "vchlist-mail-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var request = new PrintingRequestDTO { repId = (short)config.RepId, vchRequest = new VchRequestDTO { vchCode = 5 }, formatName = "STANDARD", outputFilePath = Path.Combine(dir, "C1_Vch5.pdf") };
                bool noFormat = false;
                string err = "";
                Assert.True(new PrintingService(new PrintRepository(db)).generatePdf(ref request, PrintOutputType.Pdf, ref noFormat, ref err), err);

                var (port, dialogues) = MailSyncAndPrintingTests.StartSmtpStandIn(1);
                var mail = new MailService(new UserPref1Repository(new InMemoryMasterDbContext()));
                mail.saveEmailConfig(new EmailDTO { emailSendMode = 1, smtpServer = "127.0.0.1", smtpPort = (short)port, senderEmail = "shop@example.com" }, ref err);
                EmailDTO message = mail.getEmailConfig(out err);
                message.recipientEmailList = new List<string> { "ravi@example.com" };
                message.subject = "Sales - S/5";
                message.pdfAttachmentList = new List<string> { request.outputFilePath };
                mail.sendMail(message, ref err);

                Assert.Equal("", err);
                Assert.True(dialogues.Wait(10000), "the SMTP stand-in got no message");
                Assert.Contains("C1_Vch5.pdf", dialogues.Result[0]);
                // The attachment is the PDF written for the voucher ("%PDF-" in base64).
                Assert.Contains("JVBERi0", dialogues.Result[0]);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
