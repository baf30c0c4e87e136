/*
 * Looks up and steps through HELP1 entries for the master series and record type held in m_MSCode
 * and m_nRecType. GoBottom and SeekEntry build SQL text and run it through the GetRecordSet
 * wrapper; under the ODP provider they drop "TOP 1" and add a trailing "FETCH FIRST 1 ROW ONLY"
 * instead. GetNext and GetPrev pass the work to MyGetList, or to MyGetListH2 when IsHelp2Search is
 * set, and return the first entry found. The other helpers parse configuration XML, splice strings
 * and gather master codes from transaction tables.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using ADODB;

public partial class CBrHelp1
{
    /// <summary>
    /// Sorting NAMEALIAS in descending order makes the single fetched row the last alias. An empty
    /// string comes back when the recordset is null or has no rows.
    /// </summary>
    public string GoBottom()
    {
        string BlankStr = string.Empty;
        string strSQl = "SELECT TOP 1 NAMEALIAS FROM HELP1 WHERE MASTERSERIES = " + m_MSCode + " AND RECTYPE = " + m_nRecType + " ORDER BY NAMEALIAS DESC";
        if (DBFunctions.g_Provider == DBFunctions.DBPROVIDERS.ODP) // Oracle does not support "TOP"
            strSQl = strSQl.Replace("SELECT TOP 1", "SELECT") + " FETCH FIRST 1 ROW ONLY";
        ADODB.Recordset RS = GetRecordSet(strSQl);
        if (RS is not null && !RS.EOF)
            BlankStr = (string)RS.Fields["NAMEALIAS"].Value;
        if (RS is not null) RS.Close();
        return BlankStr;
    }
    public string GetNext(string p_ListBoxStr, string p_TextBoxStr)
    {
        // Asks for one entry only. GetPrev makes the same call except that its fourth argument is
        // true. The Help2 path puts m_SearchPrefix in front of the typed text.
        Collection colString = IsHelp2Search ? MyGetListH2(m_SearchPrefix + p_TextBoxStr, 1, p_ListBoxStr, false, false) : MyGetList(p_TextBoxStr, 1, p_ListBoxStr, false, false);
        if (colString.Count > 0)
            return (string)colString[1];
        return string.Empty;
    }
    public string GetPrev(string p_ListBoxStr, string p_TextBoxStr)
    {
        Collection colString = IsHelp2Search ? MyGetListH2(m_SearchPrefix + p_TextBoxStr, 1, p_ListBoxStr, true, false) : MyGetList(p_TextBoxStr, 1, p_ListBoxStr, true, false);
        if (colString.Count > 0)
            return (string)colString[1];
        return string.Empty;
    }

    #region MyFunctions
    /// <summary>
    /// Reads MasterCode2 values for the item from Tran4, DailySum and Tran2, with UNION removing
    /// duplicates. A code is kept only if it is in the list returned for g_UserProfile.BranchCode.
    /// </summary>
    private Collection GetMCColItemWiseForGivenBranch(long p_ItemCode, long p_branchcode)
    {
        Collection arrMc = g_MS.GetMCCodesForBranch(g_UserProfile.BranchCode);
        var GetMCCol = new Collection();
        string strErr = string.Empty;
        string strSQl = "SELECT MasterCode2 FROM Tran4 WHERE MasterCode1 = " + p_ItemCode.ToString() +
                                             " UNION SELECT MasterCode2 FROM DailySum WHERE MasterCode1 = " + p_ItemCode.ToString() +
                                             " UNION SELECT MasterCode2 FROM Tran2 WHERE MasterCode1 = " + p_ItemCode.ToString();
        ADODB.Recordset RS = g_OS.GetRecordset(strSQl);
        // With a null or empty recordset the loop is skipped and an empty collection is returned.
        if (RS is not null && RS.RecordCount > 0)
        {
            RS.MoveFirst();
            while (!RS.EOF)
            {
                long nMC = g_OS.GetFldVal(RS.Fields["MasterCode2"]);
                if (g_CL.CheckItemInColIfExists(arrMc, nMC, false, ref strErr))
                    GetMCCol.Add(nMC);
                RS.MoveNext();
            }
        }

        return GetMCCol;
    }
    /// <summary>
    /// Positions count from 1. For example, "ABCDE" with start 2, length 2 and insert "xy" gives
    /// "A" + "xy" + "DE" = "AxyDE". A start below 1 is treated as 1.
    /// </summary>
    private string ReplaceMid(string p_original, int p_start, int p_length, string p_insert)
    {
        if (p_start < 1) p_start = 1;
        // Short input is first padded to start + length - 1 characters, so the final Substring
        // stays in range.
        if (p_original.Length < p_start + p_length - 1)
            p_original = g_CL.PadRight(p_original, p_start + p_length - 1);
        return p_original.Substring(0, p_start - 1) + p_insert + p_original.Substring(p_start - 1 + p_length);
    }
    #endregion

    #region Open, Close etc. EOF done with Extent. 
    private GlobalConst.udtMastConfig GetMastConfigXML2UDT(string p_xmlstr)
    {
        var nMastConfig = new GlobalConst.udtMastConfig();
        XDocument xDoc = XDocument.Parse(p_xmlstr);
        string strVal = string.Concat(xDoc.Root.Nodes().OfType<XText>().Select(t => t.Value));
        // Only the root's own text nodes are read, so the child elements' text is not joined
        // into the master type.
        nMastConfig.tmpMastType = int.Parse(strVal);
        // Fills AddnInfo[0..2] from the elements AddnInfoBtLines0 to AddnInfoBtLines2. If an
        // element is missing, int.Parse gets an empty string and throws.
        for (int i = 0, loopTo = 2; i <= loopTo; i++)
            nMastConfig.AddnInfo[i] = int.Parse(xDoc.Root.Element("AddnInfoBtLines" + i.ToString())?.Value ?? string.Empty);
        return nMastConfig;
    }

    #endregion

    #region Misc. Functions

    /// <summary>
    /// Both null and DBNull become "", so callers never get a database null.
    /// </summary>
    private object GetFldVal(Field p_Field)
    {
        object FldVal = p_Field.Value;
        if (FldVal is null || Convert.IsDBNull(FldVal))
            return "";
        return FldVal;
    }
    /// <summary>
    /// Replaces m_MastConfig with a new default value and returns it.
    /// </summary>
    public GlobalConst.udtMastConfig GetMastConfig()
    {
        m_MastConfig = new GlobalConst.udtMastConfig();
        return m_MastConfig;
    }
    #endregion

    #region Search Functions
    /// <summary>
    /// Returns true only when a row has exactly this alias. Blank text returns false without
    /// running a query.
    /// </summary>
    public bool SeekEntry(string sText)
    {
        bool SeekEntryRet;
        if (!BlankStr(sText))
        {
            string SQLString;
            if (DBFunctions.g_Provider == DBFunctions.DBPROVIDERS.ODP) // Oracle does not support "TOP"
                SQLString = "Select NameAlias From Help1 Where " + "MASTERSERIES = " + m_MSCode + " AND RECTYPE = " + m_nRecType;
            else
                SQLString = "Select Top 1 NameAlias From Help1 Where " + "MASTERSERIES = " + m_MSCode + " AND RECTYPE = " + m_nRecType;


            // Unless all masters are shown, only rows with the current m_Status match.
            if (!m_ShowAllMasters)
                SQLString += " AND STATUS = " + m_Status;

            SQLString += " AND NAMEALIAS = " + g_CL.MakeQueryStr(sText);
            if (DBFunctions.g_Provider == DBFunctions.DBPROVIDERS.ODP) // Oracle does not support "TOP"
                SQLString += " Fetch First 1 Row Only";
            ADODB.Recordset rst = GetRecordSet(SQLString);
            SeekEntryRet = rst is not null && rst.RecordCount > 0;
        }
        else
            SeekEntryRet = false;
        return SeekEntryRet;
    }
    #endregion

    #region Database wrappers
    private ADODB.Recordset GetRecordSet(string sql) => DBFunctions.GetRecordSet(sql);
    #endregion

    #region Error Handlers

    /// <summary>
    /// A null string and a string of only whitespace both count as blank.
    /// </summary>
    public bool BlankStr(string p_str)
    {
        bool result = true;
        if (p_str is not null)
            result = p_str.Trim().Length == 0;
        return result;
    }

    #endregion

    #region "Misc"
    public string GetAddInfoFilter()
    {
        return string.Empty;
    }

    #endregion
}
