/*
 * Normalizes and checks the inner text box's text when entry finishes, with the behaviour chosen
 * by BoxType: free text with optional capitalization, numbers with figure-key shorthand, dates,
 * choice letters, list picks, Y/N, Dr/Cr, month-year and times. UpdateTextBoxVals drives all of
 * this. It rewrites innerTextBox.Text and sets typed fields such as m_DoubleVal, m_DateVal,
 * m_BoolVal or m_DCVal. On bad input it beeps and clears m_InhouseValid, and in some cases sets
 * m_ClearText. For numeric boxes, ValidTextWithFigureKey must approve the text before
 * ConvertFigureKey expands the shorthand into digits, and the Y/N and Dr/Cr key handlers pin the
 * text to one letter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Controls
{
  public partial class QuaraNex : UserControl
  {
    #region properties




    #endregion properties

    #region methods


    /// <summary>
    /// Does nothing for password boxes. Text is cut to its first m_MaxChar characters only when its
    /// trimmed length exceeds m_MaxChar, so leading or trailing spaces alone never trigger the cut.
    /// </summary>
    public void UpdateTextBoxVals()
    {
      if (m_PasswordChar != '\0') return;

      if (innerTextBox.Text.Trim().Length > m_MaxChar)
      {
        innerTextBox.Text = innerTextBox.Text.Substring(0, m_MaxChar);
      }

      if (BoxType == 0)
      {
        if (!(string.IsNullOrWhiteSpace(innerTextBox.Text)) && m_ToMakeCharCapital)
        {
          // Mode 2 uppercases everything, 3 uppercases only the first character, and 4 capitalizes
          // each word except listed prepositions; other values leave the text as typed.
          switch (m_TextTypeAfterExit)
          {
            case 2:
              innerTextBox.Text = innerTextBox.Text.ToUpper(); break;
            case 3:
              if (!string.IsNullOrWhiteSpace(innerTextBox.Text))
              {
                innerTextBox.Text = innerTextBox.Text.Substring(0, 1).ToUpper() + innerTextBox.Text.Substring(1);
              }
              break;
            case 4:
              innerTextBox.Text = MakeFirstLetterCapitalForEachWord(innerTextBox.Text);
              break;
          }; //end of switch (m_TextTypeAfterExit)
        }
      }
      else if (BoxType == 1)
      {
        if (ValidTextWithFigureKey())
        {
          // Shorthand is expanded to plain digits before parsing, so Text2Double sees a plain
          // number; in the non-millions format "1L5K" becomes "105000".
          if (FigureKeyExist()) ConvertFigureKey();
          DoubleVal = Text2Double(innerTextBox.Text, 0);
          m_DoubleVal = DoubleVal;
          if (m_FormatWithoutZero)
            innerTextBox.Text = FormatNumWithoutZeros(m_DoubleVal, m_MaxChar, m_MaxDecimal, !m_SkipCurrencySeparator);
          else
            innerTextBox.Text = FormatNum(m_DoubleVal, m_MaxChar, m_MaxDecimal, !m_SkipCurrencySeparator);
        }
        else
        {
          // Rejected shorthand leaves the text and m_DoubleVal untouched and only marks the entry
          // invalid.
          System.Media.SystemSounds.Beep.Play();
          m_InhouseValid = false;
        }
      }
      else if (BoxType == 2)
      {
        var l_DateVal = CheckDate(innerTextBox.Text, m_DateVal, m_DateType);
        // A zero setting falls back to the company-wide value from g_CC, and to 0 when g_CC is
        // null.
        int l_DefaultCountry = (m_DefaultCountry == 0) ? (g_CC?.Country ?? 0) : m_DefaultCountry;
        int l_DefaultDatetype = (m_DefaultDatetype == 0) ? (g_CC?.DateType ?? 0) : m_DefaultDatetype;
        // When the effective country is 3, the date text is neither checked nor reformatted.
        if (l_DefaultCountry != 3)
        {
          if (IfZeroDate(l_DateVal))
          {
            System.Media.SystemSounds.Beep.Play();
            m_InhouseValid = false;
            // For date type 2 the bad text stays in place; otherwise a first-time entry gets a
            // default date and a re-edit restores the previous text.
            if (m_DateType != 2)
            {
              if (BlankStr(m_OldVal))
              {
                DateTime l_IntialDate = DateTime.Today;
                try
                {
                  // CurFY replaces today only when it is later than the zero date; any exception
                  // while reading the settings keeps today.
                  if (Controller.Constants.CompSettings.CurFY > GetZeroDate()) l_IntialDate = Controller.Constants.CompSettings.CurFY;
                }
                catch { }
                DateVal = l_IntialDate;
              }
              else
              {
                innerTextBox.Text = m_OldVal;
              }
            }
            m_ClearText = true;
          }
          else
          {
            m_InhouseValid = true;
            m_DateVal = l_DateVal;
            DateVal = l_DateVal;
            // Echoes the parsed date back in the display format for m_DateType.
            innerTextBox.Text = FormatDate(m_DateVal, true, m_DateType);
          }
        }
      }
      else if (BoxType == 3)
      {
        CheckChoice();
        if (m_TextTypeAfterExit > 1)
        {
          innerTextBox.Text = innerTextBox.Text.ToUpper();
        }
      }
      else if (BoxType == 4 || BoxType == 5)//lost focus check with list
      {
        // A pending filter or a missing list keeps the typed text; otherwise the selected item's
        // text replaces it.
        if (!m_AddInfoFilterStart && (m_Listbox1 != null))
        {
          if (m_Listbox1.SelectedIndex >= 0)
          {
            var l_str = m_Listbox1.Items[m_Listbox1.SelectedIndex].ToString();
            if (BoxType == 4)
            {
              // A nonzero start position takes m_MaxChar characters from that position and trims
              // them; otherwise the leftmost m_MaxChar characters are used.
              if (m_StartingCharToUpdateTextBox != 0)
              {
                innerTextBox.Text = Mid(l_str, m_StartingCharToUpdateTextBox, m_MaxChar).Trim();
              }
              else
              {
                innerTextBox.Text = LeftStr(l_str, m_MaxChar);
              }
            }
            else
            {
              innerTextBox.Text = GetTextFromListItem(l_str);
            }
          }
        }
        // The list stays open when the focus loss came from a user click.
        if (!m_UserClicked) SetListVisibility(false);
      }
      else if (BoxType == 6)//Y,N
      {
        m_BoolVal = (CompareStr(innerTextBox.Text, "Y") == 0);
      }
      else if (BoxType == 7)//Dr, Cr
      {
        // Only text that CompareStr matches to "D" maps to 1; every other text, including empty,
        // maps to 2.
        m_DCVal = (CompareStr(innerTextBox.Text, "D") == 0) ? 1 : 2;
      }
      else if (BoxType == 8)//MMM/YY,
      {
        var l_DateVal = CheckDateInMonthYear(innerTextBox.Text, m_DateVal, m_MonthDateType);
        if (IfZeroDate(l_DateVal))
        {
          System.Media.SystemSounds.Beep.Play();
          m_InhouseValid = false;
          // On bad input the previous text is reparsed, or MinValue is used when there was none,
          // so MonYrVal below reflects the last accepted month.
          m_DateVal = BlankStr(m_OldVal) ? DateTime.MinValue : CheckDateInMonthYear(m_OldVal, m_DateVal, m_MonthDateType);
          m_ClearText = true;
        }
        else
        {
          m_InhouseValid = true;
          m_DateVal = l_DateVal;
        }
        MonYrVal = ConvertDate2MonthYear(m_DateVal);
      }
      else if (BoxType == 9)
      {
        // Blank input is a valid empty time stored as DateTime.MinValue, which is also the value
        // CheckTime returns on failure, so both cases share one sentinel.
        if (CompareStr(innerTextBox.Text.Trim(), "") == 0)
        {
          m_InhouseValid = true;
          TimeVal = DateTime.MinValue;
        }
        else
        {
          var l_DateVal = CheckTime(innerTextBox.Text, m_TimeVal);
          if (l_DateVal == DateTime.MinValue)
          {
            System.Media.SystemSounds.Beep.Play();
            m_InhouseValid = false;
            // The rejected text is replaced with the current time in the company time format.
            innerTextBox.Text = FormatTime(DateTime.Now, false, true, g_CC?.TimeFormat ?? 0);
            m_ClearText = true;
          }
          else
          {
            m_InhouseValid = true;
            TimeVal = l_DateVal;
          }
        }
      }
    }

    /// <summary>
    /// Reverts to m_OldVal when the text is not found anywhere in m_Choice, ignoring case. This is
    /// a substring test, so with m_Choice "ABC" the text "B" or "BC" passes, and a blank m_Choice
    /// accepts anything.
    /// </summary>
    private void CheckChoice()
    {
      if (!BlankStr(m_Choice) && (m_Choice.IndexOf(innerTextBox.Text, StringComparison.OrdinalIgnoreCase) < 0))
      {
        innerTextBox.Text = m_OldVal;
      }
    }

    /// <summary>
    /// Key positions are 1-based, with 0 meaning absent. Each key's digits run from just after the
    /// previous key (or the start) up to that key, and are parsed and scaled: B by 1e9, M by 1e6
    /// and K by 1e3 in millions format, otherwise C by 1e7, L by 1e5 and K by 1e3. For "2M300K", M
    /// is at 2 and K at 6, giving 2000000 + 300000 = "2300000".
    /// </summary>
    private string ConvertFigureKey()
    {
      var l_FormattedVal = "";
      l_FormattedVal = innerTextBox.Text;
      int l_IndexOfK = l_FormattedVal.IndexOf("K", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfL = l_FormattedVal.IndexOf("L", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfC = l_FormattedVal.IndexOf("C", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfM = l_FormattedVal.IndexOf("M", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfB = l_FormattedVal.IndexOf("B", StringComparison.OrdinalIgnoreCase) + 1;

      long l_K = 0, l_L = 0, l_C = 0, l_M = 0;
      double l_B = 0;
      // Re-validates so that only correctly ordered shorthand is rewritten; otherwise the text is
      // returned unchanged.
      if (ValidTextWithFigureKey())
      {
        if (g_CC?.MillionsFormat == true)
        {
          if (l_IndexOfB > 0)
          {
            l_B = Math.Round(Text2Double(Mid(l_FormattedVal, 1, l_IndexOfB - 1), 0) * 1000000000, 0); ;
          }

          if (l_IndexOfM > 0)
          {
            l_M = (long)(Text2Double(Mid(l_FormattedVal, l_IndexOfB + 1, (l_IndexOfM - l_IndexOfB - 1)), 0) * 1000000);
          }

          if (l_IndexOfK > 0)
          {
            l_K = (long)(Text2Double(Mid(l_FormattedVal, (l_IndexOfM == 0) ? l_IndexOfB + 1 : l_IndexOfM + 1, (l_IndexOfM == 0) ? (l_IndexOfK - l_IndexOfB - 1) : (l_IndexOfK - l_IndexOfM - 1)), 0) * 1000);
          }
          innerTextBox.Text = ((l_B + l_M + l_K).ToString());
        }
        else
        {
          if (l_IndexOfC > 0)
          {
            l_C = (long)(Text2Double(Mid(l_FormattedVal, 1, l_IndexOfC - 1), 0) * 10000000);
          }

          if (l_IndexOfL > 0)
          {
            l_L = (long)(Text2Double(Mid(l_FormattedVal, l_IndexOfC + 1, (l_IndexOfL - l_IndexOfC - 1)), 0) * 100000);
          }

          if (l_IndexOfK > 0)
          {
            l_K = (long)(Text2Double(Mid(l_FormattedVal, (l_IndexOfL == 0) ? l_IndexOfC + 1 : l_IndexOfL + 1, (l_IndexOfL == 0) ? (l_IndexOfK - l_IndexOfC - 1) : (l_IndexOfK - l_IndexOfL - 1)), 0) * 1000);
          }
          innerTextBox.Text = ((l_C + l_L + l_K).ToString());
        }
      }
      return innerTextBox.Text;
    }

    /// <summary>
    /// Text with no figure key, as FigureKeyExist reports, passes. Otherwise letters from the other
    /// scheme fail, and each key must sit at least two positions after the key before it, in the
    /// order C, L, K or B, M, K. An absent key counts as 0, so "K5" fails with K at 1, and "2K3L"
    /// fails because K at 2 is below L at 4 plus 2.
    /// </summary>
    private bool ValidTextWithFigureKey()
    {
      var l_Text = innerTextBox.Text;

      int l_IndexOfK = l_Text.IndexOf("K", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfL = l_Text.IndexOf("L", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfC = l_Text.IndexOf("C", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfM = l_Text.IndexOf("M", StringComparison.OrdinalIgnoreCase) + 1;
      int l_IndexOfB = l_Text.IndexOf("B", StringComparison.OrdinalIgnoreCase) + 1;
      var l_ValidWithFigureKey = true;

      if (FigureKeyExist())
      {
        if (g_CC?.MillionsFormat == true)
        {
          if ((l_IndexOfL > 0) || (l_IndexOfC > 0)) l_ValidWithFigureKey = false;
        }
        else
        {
          if ((l_IndexOfM > 0) || (l_IndexOfB > 0)) l_ValidWithFigureKey = false;
        }
        if (l_IndexOfK > 0)
        {
          if ((l_IndexOfK < l_IndexOfL + 2) || (l_IndexOfK < l_IndexOfC + 2)) l_ValidWithFigureKey = false;
        }
        if ((l_IndexOfL > 0) && (l_IndexOfL < (l_IndexOfC + 2))) l_ValidWithFigureKey = false;
        if (l_IndexOfK > 0)
        {
          if ((l_IndexOfK < l_IndexOfM + 2) || (l_IndexOfK < l_IndexOfB + 2)) l_ValidWithFigureKey = false;
        }
        if ((l_IndexOfM > 0) && (l_IndexOfM < (l_IndexOfB + 2))) l_ValidWithFigureKey = false;
      }
      return l_ValidWithFigureKey;
    }

    /// <summary>
    /// Splitting on single spaces keeps runs of spaces through the rejoin. Each non-blank word that
    /// is not a listed preposition gets an uppercase first character with the rest unchanged, so
    /// "bank of india" becomes "Bank of India"; a leading preposition stays as typed too.
    /// </summary>
    private string MakeFirstLetterCapitalForEachWord(string p_Text)
    {
      string l_Value = p_Text;
      if (!(string.IsNullOrWhiteSpace(l_Value)))
      {
        var l_words = l_Value.Split(' ');
        l_Value = "";
        for (int l_index = 0; l_index < l_words.Length; ++l_index)
        {
          var l_word = l_words[l_index];
          if (!Preposition(l_word) && !(string.IsNullOrWhiteSpace(l_word)))
            l_word = char.ToUpper(l_word[0]).ToString() + l_word.Substring(1);
          if (l_index == 0)
            l_Value = l_word;
          else
            l_Value = l_Value + " " + l_word;
        } // end of for(int l_index=0;l_index < l_words.Length;++l_index)
      }
      return l_Value;
    }

    private bool Preposition(string p_Str)
    {
      // Matches case-insensitively against a fixed list of short connecting words.
      var l_Upper = p_Str.ToUpper();
      return (new string[] { "OF", "ON", "AT", "BY", "TO", "AS", "IN", "FOR", "THE", "BUT", "PER", "FROM", "THEN", "THAN", "INTO" }).Contains(l_Upper);
    }

    /// <summary>
    /// A Y or N key sets that letter, whichever case was typed. Space (32) toggles, turning
    /// anything other than "Y" into "Y", and other keys leave the text as it is; the caret then
    /// returns to the start.
    /// </summary>
    private void ProcessKeyForYesNo(int KeyCode)
    {
      var l_str = ((char)KeyCode) + "";
      if (l_str == "N" || l_str == "n")
        innerTextBox.Text = "N";
      else if (l_str == "Y" || l_str == "y")
        innerTextBox.Text = "Y";
      else if (KeyCode == 32)
      {
        if (innerTextBox.Text == "Y")
        {
          innerTextBox.Text = "N";
        }
        else
        {
          innerTextBox.Text = "Y";
        }
      }
      innerTextBox.CaretIndex = 0;
    }

    /// <summary>
    /// A D or C key sets that letter, whichever case was typed; space turns "C" into "D" and
    /// anything else into "C".
    /// </summary>
    private void ProcessKeyForDrCr(int KeyCode)
    {
      var l_str = ((char)KeyCode) + "";
      if (l_str == "D" || l_str == "d")
        innerTextBox.Text = "D";
      else if (l_str == "C" || l_str == "c")
        innerTextBox.Text = "C";
      else if (KeyCode == 32)
      {
        if (innerTextBox.Text == "C")
        {
          innerTextBox.Text = "D";
        }
        else
        {
          innerTextBox.Text = "C";
        }
      }
      innerTextBox.CaretIndex = 0;
    }

    /// <summary>
    /// Shows m_CantChangeMsg in a warning popup, or only beeps when m_DontShowCantChangeMsg is set.
    /// </summary>
    private void ShowCantChangeMsg()
    {
      if (!m_DontShowCantChangeMsg)
        Presentation.Services.PopupService.Instance.ShowWarning("Warning", m_CantChangeMsg, null);
      else
        System.Media.SystemSounds.Beep.Play();
    }

    #endregion methods
  } // end of partial class
} // end of namespace
