/*
 * Produces help-list display text: a left-padded closing quantity for the current item at a given
 * MC code, and four additional-info values for a code read from Help1AddnInfo.
 */
using ADODB;
using System;

public partial class CBrHelp1
{
    private string ShowItemBalanceWithMC(long p_MCCode)
    {
        double ClsBal = 0;
        string functionReturnValue = string.Empty;
        // Either code being zero yields an empty string, so callers show blank text rather than a
        // zero balance.
        if (!(p_MCCode == 0) & !(m_ItemCode == 0))
        {
            double tempVar = g_MS.GetItemMCClosingBals(m_ItemCode, p_MCCode, m_Date, out ClsBal, m_VchCode);
            // Comma-formatted with the configured quantity decimals, padded to 12 characters, then
            // followed by the item's unit name.
            functionReturnValue = g_CL.PadLeft(g_CL.FormatNum(tempVar, 12, g_CC.QtyDecimal, missing: Type.Missing, WithComma: true), 12) + " " + m_ItemUnitName;
        }
        return functionReturnValue;
    }

    private void GetAddnInfoBtVals(long p_Code, ref string p_AddnInfoBt1, ref string p_AddnInfoBt2, ref string p_AddnInfoBt3, ref string p_AddnInfoBt4, int p_NameOrAlias = 0, string p_MultiAliasName = "")
    {
        Recordset Addnrs;
        string AddnStr = null;

        // Mode 4 with a non-blank alias selects only that alias's row; otherwise mode-4 rows are
        // excluded from the lookup.
        if (p_NameOrAlias == 4 & !BlankStr(p_MultiAliasName))
            AddnStr = " And NameAlias = " + g_CL.MakeQueryStr(p_MultiAliasName) + " And NameOrAlias = " + p_NameOrAlias;
        else
            AddnStr = " And NameOrAlias <> " + 4.ToString();

        Addnrs = g_OS.GetRecordset("Select * From Help1AddnInfo Where Code = " + p_Code.ToString() + AddnStr);

        // With no matching row, the ref arguments keep whatever values the caller passed in.
        if (Addnrs != null && Addnrs.RecordCount > 0)
        {
            p_AddnInfoBt1 = g_OS.GetFldVal(Addnrs.Fields["AddnInfoBt1"]);
            p_AddnInfoBt2 = g_OS.GetFldVal(Addnrs.Fields["AddnInfoBt2"]);
            p_AddnInfoBt3 = g_OS.GetFldVal(Addnrs.Fields["AddnInfoBt3"]);
            p_AddnInfoBt4 = g_OS.GetFldVal(Addnrs.Fields["AddnInfoBt4"]);
        }
    }
}
