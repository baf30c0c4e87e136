/*
 * Runs the dialog that edits an account's opening balance split across branches. The caller passes
 * the account name, its DC type, the total balance and the branch rows through SetData and shows
 * the dialog. Once CloseRequested fires with EntryDone true, the caller reads the rows and balance
 * back with GetData. Saving first lets the view cancel through BeforeSave, then renumbers the rows
 * and resolves each branch name to a code, then runs canBeSaved; the first rule a row breaks is
 * reported in a popup. Quit closes without setting EntryDone, which the caller takes as a cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for formats/frmBranchwiseOpBal — Consolidated Branchwise Bal canvas.
    /// </summary>
    public class frmBranchwiseOpBalViewModel : INotifyPropertyChanged
    {
        // ─── Header ──────────────────────────────────────────────────────────
        public List<AccOpBalMultiCurrDTO> BranchwiseCurCol { get; set; } = new List<AccOpBalMultiCurrDTO>();
        /// <summary>
        /// Starts as the type passed to SetData, which may then replace it based on the account
        /// group.
        /// </summary>
        public string m_DefaultDCType { get; private set; } = "";

        // ─── Commands ────────────────────────────────────────────────────────
        private readonly RelayCommand saveCommand;
        private readonly RelayCommand quitCommand;

        public frmBranchwiseOpBalViewModel()
        {
            saveCommand = new RelayCommand(_ => executeSave());
            quitCommand = new RelayCommand(_ => executeQuit());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Branch-wise Opening Balance",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(backCmdExecute)
                }
            };
        }

        // ─── Properties ──────────────────────────────────────────────────────

        private string accountText = "Account : A";
        public string AccountText
        {
            get => accountText;
            set { if (accountText != value) { accountText = value; onPropertyChanged(); } }
        }

        private string totalOpBalText = "0.00";
        public string TotalOpBalText
        {
            get => totalOpBalText;
            set { if (totalOpBalText != value) { totalOpBalText = value; onPropertyChanged(); } }
        }

        public ICommand SaveCommand => saveCommand;
        public ICommand QuitCommand => quitCommand;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private bool isPopupMode;
        public bool IsPopupMode
        {
            get => isPopupMode;
            set { if (isPopupMode != value) { isPopupMode = value; onPropertyChanged(); onPropertyChanged(nameof(ShowTopBar)); } }
        }
        public bool ShowTopBar => !isPopupMode;

        // ─── Events ──────────────────────────────────────────────────────────
        public event EventHandler<CancelEventArgs> BeforeSave;
        public event EventHandler CloseRequested;

        // ─── INotifyPropertyChanged ──────────────────────────────────────────
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ─── Result (public API used by origin views after dialog closes) ─────
        public bool EntryDone { get; private set; }
        public string m_CurName { get; private set; }
        public double OpBal { get; set; }

        /// <summary>
        /// Populate branchwise rows to edit (called by origin views before showing dialog).
        /// </summary>
        public void SetData(string p_AccName, string p_DCType, double p_OpBal,
            List<AccOpBalMultiCurrDTO> p_BranchwiseCurCol, string p_GroupName = "")
        {
            // A null name still yields "Account : ", so the header is never left blank.
            AccountText = "Account : " + (p_AccName ?? "").Trim();
            m_DefaultDCType = p_DCType ?? "";
            // Uses the company currency symbol, or "Rs." when none is set.
            m_CurName = string.IsNullOrEmpty(CompSettings.CurSymbol) ? "Rs." : CompSettings.CurSymbol;
            OpBal = p_OpBal;
            // The caller's list itself is kept, not a copy. The renumbering and branch codes
            // written by executeSave therefore land in the caller's row objects, and GetData
            // returns the same list.
            BranchwiseCurCol = p_BranchwiseCurCol ?? new List<AccOpBalMultiCurrDTO>();

            // Derive DC type from the group when a group is given
            if (!CommonFnc.BlankStr(p_GroupName))
            {
                // The group overrides p_DCType only when its name resolves to a code above zero
                // and it looks like an asset ("D") or a liability ("C"); otherwise the passed type
                // stands. Example: type "C" with an asset group ends as "D".
                long grpCode = MasterHelper.MasterName2CodeIfExist(p_GroupName, MasterConstants.AGRP_MAST);
                if (grpCode > 0)
                {
                    if (MasterHelper.ifSeemsToBeAsset(grpCode)) m_DefaultDCType = "D";
                    else if (MasterHelper.ifSeemsToBeLiability(grpCode)) m_DefaultDCType = "C";
                }
            }
        }

        /// <summary>
        /// Get edited branchwise rows and overall opening balance after dialog closes with EntryDone = true.
        /// </summary>
        public List<AccOpBalMultiCurrDTO> GetData(out double p_OpBal)
        {
            // Returns whatever OpBal holds. Nothing here sums the rows into it, so it is the
            // SetData value unless something has assigned OpBal since.
            p_OpBal = OpBal;
            return BranchwiseCurCol;
        }

        // ─── Validation ──────────────────────────────────────────────────────

        public bool validOpBal(AccOpBalMultiCurrDTO udtData, ref string p_strError)
        {
            // Rows saved through executeSave have already been renumbered from 1, so this check
            // only catches bad numbers from direct callers.
            if (udtData.SrNo < 1)
            {
                p_strError = "Invalid SrNo. ( Row No. - " + udtData.SrNo.ToString() + " )";
                return false;
            }
            // Branch names are checked against the branch master only when the company keeps
            // multi-branch details; otherwise any name passes.
            if (CompSettings.MaintainMultiBranchDet && !MasterHelper.MasterNameExist(udtData.BranchName, MasterConstants.BRANCH_MAST, false))
            {
                p_strError = "Invalid Branch Name specified in Consolidated Branch-wise Bal. for '" +
                    udtData.Name + "' ( S.No. - " + udtData.SrNo.ToString() + " )";
                return false;
            }
            return true;
        }

        public bool canBeSaved(ref string p_strError)
        {
            // Three passes run in a fixed order: per-row validity for every row, then nonzero
            // balances, then duplicate branches. The first failure sets p_strError and ends the
            // check.
            for (int i = 0; i < BranchwiseCurCol.Count; i++)
            {
                if (!validOpBal(BranchwiseCurCol[i], ref p_strError))
                    return false;
            }
            for (int i = 0; i < BranchwiseCurCol.Count; i++)
            {
                if (CommonFnc.IfZero(BranchwiseCurCol[i].BaseCurOpBal))
                {
                    p_strError = "Opening Balance can not be zero - ( S.No. " + (i + 1).ToString() + ")";
                    return false;
                }
            }
            for (int i = 0; i < BranchwiseCurCol.Count; i++)
            {
                // Names are trimmed and compared case-insensitively, with null counted as empty,
                // so two blank names also count as duplicates. Because the outer index rises
                // first, rows 2 and 4 sharing a name are reported as "S.No. 2 & 4".
                for (int j = 0; j < BranchwiseCurCol.Count; j++)
                {
                    if (i != j)
                    {
                        if (string.Equals((BranchwiseCurCol[i].BranchName ?? "").Trim(),
                            (BranchwiseCurCol[j].BranchName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            p_strError = "Duplicate Branch Master - ( S.No. " + (i + 1).ToString() +
                                " & " + (j + 1).ToString() + " )";
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        // ─── Commands ────────────────────────────────────────────────────────

        private void executeSave()
        {
            var cancelArgs = new CancelEventArgs();
            BeforeSave?.Invoke(this, cancelArgs);
            // A handler that sets Cancel stops the save before any row is changed.
            if (cancelArgs.Cancel) return;

            // Refresh derived fields
            for (int i = 0; i < BranchwiseCurCol.Count; i++)
            {
                // Renumbering before canBeSaved makes SrNo match the grid order and the S.No.
                // figures in its messages. On every attempt, tmpCurCode is cleared and
                // tmpBranchCode is looked up again from the branch name.
                BranchwiseCurCol[i].SrNo = i + 1;
                BranchwiseCurCol[i].tmpCurCode = 0;
                BranchwiseCurCol[i].tmpBranchCode = MasterHelper.MasterName2CodeIfExist(BranchwiseCurCol[i].BranchName, MasterConstants.BRANCH_MAST);
            }

            string strError = "";
            if (!canBeSaved(ref strError))
            {
                PopupService.Instance.FieldInvalidMsg(strError, "Invalid Data !!");
                return;
            }
            // EntryDone is set only on this path, so a dialog closed any other way reads as
            // cancelled.
            EntryDone = true;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void executeQuit()
        {
            // Cancel: leave EntryDone false so origin view can detect cancel
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void backCmdExecute(object obj)
        {
            // Goes back through the navigation service in both popup and page mode, without
            // raising CloseRequested or setting EntryDone.
            NavigationService.Instance.GoBack();
        }
    }
}
