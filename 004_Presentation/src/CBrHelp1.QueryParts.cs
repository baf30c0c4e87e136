/*
 * Builds SQL fragments for list lookups and fills a Collection from query results. AddToRetCol
 * stores the query's recordset in the shared m_Rst field, which ValidRecord checks before each row
 * is read.
 */
using System;
using System.Text;
using ADODB;
using CrossCutting;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

public partial class CBrHelp1
{

    private string MakeInQryStrForExistingList(Collection p_Strs)
    {
        var lRes = new StringBuilder("(");
        // An empty collection yields "('')" instead of the invalid "()".
        if ((p_Strs.Count > 0))
        {
            int iStr;
            // Collection indexes start at 1. For values A and B the result is "(" + quoted A + ","
            // + quoted B + ")".
            for (iStr = 1; (iStr <= p_Strs.Count); iStr++)
            {
                string lStr = (string)p_Strs[iStr];
                if ((lStr.Length > 40))
                {
                    lStr = lStr.Substring(0, 40);
                }
                lRes.Append(g_CL.MakeQueryStr(lStr));
                lRes.Append(iStr < p_Strs.Count ? "," : ")");
            }
        }
        else
        {
            lRes.Append("'')");
        }
        return lRes.ToString();
    }

    public string LikeQryStrFullSearch(string p_str, bool p_WildCardBeforeFirstChar)
    {
        string lRes = string.Empty;
        for (int i = 1; i <= p_str.Length; i++)
        {
            // Puts m_LikeQryChar1 between characters but not after the last, so "ab" becomes "a" +
            // m_LikeQryChar1 + "b".
            lRes = lRes + p_str.Substring(i - 1, 1) + (i == p_str.Length ? string.Empty : m_LikeQryChar1);
        }
        lRes = CheckSpecialChar(lRes);
        // True wraps the pattern in wildcards at both ends; false adds one only at the end.
        if (p_WildCardBeforeFirstChar)
        {
            lRes = m_LikeQryChar + lRes + m_LikeQryChar;
        }
        else
        {
            lRes += m_LikeQryChar;
        }
        lRes = g_CL.MakeQueryStr(lRes);
        return lRes;
    }

    private bool ValidRecord()
    {
        if (m_Rst == null)
            return false;
        return !m_Rst.EOF && !m_Rst.BOF;
    }

    private void AddToRetCol(string p_Qry, int p_MaxElements, Collection p_RetCol, bool p_EnableEndOfList = false)
    {
        m_Rst = GetRecordSet(p_Qry);
        if ((m_Rst != null && m_Rst.RecordCount > 0))
        {
            if (p_EnableEndOfList)
            {
                // The end-of-list marker goes first, and only when the query returned rows.
                p_RetCol.Add(g_CL.GetEndOfListStr());
            }
            m_Rst.MoveFirst();
            // Empty values are skipped but still count toward p_MaxElements.
            for (int i = 0; i < p_MaxElements; i++)
            {
                if (!ValidRecord())
                    break;
                string lStr = this.GetValueFromRecordset(m_Rst);
                if (!string.IsNullOrEmpty(lStr))
                {
                    p_RetCol.Add(lStr, null, null, null);
                }
                m_Rst.MoveNext();
            }
        }
    }

}
