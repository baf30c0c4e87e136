/*
 * Builds one page of HELP2 names for the current three record-type keys and returns them in a
 * Collection. MyGetListH2 composes the SQL: an optional prefix match, a bound past the last listed
 * name, sort direction and a row limit. AddToRetColH2 runs the query, keeps the recordset in m_Rst
 * and copies at most the requested number of names.
 */
using Microsoft.VisualBasic;
using ADODB;
 
 
 

public partial class CBrHelp1
{
    private Collection MyGetListH2(string p_TextBoxStr, int p_MaxElements, string p_ListBoxStr, bool p_GetPrev, bool p_EnableEndOfList = false)
    {
        Microsoft.VisualBasic.Collection RetCol = new Microsoft.VisualBasic.Collection();
        string Qry;
        // Paging back selects names below the bound in descending order, so the nearest earlier
        // names come first: bound "M" yields "L", "K" and so on.
        string LE = p_GetPrev ? "<" : ">";
        string ListQueryQry = string.Empty;
        if (!(BlankStr(p_ListBoxStr) ))
        {
            ListQueryQry = " And Name " + LE + " " + g_CL.MakeQueryStr(p_ListBoxStr);

        }

        if ((DBFunctions.g_Provider == 3))
        {
            Qry = "SELECT Name FROM HELP2 WHERE RECTYPE1 = " + m_RecType1.ToString() + " AND RECTYPE2 = " + m_RecType2.ToString() + " AND RECTYPE3 = " + m_RecType3.ToString();
        }
        else
        {
            Qry = "SELECT TOP " + p_MaxElements.ToString() + " Name FROM HELP2 WHERE RECTYPE1 = " + m_RecType1.ToString() + " AND RECTYPE2 = " + m_RecType2.ToString() + " AND RECTYPE3 = " + m_RecType3.ToString();
        }

        // In end-of-list mode the typed prefix is ignored.
        if (!(BlankStr(p_TextBoxStr)) & !(p_EnableEndOfList))
        {
            Qry += " And Name Like " + g_CL.MakeQueryStr(p_TextBoxStr+m_LikeQryChar);
        }
 
        Qry += ListQueryQry + " ORDER BY Name" + (p_GetPrev ? " DESC" : "");

        // For provider 3 the row limit goes after ORDER BY instead of as TOP.
        if (DBFunctions.g_Provider == 3)
        {
            Qry += " Fetch First " + p_MaxElements.ToString() + " Rows Only";
        }

        AddToRetColH2(Qry, p_MaxElements, RetCol, p_EnableEndOfList);
        return RetCol;
    }
    private void AddToRetColH2(string p_Qry, int p_MaxElements, Collection p_RetCol, bool p_EnableEndOfList = false)
    {
        m_Rst = GetRecordSet(p_Qry);
        if ((m_Rst != null))
        {
            if (m_Rst.RecordCount > 0)
            {
                if ((p_EnableEndOfList))
                {
                    // The end-of-list marker is placed ahead of the names, and only when the query
                    // returned rows.
                    p_RetCol.Add(g_CL.GetEndOfListStr());
                }

                m_Rst.MoveFirst();
                for (int J = 0; (J < p_MaxElements); J++)
                {
                    if ((m_Rst.EOF))
                        break;
        
                    // A null Name is added as an empty string.
                    p_RetCol.Add((m_Rst.Fields["Name"].Value)?.ToString() ?? "");
                    m_Rst.MoveNext();
                }
            }
        }
    }

    public void ShowAddnInfoBt(bool p_ShowAddnInfoBt)
    {
        m_ShowAddnInfoBt = p_ShowAddnInfoBt;
    }
}
