/*
 * Builds reordered search patterns from typed words, grades how a list entry matches typed text,
 * and fetches result lists. GetCrossMultiWordQryStrCol calls GetMultiWordQryCombination once per
 * word order to fill a VB Collection. GetConditionToSkip returns a score from 0 to 3. GetList and
 * GetNextList prefix the typed text with m_SearchPrefix and pass it to MyGetList or MyGetListH2,
 * chosen by IsHelp2Search. Both list methods share the _isGettingList flag, so a call made while
 * either is running gets an empty Collection.
 */
using System;
using System.Linq;
using Controller;
using Domain;
using Microsoft.VisualBasic;
using Microsoft.CSharp.RuntimeBinder;

    public partial class CBrHelp1
    {
        /// <summary>
        /// Adds exactly two entries for one word order. The first puts m_LikeQryChar after each
        /// word; the second also starts with m_LikeQryChar and a space. The third word is left out
        /// when BlankStr reports it blank.
        /// </summary>
        private void GetMultiWordQryCombination(string p_Str1, string p_Str2, string p_Str3, Collection p_Col)
        {
            p_Col.Add((string)g_CL.MakeQueryStr((p_Str1 + m_LikeQryChar + " " + p_Str2 + m_LikeQryChar + (BlankStr(p_Str3) ? "" : " " + p_Str3 + m_LikeQryChar))), null, null, null);
            p_Col.Add((string)g_CL.MakeQueryStr(m_LikeQryChar + " " + p_Str1 + m_LikeQryChar + " " + p_Str2 + m_LikeQryChar + (BlankStr(p_Str3) ? "" : " " + p_Str3 + m_LikeQryChar)), null, null, null);
        }

        /// <summary>
        /// Only two or three words produce entries; any other count returns an empty collection.
        /// Two words add their swapped order (2 entries). Three words add the five orders other
        /// than the typed one (10 entries): 'a b c' gives a c b, b a c, b c a, c a b and c b a.
        /// </summary>
        public Collection GetCrossMultiWordQryStrCol(string p_Text)
        {
            string[] MultiWords;
            Collection MultiWordQryStrCol = new Collection();

            // Splitting on single spaces means repeated inner spaces produce empty words, which
            // count toward the length check.
            MultiWords = p_Text.Trim().Split(new char[] { ' ' });
            if (MultiWords.Length > 1 && MultiWords.Length < 4)
            {
                MultiWords[0] = CheckSpecialChar(MultiWords[0]);
                MultiWords[1] = CheckSpecialChar(MultiWords[1]);
                if (MultiWords.Length == 2)
                    GetMultiWordQryCombination(MultiWords[1], MultiWords[0], "", MultiWordQryStrCol);
                if (MultiWords.Length == 3)
                {
                    MultiWords[2] = CheckSpecialChar(MultiWords[2]);
                    // Generate the remaining length 3 combinations
                    GetMultiWordQryCombination(MultiWords[0], MultiWords[2], MultiWords[1], MultiWordQryStrCol);
                    GetMultiWordQryCombination(MultiWords[1], MultiWords[0], MultiWords[2], MultiWordQryStrCol);
                    GetMultiWordQryCombination(MultiWords[1], MultiWords[2], MultiWords[0], MultiWordQryStrCol);
                    GetMultiWordQryCombination(MultiWords[2], MultiWords[0], MultiWords[1], MultiWordQryStrCol);
                    GetMultiWordQryCombination(MultiWords[2], MultiWords[1], MultiWords[0], MultiWordQryStrCol);
                }
            }
            return MultiWordQryStrCol;
        }

        /// <summary>
        /// Returns 0 when the list string is blank or starts with the typed text, and 1 when it
        /// doesn't but a looser test passes. It returns 2 when the looser test fails but the whole
        /// typed text appears somewhere in the list string, and 3 otherwise.
        /// </summary>
        private int GetConditionToSkip(string p_TextBoxStr, string p_ListBoxStr)
        {
            int nCondition = 0;
            string MultiWordedtxt;
            string[] Words;

            if (!BlankStr(p_ListBoxStr))
            {
                // The list string is cut to the typed length before comparing; a CompareStr result
                // of 0 is treated as a match.
                if (g_CL.CompareStr(p_ListBoxStr.Substring(0, Math.Min(p_TextBoxStr.Length, p_ListBoxStr.Length)), p_TextBoxStr) != 0)
                    nCondition = 1;

                MultiWordedtxt = p_TextBoxStr.Trim();
                if (nCondition == 1)
                {
                    if (!MultiWord(MultiWordedtxt))
                    {
                        // For a single word, typed characters are compared with every second list
                        // character (indexes 0, 2, 4, ...). Typed 'ab' against list 'axb' matches
                        // 'a' at 0 and 'b' at 2, so the result stays 1. Past the list's end the
                        // compared character is empty.
                        int i = 1;
                        for (int j = 1; j <= MultiWordedtxt.Length; j++)
                        {
                            string chkChar = MultiWordedtxt.Substring(j - 1, 1);
                            string newChar = i - 1 < p_ListBoxStr.Length ? p_ListBoxStr.Substring(i - 1, 1) : string.Empty;
                            if (g_CL.CompareStr(chkChar, newChar) != 0)
                            {
                                nCondition = 2;
                                break;
                            }
                            else
                            {
                                i = i + 2;
                            }
                        }
                    }
                    else
                    {
                        // For several words, the first word must begin the list string. Each later
                        // word must occur, in any order and ignoring case, at or after the first
                        // word's length.
                        Words = MultiWordedtxt.Split(' ');
                        // first word must be equal to begin of new word
                        if (g_CL.CompareStr(Words[0], p_ListBoxStr.Substring(0, Math.Min(Words[0].Length, p_ListBoxStr.Length))) != 0)
                        {
                            nCondition = 2;
                        }

                        // all other words must be the in new word, but not neccessarily in order
                        if (nCondition != 2)
                            for (int i = 1; i < Words.Length; i++)
                            {
                                if (p_ListBoxStr.IndexOf(Words[i], Words[0].Length, StringComparison.OrdinalIgnoreCase) == -1)
                                {
                                    nCondition = 2;
                                    break;
                                }
                            }
                    }
                }

                // This fallback applies after either looser test fails: it searches for the
                // untrimmed typed text anywhere in the list string, ignoring case.
                if (nCondition == 2)
                {
                    if (p_ListBoxStr.IndexOf(p_TextBoxStr, StringComparison.OrdinalIgnoreCase) == -1)  // full text not found in new word!
                        nCondition = 3;
                }
            }
            return nCondition;
        }

        /// <summary>
        /// Takes the list string first, unlike GetList, and always passes false for the end-of-list
        /// option.
        /// </summary>
        public Collection GetNextList(string p_ListBoxStr, string p_TextBoxStr)
        {
            // Return empty if already processing
            if (_isGettingList) return new Collection();
            
            // The flag is set before the fetch so a nested call returns early instead of searching
            // again.
            _isGettingList = true;
            try
            {
                string SearchRemarks = m_SearchPrefix + p_TextBoxStr;
                // Both fetch methods receive the prefixed text, m_nMaxElmt and the list string.
                if (IsHelp2Search)
                    return MyGetListH2(SearchRemarks, m_nMaxElmt, p_ListBoxStr, false, false);
                else
                    return MyGetList(SearchRemarks, m_nMaxElmt, p_ListBoxStr, false, false);
            }
            finally
            {
                // Clearing the flag in finally keeps an exception in the fetch from making every
                // later call return empty.
                _isGettingList = false;
            }
        }
        /// <summary>
        /// Works the same as GetNextList but takes the typed text first and forwards
        /// p_EnableEndOfList to the fetch.
        /// </summary>
        public Collection GetList(string p_TextBoxStr, string p_ListBoxStr, bool p_EnableEndOfList = false)
        {
            // Prevent concurrent searches
            if (_isGettingList) return new Collection();
            
            _isGettingList = true;
            try
            {
                string SearchRemarks = m_SearchPrefix + p_TextBoxStr;
                if (IsHelp2Search)
                    return MyGetListH2(SearchRemarks, m_nMaxElmt, p_ListBoxStr, false, p_EnableEndOfList);
                else
                    return MyGetList(SearchRemarks, m_nMaxElmt, p_ListBoxStr, false, p_EnableEndOfList);
            }
            finally
            {
                _isGettingList = false;
            }
        }

    }
