/*
 * Writes a master's current balance into fixed-width slots of its additional-info string, for
 * ledger and item masters. For each slot the method gets its position and width, pads the string
 * so the slot fits, and fetches a closing balance using m_Date and m_VchCode. It then formats the
 * balance right-aligned to the slot width and overwrites the slot. Items have a stock slot and an
 * alternate-quantity slot, and each is filled only when its width is positive.
 */
using Heimdall;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Windows;
using System.Windows.Controls;
using static GlobalConst;

public partial class CBrHelp1
{
    private string CalculateBalInAddnInfoStr(string p_str, long p_Code, long p_MCCode)
    {
        double l_Bal;
        double Qty = 0;
        int l_LenBal, l_Pos = 0;
        string strTemp;
        Collection arrTemp;
        int l;
        if (m_MastConfig.tmpMastType == udtMastType.catLedger)
        {
            l_LenBal = g_OS.GetAddnInfoLength(m_MastConfig, g_GC.ADDN_INFO_ACC_CURRENT_BAL, out l_Pos);
            if (l_LenBal > 0)
            {
                // The padded length l_Pos + l_LenBal + 1 keeps the slot inside the string. For
                // example, l_Pos 10 and width 12 give at least 23 characters, so ReplaceMid at
                // position 11 has room.
                if (p_str.Length < l_Pos + l_LenBal + 1)
                    p_str = g_CL.PadRight(p_str, l_Pos + l_LenBal + 1);
                l_Bal = g_MS.GetAccClosingBals(p_Code, m_Date, out Qty, m_VchCode);
                strTemp = g_CL.PadLeft(g_CL.FormatNumWithDC(l_Bal, l_LenBal, g_CC.CurDecimal, true, System.Type.Missing, true), l_LenBal);
                p_str = ReplaceMid(p_str, l_Pos + 1, l_LenBal, strTemp);
            }
        }
        else if (m_MastConfig.tmpMastType == udtMastType.catItem)
        {
            l_LenBal = g_OS.GetAddnInfoLength(m_MastConfig, g_GC.ADDN_INFO_ITEM_CURRENT_STOCK, out l_Pos);
            if (l_LenBal > 0)
            {
                if (p_str.Length < l_Pos + l_LenBal + 1)
                    p_str = g_CL.PadRight(p_str, l_Pos + l_LenBal + 1);
                // A single lookup is used when an MC code is given or the user has no branch
                // (BranchCode 0). Otherwise stock is summed over the branch's MCs for this item.
                if (p_MCCode != 0 || g_UserProfile.BranchCode == 0L)
                {
                    l_Bal = g_MS.GetItemMCClosingBals(p_Code, p_MCCode, m_Date, out Qty, m_VchCode);
                    strTemp = g_CL.PadLeft(g_CL.FormatNum(l_Bal, l_LenBal, g_CC.QtyDecimal, System.Type.Missing, true), l_LenBal);
                    p_str = g_CL.ReplaceMid(p_str, l_Pos + 1, l_LenBal, strTemp);
                }
                else
                {
                    l_Bal = 0;
                    arrTemp = GetMCColItemWiseForGivenBranch(p_Code, g_UserProfile.BranchCode);
                    if (arrTemp.Count != 0)
                    {
                        // The VB Collection is 1-based, so indexes run from 1 to Count. An empty
                        // collection leaves the balance at 0.
                        for (l = 1; l <= arrTemp.Count; l++)
                            l_Bal += g_MS.GetItemMCClosingBals(p_Code, arrTemp[l], m_Date, out Qty, m_VchCode);
                    }

                    strTemp = g_CL.PadLeft(g_CL.FormatNum(l_Bal, l_LenBal, g_CC.QtyDecimal, System.Type.Missing, true), l_LenBal);
                    p_str = ReplaceMid(p_str, l_Pos + 1, l_LenBal, strTemp);
                }
            }

            l_LenBal = g_OS.GetAddnInfoLength(m_MastConfig, g_GC.ADDN_INFO_ITEM_CURRENT_STOCK_ALT, out l_Pos);
            if (l_LenBal > 0)
            {
                if (p_str.Length < l_Pos + l_LenBal + 1)
                    p_str = g_CL.PadRight(p_str, l_Pos + l_LenBal + 1);
                // The returned balance is discarded. Only the out Qty is written to the alternate
                // slot.
                g_MS.GetItemMCClosingBals(p_Code, p_MCCode, m_Date, out Qty, m_VchCode);
                strTemp = g_CL.PadLeft(g_CL.FormatNum(Qty, l_LenBal, g_CC.QtyDecimal, System.Type.Missing, true), l_LenBal);
                p_str = ReplaceMid(p_str, l_Pos + 1, l_LenBal, strTemp);
            }
        }

        return p_str;
    }
}
