// The invoice as the main window's key handler (IKeyHandler), as the other voucher screens
// are: F2 saves through the view's Save path (SaveRequested, the Save button's checks first), the
// print key prints a saved voucher. The invoice screen has no delete, copy or record browsing, so
// those keys do nothing.
using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Services;
using Step = Presentation.ViewModels.CreateAccVchDoubleEntryViewModel.AfterSaveActionType;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel : IKeyHandler
    {
        /// <summary>Raised by F2; the view runs its Save button's path.</summary>
        public event EventHandler SaveRequested;

        public string FormTag => "VOUCHER";
        public int FormState => 0;
        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => InputMode == 2 && VchCode > 0;

        public void saveRec() => SaveRequested?.Invoke(this, EventArgs.Empty);
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { if (AllowPrintRec) OutputRequested?.Invoke(Step.PrintDocument, 1, null); }

        /// <summary>
        /// Raised for an output of the saved voucher: the step (document, e-mail or SMS), its document format slot,
        /// and what runs once the user is done with it (null for the print key).
        /// </summary>
        public event Action<Step, int, Action> OutputRequested;

        /// <summary>
        /// After a save, as the accounting vouchers and the stock journal: the series' steps one after another, each
        /// asked first where the series says so, then onAllDone; a voucher waiting for approval gets none.
        /// </summary>
        public void runAfterSaveSteps(Action onAllDone)
        {
            bool approved = true;
            try
            {
                string user = Domain.Users.Core.UserSession.isInitialized ? Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "" : Controller.Constants.GlobalVars.currUser ?? "";
                approved = ServiceRegistry.Resolve<IMasterServiceRepository>().resolveVoucherApproval(VchCode, VchType, VchSeriesCode, user, (title, msg) => PopupService.Instance.ShowError(title, msg)).Item2;
            }
            catch { approved = true; }
            string docName = CommonFnc.prid2Name(CommonFnc.vchType2PRID(VchType, false));
            var steps = new Queue<(Step step, int slot, string ask)>(approved ? afterSaveSteps(VchConfig, docName) : new List<(Step, int, string)>());
            Action next = null;
            next = () =>
            {
                while (steps.Count > 0)
                {
                    var s = steps.Dequeue();
                    string title = s.step == Step.Email ? "E-Mail Sending !" : s.step == Step.SMS ? "SMS Sending !" : docName + " Printing !";
                    if (s.ask == null || PopupService.Instance.AskYesNo(s.ask, title)) { OutputRequested?.Invoke(s.step, s.slot, next); return; }
                }
                onAllDone?.Invoke();
            };
            next();
        }

        /// <summary>
        /// The series' steps after a save: each document format it prints (PrintDocument, NoOfFormats, at least one),
        /// its e-mail (PrintEmail) and its SMS (PrintSms), with the question to ask first (null: run without asking)
        /// where its prompt flag for that slot is set.
        /// </summary>
        public static List<(Step step, int slot, string ask)> afterSaveSteps(VchConfigDTO cfg, string docName)
        {
            var steps = new List<(Step, int, string)>();
            if (cfg == null) return steps;
            string ask(bool[] prompts, string[] formats, int slot, string what)
            {
                if (prompts == null || slot >= prompts.Length || !prompts[slot]) return null;
                string format = formats != null && slot < formats.Length ? formats[slot] : "";
                return what + (string.IsNullOrWhiteSpace(format) ? "" : " (" + format + ")") + " ?";
            }
            if (cfg.PrintDocument)
                for (int slot = 1; slot <= Math.Max(cfg.NoOfFormats, 1); slot++) steps.Add((Step.PrintDocument, slot, ask(cfg.PromptToPrintDoc, cfg.DocFormatNames, slot, "Print " + docName)));
            if (cfg.PrintEmail) steps.Add((Step.Email, 1, ask(cfg.PromptToPrintEmail, cfg.EmailFormatName, 1, "Send E-Mail")));
            if (cfg.PrintSms) steps.Add((Step.SMS, 1, ask(cfg.PromptToPrintSms, cfg.SmsFormatName, 1, "Send SMS")));
            return steps;
        }
    }
}
