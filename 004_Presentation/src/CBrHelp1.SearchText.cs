/*
 * Turns help-list text into database lookups. GetActualValue maps the selected text through a
 * matching HELP1 NAMEALIAS row to a master name or alias. MultiWord, CheckSpecialChar and
 * GetMultiWordQryStr build a quoted LIKE pattern that shares the wildcard in m_LikeQryChar.
 */
using System;
public partial class CBrHelp1
{
	public string GetActualValue(string p_ValueSelected, ref bool p_IfItemMultiAlias)
	{
		ADODB.Recordset rs;
		string statusFilter = string.Empty;
		string actualValue = p_ValueSelected;
		BlankStr(m_ShowAllMasters ? "" : "dummy");
		if (!m_ShowAllMasters)
		{
			statusFilter = " AND STATUS = " + m_Status.ToString();
		}
		// The Common provider limits with FETCH FIRST and the others with TOP 1, so only one
		// matching row is read in either case.
		if (DBFunctions.g_Provider == DBProvider.Common) {
			rs = GetRecordSet("SELECT CODE, NAMEORALIAS FROM HELP1 WHERE RECTYPE = " + m_nRecType.ToString() + " AND NAMEALIAS = " + g_CL.MakeQueryStr(p_ValueSelected) + " AND MasterSeries = " + m_MSCode + statusFilter + " FETCH FIRST 1 ROW ONLY");
		} else {
			rs = GetRecordSet("SELECT TOP 1 CODE, NAMEORALIAS FROM HELP1 WHERE RECTYPE = " + m_nRecType.ToString() + " AND NAMEALIAS = " + g_CL.MakeQueryStr(p_ValueSelected) + " AND MasterSeries = " + m_MSCode + statusFilter);
		}
		if (rs != null)
		{
			if (!rs.EOF)
			{
				if (!m_ShowAliasAsActualValue)
				{
					// A NAMEORALIAS of 1 keeps the selected text, any other value swaps in the
					// master name, and 4 also flags a multi-alias item.
					if (Convert.ToInt32(GetFldVal(rs.Fields["NAMEORALIAS"])) != 1)
					{
						actualValue = g_MS.MasterCode2Name(GetFldVal(rs.Fields["CODE"]));
						if (Convert.ToInt32(GetFldVal(rs.Fields["NAMEORALIAS"])) == 4)
						{
							p_IfItemMultiAlias = true;
						}
					}
				}
				else
				{
					if (Convert.ToInt32(GetFldVal(rs.Fields["NAMEORALIAS"])) != 2)
					{
						actualValue = g_MS.MasterCode2Alias(GetFldVal(rs.Fields["CODE"]), m_MasterType);
						if (Convert.ToInt32(GetFldVal(rs.Fields["NAMEORALIAS"])) == 4)
						{
							p_IfItemMultiAlias = true;
						}
					}
				}
			}
			rs = null;
		}
		return actualValue;
	}
	public bool MultiWord(string p_Text)
	{
		if (!BlankStr(p_Text))
		{
			string a = p_Text.Trim();
			// The text is trimmed, so any space is inner: "ab c" counts as multi-word, "ab" does
			// not.
			if (a.Length > 2 && a.IndexOf(' ') > 0)
			{
				return true;
			}
		}
		return false;
	}
	public string CheckSpecialChar(string p_str)
	{
		if (m_LikeQryChar == null)
		{
			m_LikeQryChar = string.Empty;
		}
		//The square brackets, the underscore, the number sign, and the percent sign are special characters
		//that are used in wildcard pattern matching, and must be represented with the corrisponding literal
		//sequence (e.g. to match the percent sign: [%]).
		string a = p_str;
		if (p_str.Length > 0)
		{
			//Open bracket must be handled first.
			a = a.Replace("[", "[[]");
			a = a.Replace("#", "[#]");
			if (m_LikeQryChar.Length > 0)
			{
				a = a.Replace(m_LikeQryChar, "[" + m_LikeQryChar + "]");
			}
		}
		return a;
	}
	public string GetMultiWordQryStr(string p_Text, bool p_SkipInitialWildChar)
	{
		//    Replace multiple spaces with wild character
		string pattern = CheckSpecialChar(p_Text.Trim()).Replace(" ", m_LikeQryChar);
		string leadingWild = p_SkipInitialWildChar ? string.Empty : m_LikeQryChar;
		return g_CL.MakeQueryStr(leadingWild + pattern + m_LikeQryChar);
	}
}
