/*
 * Builds the display text for one recordset row of a list. The text is the NAMEALIAS value, either
 * alone or padded to 40 characters and followed by a balance string, and optionally followed by
 * four extra values. Unless m_ShowAllMasters is set, only rows whose Status equals m_Status
 * produce text; any other row yields an empty string. The extra values come from
 * GetAddnInfoBtVals, and the balance text comes from CalculateBalInAddnInfoStr or
 * ShowItemBalanceWithMC.
 */
using System;
using Controller.Constants;

public partial class CBrHelp1
{
    private string GetValueFromRecordset(ADODB.Recordset p_rst)
    {
        // Stays empty for a row filtered out by status, and that empty result also stops the extra
        // values from being appended at the end.
        string l_Str = string.Empty;
        string l_BtVal1 = string.Empty;
        string l_BtVal2 = string.Empty;
        string l_BtVal3 = string.Empty;
        string l_BtVal4 = string.Empty;

        // The four values are fetched only when both flags are set; with m_ShowAddnInfoBt alone
        // they stay empty and only their separators are appended.
        if (m_ShowAddnInfo && m_ShowAddnInfoBt)
        {
            GetAddnInfoBtVals(g_OS.GetFldVal(p_rst.Fields["Code"]),
                              ref l_BtVal1,
                              ref l_BtVal2,
                              ref l_BtVal3,
                              ref l_BtVal4,
                              g_OS.GetFldVal(p_rst.Fields["NAMEORALIAS"]),
                              g_OS.GetFldVal(p_rst.Fields["NAMEALIAS"]));
        }

        if (m_ShowAddnInfo)
        {
            // This branch and the m_ShowAllMasters branch build identical text; this one does it
            // only for rows whose Status matches m_Status.
            if (!m_ShowAllMasters)
            {
                if (Convert.ToInt32(p_rst.Fields["Status"].Value) == m_Status)
                {
                    // Under item-level MC, item masters pass their DefaultMCCode to the balance
                    // calculation and MC masters use ShowItemBalanceWithMC. Other master types
                    // fall through to the generic case.
                    if (g_CC.MCAtItemLevel && (m_MasterType == MasterConstants.ITEM_MAST || m_MasterType == MasterConstants.MC_MAST))
                    {
                        if (m_MasterType == MasterConstants.ITEM_MAST)
                        {
                            l_Str = g_CL.PadRight((string)p_rst.Fields["NAMEALIAS"].Value, 40)
                                  + CalculateBalInAddnInfoStr(g_OS.GetFldVal(p_rst.Fields["AdditionalInfo"]),
                                                              g_OS.GetFldVal(p_rst.Fields["Code"]),
                                                              g_OS.GetFldVal(p_rst.Fields["DefaultMCCode"]));
                        }
                        else if (m_MasterType == MasterConstants.MC_MAST)
                        {
                            l_Str = g_CL.PadRight((string)p_rst.Fields["NAMEALIAS"].Value, 40)
                                  + ShowItemBalanceWithMC(g_OS.GetFldVal(p_rst.Fields["Code"]));
                        }
                    }
                    else
                    {
                        // A literal 0 takes the place of DefaultMCCode for master types without an
                        // item-level MC code.
                        l_Str = g_CL.PadRight((string)p_rst.Fields["NAMEALIAS"].Value, 40)
                              + CalculateBalInAddnInfoStr(g_OS.GetFldVal(p_rst.Fields["AdditionalInfo"]),
                                                          g_OS.GetFldVal(p_rst.Fields["Code"]),
                                                          0);
                    }
                }
            }
            else
            {
                if (g_CC.MCAtItemLevel && (m_MasterType == MasterConstants.ITEM_MAST || m_MasterType == MasterConstants.MC_MAST))
                {
                    if (m_MasterType == MasterConstants.ITEM_MAST)
                    {
                        l_Str = g_CL.PadRight((string)p_rst.Fields["NAMEALIAS"].Value, 40)
                              + CalculateBalInAddnInfoStr(g_OS.GetFldVal(p_rst.Fields["AdditionalInfo"]),
                                                          g_OS.GetFldVal(p_rst.Fields["Code"]),
                                                          g_OS.GetFldVal(p_rst.Fields["DefaultMCCode"]));
                    }
                    else if (m_MasterType == MasterConstants.MC_MAST)
                    {
                        l_Str = g_CL.PadRight((string)p_rst.Fields["NAMEALIAS"].Value, 40)
                              + ShowItemBalanceWithMC(g_OS.GetFldVal(p_rst.Fields["Code"]));
                    }
                }
                else
                {
                    l_Str = g_CL.PadRight((string)p_rst.Fields["NAMEALIAS"].Value, 40)
                          + CalculateBalInAddnInfoStr(g_OS.GetFldVal(p_rst.Fields["AdditionalInfo"]),
                                                      g_OS.GetFldVal(p_rst.Fields["Code"]),
                                                      0);
                }
            }
        }
        else if (!m_ShowAllMasters)
        {
            // Status is converted to Int32 before comparing it with m_Status.
            if (Convert.ToInt32(p_rst.Fields["Status"].Value) == m_Status)
            {
                // Without additional info the name is returned unpadded.
                l_Str = (string)p_rst.Fields["NAMEALIAS"].Value;
            }
        }
        else
        {
            l_Str = (string)p_rst.Fields["NAMEALIAS"].Value;
        }

        // Extra values are appended after ten spaces, with "þ" before the first and "ÿ" between
        // the rest. For example, values A, B, C, D give name + ten spaces + "þAÿBÿCÿD".
        if (m_ShowAddnInfoBt && !BlankStr(l_Str))
        {
            l_Str = l_Str + new string(' ', 10) + "þ" + l_BtVal1 + "ÿ" + l_BtVal2 + "ÿ" + l_BtVal3 + "ÿ" + l_BtVal4;
        }
        return l_Str;
    }
}
