// Stand-in for the legacy accounting engine's CMasterServices object (ProgID BM2L.CMasterServices), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.ms. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling; a master name is
// checked against the masters the program keeps, names and codes of masters are read from them, and a branch's sync
// of clearing dates, an item's main unit and stock in a material centre and the freeze of a month's closing stock read
// from it (ProgramData).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CMasterServices")]
    public class CMasterServices
    {
        public bool CheckIfMasterIsDeactivated(object p1, object p2) { return false; }
        /// <summary>Called by reflection with the mail text by reference; no books are frozen here.</summary>
        public object CheckForFrozenStockAcc(object finMonth, ref string emailBody) { return null; }
        public object GetAllMasterSeriesGrpColByMasterCode(object p1, object p2) { return null; }
        /// <summary>The branch of the code as the head office syncs with it (FrmClrDate): its code, whether it takes clearing dates.</summary>
        public BranchMastData GetBranchMastData(object branchCode)
        {
            long code = Convert.ToInt64(branchCode);
            return new BranchMastData { TmpCode = code, UpdateBankRecoInBO = ProgramData.BankRecoSynced != null && ProgramData.BankRecoSynced(code) };
        }
        /// <summary>The name of the main unit of the item of the name, as its master keeps it.</summary>
        public string GetItemMainUnitName(object itemName) { return ProgramData.ItemMainUnitName?.Invoke(Convert.ToString(itemName)) ?? ""; }
        public int GetMasterSeriesGrpCodeForCurUser() { return 0; }
        public bool IfBranchTaggedInAnyUser(object p1, ref string p2) { return false; }
        /// <summary>Whether the closing stock of the stock account is frozen for the financial month, as the program keeps it.</summary>
        public bool IfClosingStockFreezed(object stockAccCode, object finMonth)
        {
            return ProgramData.ClosingStockFrozen != null && ProgramData.ClosingStockFrozen(Convert.ToInt32(stockAccCode), Convert.ToInt32(finMonth));
        }
        /// <summary>The name of the master of the code, as the program keeps it (ProgramData); empty when there is none.</summary>
        public string MasterCode2Name(object masterCode) { return ProgramData.MasterName?.Invoke(Convert.ToInt64(masterCode)) ?? ""; }
        public string MasterCode2NameIfExist(object masterCode) { return MasterCode2Name(masterCode); }
        /// <summary>The code of the master of the type with the name, as the program keeps it; 0 when there is none.</summary>
        public int MasterName2CodeIfExist(object name, object masterType) { return ProgramData.MasterCode?.Invoke(Convert.ToString(name), Convert.ToInt32(masterType)) ?? 0; }
        public object TagMasterSeriesGrpCodeForCurUser() { return null; }
        /// <summary>
        /// Whether the name (and the alias, when one is given) may be given to a master of the type: not blank and not
        /// the name or alias of another master of the type the company holds (masterCode: the one being modified, 0 for
        /// a new one). False with the reason in err.
        /// </summary>
        public bool ValidMasterName(object masterType, object name, object alias, object mode, object masterCode, ref string err)
        {
            string n = Convert.ToString(name).Trim(), a = Convert.ToString(alias).Trim();
            var exists = ProgramData.MasterNameOrAliasExists;
            err = n.Length == 0 ? "Name can not be blank." : exists == null ? "The company's masters can not be read." : "";
            foreach (string text in a.Length == 0 ? new[] { n } : new[] { n, a })
                if (err.Length == 0 && exists(Convert.ToInt32(masterType), text, Convert.ToInt64(masterCode)))
                    err = "'" + text + "' already exists.";
            return err.Length == 0;
        }
        public object getallmc(object p1, object p2) { return null; }
        /// <summary>
        /// Closing stock of an item in a material centre on the date (main unit; alternate unit in altQty), leaving out the
        /// voucher of the code: from the item lines of the program's vouchers.
        /// </summary>
        public double GetItemMCClosingBals(object itemCode, object mcCode, object date, out double altQty, object vchCode)
        {
            var stock = ProgramData.ItemMCStock?.Invoke(Convert.ToInt64(itemCode), Convert.ToInt64(mcCode), Convert.ToDateTime(date), Convert.ToInt64(vchCode ?? 0)) ?? (0, 0);
            altQty = stock.Alt;
            return stock.Main;
        }
        /// <summary>Closing balance of an account. The stand-in keeps no books: 0.</summary>
        public double GetAccClosingBals(object accCode, object date, out double altBal, object vchCode) { altBal = 0; return 0; }
        /// <summary>Material centres of a branch; the stand-in keeps no masters: an empty collection.</summary>
        public Microsoft.VisualBasic.Collection GetMCCodesForBranch(object branchCode) { return new Microsoft.VisualBasic.Collection(); }
        public string MasterCode2Alias(object code, object masterType) { return ""; }
        /// <summary>Stock price of a quantity of the item at a material centre; no stock kept: zero.</summary>
        public double GetItemMCPriceForQty(object itemCode, object mcCode, object date, object stockValMethod, object mcQty, object qty, object vchCode) { return 0; }
    }

    [ComVisible(true)]
    public class BranchMastData
    {
        public long TmpCode { get; set; }
        public bool UpdateBankRecoInBO { get; set; }
    }
}
