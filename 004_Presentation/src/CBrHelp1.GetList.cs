/*
 * Builds the entries for a type-ahead selection list over the HELP1 table and returns them in a VB
 * Collection that AddToRetCol fills. A shared filter string for status, name/alias type and
 * additional info is built first. Then a first query either pages from the last shown list entry
 * or anchors at the typed text. When the typed text has no exact match, further queries fill the
 * free slots with looser matches, each excluding names already collected. Provider 3 gets ILike
 * and "Fetch First n Rows Only"; other providers get Like and "TOP n". GetConditionToSkip's result
 * decides which of the match stages run.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public partial class CBrHelp1
{
    /// <summary>
    /// p_TextBoxStr is the typed text, p_ListBoxStr the list entry to page from, and p_MaxElements
    /// the total number of rows to collect. p_GetPrev pages backwards. p_EnableEndOfList ignores
    /// the typed text and forces the plain paged query.
    /// </summary>
    private Collection MyGetList(string p_TextBoxStr, int p_MaxElements, string p_ListBoxStr, bool p_GetPrev, bool p_EnableEndOfList = false)
    {
        Collection retCol = new Collection();
        string qryStr = "";
        string endStr;
        bool SkipMatchWd = false;
        bool fullMatch = false;
        int MatchWd;
        int currentCount;
        string MatchWdFullStr = "";
        var l_Like = (DBFunctions.g_Provider == 3) ? " ILike " : " Like ";

        // The list-box string is cut to its first 40 characters before it reaches
        // GetConditionToSkip and the paging condition; a 45-character entry keeps only characters
        // 1–40.
        if (p_ListBoxStr.Length > 40)
        {
            p_ListBoxStr = p_ListBoxStr.Substring(0, 40);
        }
        // MatchWd works as a skip level: the first stage needs it below 1, the full-search stage
        // below 2 and the contains stage below 3. A full match later resets it to 0, so the first
        // stage can run.
        MatchWd = GetConditionToSkip(p_TextBoxStr, p_ListBoxStr);
        // The comparison direction pairs with the DESC ordering added further down. "<" with a
        // descending sort gives the rows just before the anchor, and ">" with an ascending sort
        // gives the rows just after it.
        if (p_GetPrev)
        {
            endStr = "<";
        }
        else
        {
            endStr = ">";
        }
        // With a blank list-box string, no paging condition is added and the list starts at the
        // top.
        if (!BlankStr(p_ListBoxStr))
        {
            MatchWdFullStr = " And NameAlias " + endStr + " " + g_CL.MakeQueryStr(p_ListBoxStr);
        }

        // Unless all masters are shown, only rows with the current m_Status qualify.
        if ((!m_ShowAllMasters))
        {
            qryStr = " AND STATUS = " + Conversions.ToString(m_Status);
        }
        // An m_NAType of 0 leaves name/alias type unfiltered. A value of 1 selects that type
        // alone, and any other value selects that type or catAlias.
        if (m_NAType != 0)
        {
            if (m_NAType == 1)
            {
                qryStr = qryStr + " AND NAMEORALIAS = " + Conversions.ToString(m_NAType);
            }
            else
            {
                {
                    qryStr = qryStr + " AND NAMEORALIAS In (" + Conversions.ToString(m_NAType) + "," + ((int)enNAType.catAlias).ToString() + ")";
                }
            }
        }
        // The additional-info filter is wrapped in m_LikeQryChar on both sides, so it matches that
        // text anywhere in ADDITIONALINFO.
        if ((!BlankStr(m_AddInfoFilter) && m_ShowAddnInfo))
        {
            qryStr += " AND ADDITIONALINFO " + l_Like + g_CL.MakeQueryStr(m_LikeQryChar + CheckSpecialChar(m_AddInfoFilter) + m_LikeQryChar);
        }

        string SelectList;
        // For provider 3, the row limit is appended at the end as "Fetch First" once ORDER BY has
        // been added. Other providers put TOP right after SELECT.
        if (DBFunctions.g_Provider == 3)
        {
            SelectList = "SELECT * FROM HELP1 WHERE MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr;
        }
        else
        {
            SelectList = "SELECT TOP " + Conversions.ToString(p_MaxElements) + " * FROM HELP1 WHERE MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr;
        }

        // This branch runs only for typed text in normal mode. Blank text, or end-of-list mode,
        // goes to the else branch and is treated as a full match.
        if ((!BlankStr(p_TextBoxStr) && p_EnableEndOfList == false))
        {
            // City/zip lists always count as a full match, with MatchWd forced to 0. The probe
            // checks whether any row's NameAlias starts with the typed text.
            if (m_IntelliSenseType == enSelectList.catCityZipList)
            {
                fullMatch = true;
                MatchWd = 0;

                string zipMatch;
                if (DBFunctions.g_Provider == 3)
                {
                    zipMatch = "SELECT CODE FROM HELP1 WHERE MASTERSERIES = " + Conversions.ToString(m_MSCode) +
                    " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " AND NAMEALIAS ILike " +
                     g_CL.MakeQueryStr(CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar) + " Fetch First 1 Row Only";

                }
                else
                {
                    zipMatch = "SELECT TOP 1 CODE FROM HELP1 WHERE MASTERSERIES = " + Conversions.ToString(m_MSCode) +
                    " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " AND NAMEALIAS Like " +
                     g_CL.MakeQueryStr(CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar);

                }

                // If a row starts with the typed text, the list is anchored at that text (>= or
                // <=). If none does, SkipMatchWd blocks the first query. City/zip lists are also
                // excluded from the later stages, so the method then returns an empty collection.
                if (g_OS.RecordExist(zipMatch))
                {

                    SelectList += " And NameAlias " + endStr + "= " + g_CL.MakeQueryStr(p_TextBoxStr);
                }
                else
                {
                    SkipMatchWd = true;
                }
            }

            else
            {
                string exactMatch;
                // The provider 3 probe lower-cases both sides before comparing. The other provider
                // compares NameAlias to the text as typed.
                if (DBFunctions.g_Provider == 3)
                {
                    exactMatch = "SELECT CODE FROM HELP1 WHERE MASTERSERIES = " + Conversions.ToString(m_MSCode) +
                        " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " AND LOWER(NAMEALIAS) = " +
                         g_CL.MakeQueryStr(p_TextBoxStr.ToLower()) + " Fetch First 1 Row Only";
                }
                else
                {
                     exactMatch = "SELECT TOP 1 CODE FROM HELP1 WHERE MASTERSERIES = " + Conversions.ToString(m_MSCode) +
                        " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " AND NAMEALIAS = " +
                         g_CL.MakeQueryStr(p_TextBoxStr);
                }

                // An exact match anchors the list at the typed text, so the matching entry and its
                // neighbours in NameAlias order are shown.
                if (g_OS.RecordExist(exactMatch))
                {
                    fullMatch = true;
                    SelectList = SelectList + " And NameAlias " + endStr + "= " + g_CL.MakeQueryStr(p_TextBoxStr);
                    MatchWd = 0;
                }
                else
                {
                    // Without an exact match, the first query keeps only names that start with the
                    // typed text. The later stages then fill any remaining slots.
                    fullMatch = false;

                    SelectList += " And NameAlias " + l_Like + g_CL.MakeQueryStr(CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar);
                }
            }
        }
        else
        {
            fullMatch = true;
        }

        // MatchWdFullStr is still set here, so the first query carries the paging condition when a
        // list-box string was given.
        SelectList = SelectList + MatchWdFullStr + " ORDER BY NAMEALIAS" + Conversions.ToString(Interaction.IIf(p_GetPrev, " DESC", ""));

        if (DBFunctions.g_Provider == 3)
        {
            SelectList += " Fetch First " + Conversions.ToString(p_MaxElements) + " Rows Only";
        }

        // In backward paging, the first query runs only on a full match. A partial match with
        // p_GetPrev returns an empty collection, because every later stage also requires p_GetPrev
        // to be false.
        if ((((p_GetPrev == false) || fullMatch) && MatchWd < 1))
        {
            // No query runs when the list-box entry is the end-of-list marker from
            // g_CL.GetEndOfListStr().
            if (SkipMatchWd == false && p_ListBoxStr != g_CL.GetEndOfListStr())
            {
                AddToRetCol(SelectList, p_MaxElements, retCol, p_EnableEndOfList);
                // Clearing the paging condition after a query runs keeps it out of later queries
                // in the single-word path.
                MatchWdFullStr = string.Empty;
            }
        }

        // The supplementary stages run only for typed text with no exact match, paging forward,
        // outside city/zip lists.
        if ((m_IntelliSenseType != enSelectList.catCityZipList && fullMatch == false && p_GetPrev == false))
        {
            if ((p_MaxElements - retCol.Count > 0))
            {
                if (MultiWord(p_TextBoxStr) == false)
                {
                    // Each stage asks only for the slots still free. If p_MaxElements is 10 and 4
                    // rows are collected, currentCount is 6. That query uses TOP 6 or Fetch First
                    // 6 and excludes the 4 collected names through the Not IN list.
                    currentCount = p_MaxElements - retCol.Count;
                    // The full-search stage needs at least two typed characters and MatchWd below
                    // 2.
                    if (currentCount > 0 && p_TextBoxStr.Length > 1 && MatchWd < 2)
                    {

                        if (DBFunctions.g_Provider == 3)
                        {
                            SelectList = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                            Conversions.ToString(m_nRecType) + qryStr + " And NameAlias ILike " + LikeQryStrFullSearch(p_TextBoxStr.Trim(), false) +
                        " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);

                        }
                        else
                        {
                            SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                            Conversions.ToString(m_nRecType) + qryStr + " And NameAlias like " + LikeQryStrFullSearch(p_TextBoxStr.Trim(), false) +
                        " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);
                        }

                        SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";

                        if (DBFunctions.g_Provider == 3)
                        {
                            SelectList += " Fetch First " + currentCount + " Rows Only";
                        }
                        AddToRetCol(SelectList, currentCount, retCol, false);
                        MatchWdFullStr = string.Empty;
                    }

                    currentCount = p_MaxElements - retCol.Count;
                    // The contains stage matches the typed text anywhere in NameAlias but excludes
                    // names starting with it. This leaves out prefix matches, which were the first
                    // query's target.
                    if (currentCount > 0 && MatchWd < 3)
                    {
                        if (DBFunctions.g_Provider == 3)
                        {
                            var queryHead = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " And NameAlias ILike " + g_CL.MakeQueryStr(m_LikeQryChar + CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar) +
                                                " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol) + " And NameAlias Not ILike ";
                            var notLikeValue = g_CL.MakeQueryStr(CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar);
                            SelectList = queryHead + notLikeValue;
                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias Fetch First " + currentCount + " Rows Only";

                        }
                        else
                        {
                            SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                            Conversions.ToString(m_nRecType) + qryStr + " And NameAlias like " + g_CL.MakeQueryStr(m_LikeQryChar + CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar) +
                                                           " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol) + " And NameAlias Not Like " + g_CL.MakeQueryStr(CheckSpecialChar(p_TextBoxStr) + m_LikeQryChar);
                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";
                        }

                        AddToRetCol(SelectList, currentCount, retCol, false);
                        MatchWdFullStr = string.Empty;
                    }

                    currentCount = p_MaxElements - retCol.Count;
                    // The two multi-word stages in the single-word path need at least two
                    // characters and a trailing space; "abc " qualifies, "abc" does not. They pass
                    // true and then false to GetMultiWordQryStr.
                    if (currentCount > 0 && p_TextBoxStr.Length > 1 && Strings.Right(p_TextBoxStr, 1) == " ")
                    {
                        if (DBFunctions.g_Provider == 3)
                        {
                            SelectList = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                                      Conversions.ToString(m_nRecType) + qryStr + " And NameAlias ILike " + GetMultiWordQryStr(p_TextBoxStr, true) +
                                    " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);
                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias Fetch First " + currentCount + " Rows Only";

                        }
                        else
                        {
                            SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                                            Conversions.ToString(m_nRecType) + qryStr + " And NameAlias like " + GetMultiWordQryStr(p_TextBoxStr, true) +
                                        " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);
                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";
                        }

                        AddToRetCol(SelectList, currentCount, retCol, false);
                        MatchWdFullStr = string.Empty;
                    }

                    currentCount = p_MaxElements - retCol.Count;
                    if (currentCount > 0 && p_TextBoxStr.Length > 1 && Strings.Right(p_TextBoxStr, 1) == " ")
                    {
                        if (DBFunctions.g_Provider == 3)
                        {
                            SelectList = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr +
                                            " And NameAlias ILike " + GetMultiWordQryStr(p_TextBoxStr, false) + " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);

                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias Fetch First " + currentCount + " Rows Only";
                        }
                        else
                        {
                            SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr +
                                           " And NameAlias like " + GetMultiWordQryStr(p_TextBoxStr, false) + " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);

                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";
                        }

                        AddToRetCol(SelectList, currentCount, retCol, false);
                        MatchWdFullStr = string.Empty;
                    }
                }
                else
                {
                    // In the multi-word path, MatchWd is not consulted and MatchWdFullStr is not
                    // cleared between queries. Any paging condition still set therefore stays on
                    // each of these queries.
                    currentCount = p_MaxElements - retCol.Count;
                    if (currentCount > 0)
                    {
                        if (DBFunctions.g_Provider == 3)

                        {
                            SelectList = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                            Conversions.ToString(m_nRecType) + qryStr + " And NameAlias ILike " + GetMultiWordQryStr(p_TextBoxStr, true) +
                        " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);

                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias Fetch First " + currentCount + " Rows Only";

                        }
                        else
                        {
                            SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " +
                            Conversions.ToString(m_nRecType) + qryStr + " And NameAlias like " + GetMultiWordQryStr(p_TextBoxStr, true) +
                        " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);
                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";
                        }
                        AddToRetCol(SelectList, currentCount, retCol, false);
                    }

                    currentCount = p_MaxElements - retCol.Count;
                    if (currentCount > 0)
                    {
                        if (DBFunctions.g_Provider == 3)
                        {

                            SelectList = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr +
                                         " And NameAlias ILike " + GetMultiWordQryStr(p_TextBoxStr, false) + " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);

                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias Fetch First " + currentCount + " Rows Only";
                        }
                        else
                        {
                            SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr +
                                     " And NameAlias like " + GetMultiWordQryStr(p_TextBoxStr, false) + " And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);

                            SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";
                        }
                        AddToRetCol(SelectList, currentCount, retCol, false);
                    }

                    // Cross matching runs only for MultiWordCross lists. It ORs one NameAlias Like
                    // condition per entry returned by GetCrossMultiWordQryStrCol.
                    if (m_IntelliSenseType == enSelectList.MultiWordCross)
                    {
                        currentCount = p_MaxElements - retCol.Count;
                        if ((currentCount > 0))
                        {
                            var wordCol = GetCrossMultiWordQryStrCol(p_TextBoxStr);
                            // An empty word collection adds no query, since "And ()" would not be
                            // a valid condition.
                            if (wordCol.Count > 0)
                            {
                                if (DBFunctions.g_Provider == 3)
                                {
                                    SelectList = "Select * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " And (";
                                }
                                else
                                {
                                    SelectList = "Select Top " + Conversions.ToString(currentCount) + " * From Help1 Where MASTERSERIES = " + Conversions.ToString(m_MSCode) + " AND RECTYPE = " + Conversions.ToString(m_nRecType) + qryStr + " And (";
                                }
                                // The VB Collection is 1-based, so the loop runs from 1 to Count
                                // inclusive. Entries are appended as they are, without
                                // MakeQueryStr.
                                for (int WordNum = 1; WordNum <= wordCol.Count; WordNum++)
                                {
                                    SelectList = SelectList + (WordNum == 1 ? "" : " OR ") + "NameAlias" + l_Like + wordCol[WordNum]?.ToString();
                                }
                                SelectList = SelectList + ") And NameAlias Not IN " + MakeInQryStrForExistingList(retCol);
                                SelectList = SelectList + MatchWdFullStr + " Order By NameAlias";

                                if (DBFunctions.g_Provider == 3)
                                {
                                    SelectList = SelectList + " Fetch First " + currentCount + " Rows Only";
                                }
                                AddToRetCol(SelectList, currentCount, retCol, false);
                            }
                        }
                    }
                }
            }
        }

        // The collection can be empty, for instance when the list-box entry is the end-of-list
        // marker.
        return retCol;
    }
}
