/*
 * Implements a WPF input control that wraps an inner TextBox and a dropdown button and exposes the
 * entry as text plus typed values such as a number, a date, a month-year string and a debit/credit
 * flag, chosen by BoxType. The constructor loads the markup, keeps the Text dependency property in
 * step with what is typed, wires the inner box's text, focus, key, mouse and paste events to
 * handlers, and installs a style parsed from a XAML string. Several property setters push values
 * the other way, into the inner box, and refresh private typed fields such as m_DoubleVal,
 * m_DateVal and m_DCVal. A static set of instances with open lists lets CloseAllOpenLists hide
 * every visible list at once, and refocusAfterValidationFail puts focus back in the box after a
 * failed entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.Controls;

public partial class QuaraNex : UserControl, IComponentConnector
{
	private const int TEXT_CHAR_WIDTH = 145;

	private const int TEXT_CHAR_BT_WIDTH = 107;

	/// <summary>
	/// DCVal reports 1 when the inner text is "D" in any case and 2 for anything else, matching
	/// these two values.
	/// </summary>
	private const int DEBIT = 1;

	private const int CREDIT = 2;

	private const int MONTH_END_DATE = 1;

	private const int COUNTRY_NEPAL = 3;

	private const int ROMAN_DATE = 1;

	private const int NEPALI_DATE = 2;

	private const int NA_ALIAS = 1;

	private const int NA_NAME = 2;

	private const int NA_BOTH = 3;

	private const int MASTER_NAME_LEN = 50;

	private const int SN_MAST = 18;

	private bool skipValidation;

	private CBrHelp1? m_Browse;

	private System.Windows.Controls.ListBox m_Listbox1;

	private System.Windows.Controls.Primitives.Popup popupList;

	private System.Windows.Controls.Primitives.Popup m_ParentPopup;

	private System.Windows.Controls.TextBox m_TextBoxBT;

	private object m_Grid;

	private object m_BusyGrid;

	private bool m_FocusShiftingToGrid;

	private int m_ColNo;

	private int m_RowNo;

	private int m_nPosition;

	private bool m_MultiLine;

	private int m_DefaultDatetype;

	private int m_DefaultCountry;

	private bool m_ToMakeCharCapital;

	private bool m_CustomGotFocus;

	private bool m_CustomLostFocus;

	private bool m_CustomValidate;

	private bool m_CustomKeyDown;

	private bool m_CustomKeyPress;

	private string m_ControlName;

	private int m_ControlArrIndex;

	private bool m_DontChangeFont;

	private bool m_UsedForBarCode;

	private bool m_ValidateForBarcode;

	private int m_nMaxElmt;

	private int m_RecType;

	private bool m_SkipUpDownArrow;

	private int m_TextTypeAfterExit;

	private Brush m_BackColorWhenNotSelected;

	private Brush m_BackColorWhenSelected;

	private Brush m_ForeColorWhenNotSelected;

	private Brush m_ForeColorWhenSelected;

	private Brush m_ForeColorWhenCantChange;

	private Brush m_BackColorWhenCantChange;

	private FontFamily m_FontWhenNotSelected;

	private FontFamily m_FontWhenSelected;

	private FontFamily m_FontWhenCantChange;

	private bool m_AddInfoFilterStart;

	private string m_AddInfoFilterValue;

	private string m_LastMasterName;

	private int m_BoxType;

	private double m_DoubleVal;

	private int m_DCVal;

	private bool m_BoolVal;

	private DateTime m_DateVal;

	private string m_Choice;

	private int m_UseInGrid;

	private string m_MonYrVal;

	private int m_MonthDateType;

	private string m_LastValueForBox5;

	private DateTime m_TimeVal;

	private bool m_NewMasterAdded;

	private bool m_AllowNegative;

	private int m_nAttribute;

	private bool m_bShowListAtStartup;

	private bool m_ProportionalFont;

	private bool m_bAutoResizeList;

	private bool m_EnableEndOfList;

	private int m_nMasterType;

	private int m_MaxElementInStaticList;

	private int m_StartingCharToUpdateTextBox;

	private string m_CantChangeMsg;

	private bool m_CanBeChanged;

	private bool m_DontShowCantChangeMsg;

	private bool m_ValidEntry;

	private bool m_InhouseValid;

	private int m_TabOrder;

	private int m_DateType;

	private bool m_ExitFromEnter;

	private bool m_ExitFromBS;

	private bool m_ExitFromDownArrowKey;

	private bool m_ExitFromUpArrowKey;

	private short m_MaxChar;

	private short m_MaxDecimal;

	private bool m_ClearText;

	private string m_OldVal;

	private string m_MultiAliasName;

	private bool m_MakeTextAllCaps;

	private bool m_MakeTextAllSmall;

	private bool m_AllowBlankForBoxType5;

	private bool m_FormatWithoutZero;

	private bool m_SkipCurrencySeparator;

	private bool m_ShowAddnInfo;

	private bool m_ShowAddnInfoBt;

	private bool m_IntellisenseBoxType4;

	private bool m_FilterListBoxType4;

	private char m_PasswordChar;

	/// <summary>
	/// While true, the constructor's first TextChanged handler does not copy the inner box's text
	/// into TextProperty.
	/// </summary>
	private bool m_IsUpdatingPassword;

	/// <summary>
	/// When m_PasswordChar is not the null character, TextProperty takes this string instead of
	/// what the inner box shows.
	/// </summary>
	private string m_RealPassword = "";

	private string m_Caption;

	private string m_Hint;

	private bool m_UserClicked;

	private bool m_WasPopupOpen;

	/// <summary>
	/// Set by the first FieldType change; DropdownArrow_Click shows the can't-change message only
	/// when this is true.
	/// </summary>
	private bool _usesFieldType;

	private bool m_UsedForGrid;

	private string m_ListValue;

	private static dynamic g_CL;

	private static dynamic g_CF;

	private static dynamic g_FI;

	private static dynamic g_FI1;

	private static dynamic g_CC;

	private readonly List<ScrollViewer> m_AncestorScrollViewers = new List<ScrollViewer>();

	private System.Windows.Controls.Label lblCaption = new System.Windows.Controls.Label();

	private ObservableCollection<string> m_ListCol = new ObservableCollection<string>();

	/// <summary>
	/// These named elements are assigned when InitializeComponent loads the markup, so setters that
	/// touch innerTextBox rely on the constructor having run.
	/// </summary>
	internal QuaraNex root;

	internal System.Windows.Controls.TextBox innerTextBox;

	internal System.Windows.Controls.Button DropdownArrow;

	private bool _contentLoaded;

	/// <summary>
	/// Counts the instances currently held in the static _openListInstances collection.
	/// </summary>
	public static int OpenListCount => _openListInstances.Count;

	public static void CloseAllOpenLists()
	{
		// Iterates a copy, so the loop is unaffected if SetListVisibility changes
		// _openListInstances while lists are being closed.
		QuaraNex[] array = Enumerable.ToArray(_openListInstances);
		QuaraNex[] array2 = array;
		foreach (QuaraNex quaraNex in array2)
		{
			quaraNex.SetListVisibility(false);
		}
	}

	public CBrHelp1? Browse => m_Browse;

	public bool SuppressFormattingOnFocus { get; set; }

	public bool SuppressTextChanged { get; set; }

	public bool SuppressShowListOnFocus { get; set; }

	public bool IntellisenseBoxType4
	{
		get
		{
			return m_IntellisenseBoxType4;
		}
		set
		{
			m_IntellisenseBoxType4 = value;
		}
	}

	public ImageSource LeftIconSource
	{
		get
		{
			return (ImageSource)GetValue(LeftIconSourceProperty);
		}
		set
		{
			SetValue(LeftIconSourceProperty, value);
		}
	}

	public ImageSource RightIconSource
	{
		get
		{
			return (ImageSource)GetValue(RightIconSourceProperty);
		}
		set
		{
			SetValue(RightIconSourceProperty, value);
		}
	}

	public string Caption
	{
		get
		{
			return (string)GetValue(CaptionProperty);
		}
		set
		{
			SetValue(CaptionProperty, value);
		}
	}

	public int FieldType
	{
		get
		{
			return (int)GetValue(FieldTypeProperty);
		}
		set
		{
			SetValue(FieldTypeProperty, value);
		}
	}

	/// <summary>
	/// Runs for every FieldType change: it marks the control as using FieldType and makes the inner
	/// box a tab stop only when the new value converts to 0, so FieldType 2 gives IsTabStop false.
	/// The tab-stop update is skipped while innerTextBox is still null.
	/// </summary>
	private static void OnFieldTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (RuntimeHelpers.GetObjectValue(d) is QuaraNex quaraNex)
		{
			quaraNex._usesFieldType = true;
			if (quaraNex.innerTextBox != null)
			{
				quaraNex.innerTextBox.IsTabStop = Conversions.ToInteger(e.NewValue) == 0;
			}
		}
	}

	public string Hint
	{
		get
		{
			return (string)GetValue(HintProperty);
		}
		set
		{
			SetValue(HintProperty, value);
		}
	}

	/// <summary>
	/// Bindings and styles set TextProperty directly and skip this setter, so the uppercasing and
	/// m_DoubleVal update below happen only on assignments made through the property.
	/// </summary>
	public string Text
	{
		get
		{
			return (string)GetValue(TextProperty);
		}
		set
		{
			// For BoxType 6 or 7, non-empty text is uppercased with the current culture before it
			// is stored; null and empty values pass through unchanged.
			if (BoxType == 6 || BoxType == 7)
			{
				if (!string.IsNullOrEmpty(value))
				{
					value = value.ToUpper();
				}
			}
			SetValue(TextProperty, value);
			// Writing the inner box raises its TextChanged handlers, which copy the text back into
			// TextProperty with SetCurrentValue.
			innerTextBox.Text = value;
			// For BoxType 1 the private m_DoubleVal is refreshed, not the DoubleVal dependency
			// property: "12.5" gives 12.5, null or empty gives 0.0, and text that does not parse,
			// such as "abc", leaves the previous number in place.
			if (BoxType == 1)
			{
				if (double.TryParse(value, out var result))
				{
					m_DoubleVal = result;
					return;
				}
				if (string.IsNullOrEmpty(value))
				{
					m_DoubleVal = 0.0;
				}
			}
		}
	}

	public bool UsedForGrid
	{
		get
		{
			return m_UsedForGrid;
		}
		set
		{
			m_UsedForGrid = value;
		}
	}

	public int MaxChar
	{
		get
		{
			return (int)GetValue(MaxCharProperty);
		}
		set
		{
			SetValue(MaxCharProperty, value);
		}
	}

	public int BoxType
	{
		get
		{
			return (int)GetValue(BoxTypeProperty);
		}
		set
		{
			SetValue(BoxTypeProperty, value);
		}
	}

	public char PasswordChar
	{
		get
		{
			return (char)GetValue(PasswordCharProperty);
		}
		set
		{
			SetValue(PasswordCharProperty, value);
		}
	}

	public bool IsPassword
	{
		get
		{
			return (bool)GetValue(IsPasswordProperty);
		}
		set
		{
			SetValue(IsPasswordProperty, value);
		}
	}

	public bool BoolVal
	{
		get
		{
			return (bool)GetValue(BoolValProperty);
		}
		set
		{
			SetValue(BoolValProperty, value);
		}
	}

	public double DoubleVal
	{
		get
		{
			return (double)GetValue(DoubleValProperty);
		}
		set
		{
			SetValue(DoubleValProperty, value);
		}
	}

	public DateTime DateVal
	{
		get
		{
			return (DateTime)GetValue(DateValProperty);
		}
		set
		{
			// DateTime.MinValue is treated as no date: the stored date and the text stay as they
			// were, and only the hint shows the expected format.
			if (value == DateTime.MinValue)
			{
				Hint = "dd-MM-yyyy";
				return;
			}
			SetValue(DateValProperty, value);
			m_DateVal = value;
			// Shows the date as a two-digit day, two-digit month and four-digit year separated by
			// dashes; this goes through the Text setter, so its BoxType rules apply too.
			Text = value.ToString("dd-MM-yyyy");
		}
	}

	public DateTime TimeVal
	{
		get
		{
			return (DateTime)GetValue(TimeValProperty);
		}
		set
		{
			SetValue(TimeValProperty, value);
		}
	}

	public int MaxElmt
	{
		get
		{
			return m_nMaxElmt;
		}
		set
		{
			m_nMaxElmt = value;
		}
	}

	public string ListValue
	{
		get
		{
			return m_ListValue;
		}
		set
		{
			m_ListValue = value;
		}
	}

	public bool SkipUpDownArrow
	{
		get
		{
			return m_SkipUpDownArrow;
		}
		set
		{
			m_SkipUpDownArrow = value;
		}
	}

	public int DefaultCountry
	{
		get
		{
			return m_DefaultCountry;
		}
		set
		{
			// Zero is ignored and leaves the earlier country in place, so a default of 0 can't
			// clear it; DefaultDate below follows the same rule.
			if (value != 0)
			{
				m_DefaultCountry = value;
			}
		}
	}

	public int DefaultDate
	{
		get
		{
			return m_DefaultDatetype;
		}
		set
		{
			if (value != 0)
			{
				m_DefaultDatetype = value;
			}
		}
	}

	public bool UsedForBarCode
	{
		get
		{
			return m_UsedForBarCode;
		}
		set
		{
			m_UsedForBarCode = value;
		}
	}

	public bool ValidateForBarCode
	{
		get
		{
			return m_ValidateForBarcode;
		}
		set
		{
			m_ValidateForBarcode = value;
		}
	}

	public int RecType
	{
		get
		{
			return m_RecType;
		}
		set
		{
			m_RecType = value;
		}
	}

	public bool MakeTextAllCaps
	{
		get
		{
			return m_MakeTextAllCaps;
		}
		set
		{
			m_MakeTextAllCaps = value;
			// Upper and lower casing are mutually exclusive: turning one on clears the other flag,
			// and turning one off returns the box to normal casing only when the other flag is
			// also off.
			if (m_MakeTextAllCaps)
			{
				innerTextBox.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
				m_MakeTextAllSmall = false;
			}
			else if (!m_MakeTextAllSmall)
			{
				innerTextBox.CharacterCasing = System.Windows.Controls.CharacterCasing.Normal;
			}
		}
	}

	public bool MakeTextAllSmall
	{
		get
		{
			return m_MakeTextAllSmall;
		}
		set
		{
			m_MakeTextAllSmall = value;
			if (m_MakeTextAllSmall)
			{
				innerTextBox.CharacterCasing = System.Windows.Controls.CharacterCasing.Lower;
				m_MakeTextAllCaps = false;
			}
			else if (!m_MakeTextAllCaps)
			{
				innerTextBox.CharacterCasing = System.Windows.Controls.CharacterCasing.Normal;
			}
		}
	}

	public bool EnableEndOfList
	{
		get
		{
			return m_EnableEndOfList;
		}
		set
		{
			m_EnableEndOfList = value;
		}
	}

	public bool ShowListAtStartup
	{
		get
		{
			return m_bShowListAtStartup;
		}
		set
		{
			m_bShowListAtStartup = value;
		}
	}

	public bool ProportionalFont
	{
		get
		{
			return m_ProportionalFont;
		}
		set
		{
			m_ProportionalFont = value;
		}
	}

	public bool ShowAddnInfo
	{
		get
		{
			return m_ShowAddnInfo;
		}
		set
		{
			m_ShowAddnInfo = value;
		}
	}

	public bool ShowAddnInfoBt
	{
		get
		{
			return m_ShowAddnInfoBt;
		}
		set
		{
			m_ShowAddnInfoBt = value;
		}
	}

	public bool AutoResizeList
	{
		get
		{
			return m_bAutoResizeList;
		}
		set
		{
			m_bAutoResizeList = value;
		}
	}

	public int MasterType
	{
		get
		{
			return m_nMasterType;
		}
		set
		{
			m_nMasterType = value;
		}
	}

	public bool DontShowCantChangeMsg
	{
		get
		{
			return m_DontShowCantChangeMsg;
		}
		set
		{
			m_DontShowCantChangeMsg = value;
		}
	}

	public bool AllowBlankForBoxType5
	{
		get
		{
			return m_AllowBlankForBoxType5;
		}
		set
		{
			m_AllowBlankForBoxType5 = value;
		}
	}

	public bool AllowNegative
	{
		get
		{
			return m_AllowNegative;
		}
		set
		{
			m_AllowNegative = value;
		}
	}

	public bool FormatWithoutZero
	{
		get
		{
			return m_FormatWithoutZero;
		}
		set
		{
			m_FormatWithoutZero = value;
		}
	}

	public bool SkipCurrencySeparator
	{
		get
		{
			return m_SkipCurrencySeparator;
		}
		set
		{
			m_SkipCurrencySeparator = value;
		}
	}

	public bool MultiLine
	{
		get
		{
			return m_MultiLine;
		}
		set
		{
			m_MultiLine = value;
			// A multi-line box accepts the Return key as a line break instead of passing it on.
			innerTextBox.AcceptsReturn = value;
		}
	}

	public int DCVal
	{
		get
		{
			// The value is derived from the current text on every read and overwrites m_DCVal, so
			// "d" gives 1 and empty text gives 2 whatever was last assigned.
			if (string.Equals(innerTextBox.Text, "D", StringComparison.OrdinalIgnoreCase))
			{
				m_DCVal = 1;
			}
			else
			{
				m_DCVal = 2;
			}
			return m_DCVal;
		}
		set
		{
			// The assignment is dropped silently unless the m_BoxType field, not the BoxType
			// dependency property, is 7 and the control can be changed. Listeners are told before
			// the text changes, and any value other than 1 shows "C".
			if (m_BoxType == 7 && m_CanBeChanged)
			{
				m_DCVal = value;
				OnDCValChanged();
				innerTextBox.Text = ((m_DCVal != 1) ? "C" : "D");
			}
		}
	}

	public string Choice
	{
		get
		{
			return m_Choice;
		}
		set
		{
			m_Choice = value;
			// Raises the change notification on every assignment, including one that repeats the
			// current value.
			OnChoiceChanged();
		}
	}

	public int MaxElementInStaticList
	{
		get
		{
			return m_MaxElementInStaticList;
		}
		set
		{
			m_MaxElementInStaticList = value;
		}
	}

	public int DateType
	{
		get
		{
			return m_DateType;
		}
		set
		{
			// A locked control ignores the new date type and raises no DateTypeChanged
			// notification.
			if (m_CanBeChanged)
			{
				m_DateType = value;
				OnDateTypeChanged();
			}
		}
	}

	public bool ValidEntry
	{
		get
		{
			return m_ValidEntry;
		}
		set
		{
			m_ValidEntry = value;
		}
	}

	public bool CanBeChanged
	{
		get
		{
			return m_CanBeChanged;
		}
		set
		{
			m_CanBeChanged = value;
		}
	}

	public string CantChangeMsg
	{
		get
		{
			return m_CantChangeMsg;
		}
		set
		{
			m_CantChangeMsg = value;
		}
	}

	public string MonYrVal
	{
		get
		{
			return m_MonYrVal;
		}
		set
		{
			// Null is treated as empty. A value that BlankStr calls blank is ignored and keeps the
			// previous month-year; any other value is shown in the box and converted into
			// m_DateVal using m_MonthDateType.
			if (value == null)
			{
				value = "";
			}
			if (!BlankStr(value))
			{
				m_MonYrVal = value;
				innerTextBox.Text = m_MonYrVal;
				m_DateVal = ConvertMonthYear2Date(m_MonYrVal, m_MonthDateType);
			}
		}
	}

	public FontFamily FontWhenSelected
	{
		get
		{
			return m_FontWhenSelected;
		}
		set
		{
			m_FontWhenSelected = value;
		}
	}

	public FontFamily FontWhenNotSelected
	{
		get
		{
			return m_FontWhenNotSelected;
		}
		set
		{
			m_FontWhenNotSelected = value;
		}
	}

	public int CaretIndex
	{
		get
		{
			return innerTextBox.CaretIndex;
		}
		set
		{
			innerTextBox.CaretIndex = value;
		}
	}

	public FontFamily FontWhenCantChange
	{
		get
		{
			return m_FontWhenCantChange;
		}
		set
		{
			m_FontWhenCantChange = value;
		}
	}

	/// <summary>
	/// GetAttribute and SetAttribute only read and store the integer in m_nAttribute; the control
	/// itself gives it no meaning here.
	/// </summary>
	public int GetAttribute()
	{
		return m_nAttribute;
	}

	public void SetAttribute(int p_nAttribute)
	{
		m_nAttribute = p_nAttribute;
	}

	public event EventHandler? MyTextChanged;

	public event EventHandler? EntryDone;

	/// <summary>
	/// Raised with arguments that carry the entry being checked, so handlers can decide whether it
	/// is accepted.
	/// </summary>
	public event EventHandler<ValidateEntryEventArgs>? ValidateEntry;

	public event EventHandler? MyGotFocus;

	public event EventHandler? MyLostFocus;

	public event EventHandler? MyClick;

	public event EventHandler? DblClick;

	public event EventHandler<KeyEventArgs>? MyKeyDown;

	public event EventHandler<TextCompositionEventArgs>? MyKeyPress;

	public event EventHandler<KeyEventArgs>? MyKeyUp;

	public event EventHandler? MaxCharChanged;

	public event EventHandler? BoxTypeChanged;

	public event EventHandler? DateTypeChanged;

	public event EventHandler? ChoiceChanged;

	public event EventHandler? BoolValChanged;

	public event EventHandler? DCValChanged;

	public event EventHandler? TimeValChanged;

	public event EventHandler? MyPreviewKeyDown;

	public event EventHandler<TextCompositionEventArgs>? MyPreviewTextInput;

	public event EventHandler<MasterActionEventArgs>? RequestMasterAction;

	public event EventHandler? MasterCreated;

	/// <summary>
	/// Tries to put focus back in the box after a rejected entry. A background-priority attempt
	/// focuses the box and selects all; if that succeeds, the popup-close handler is removed at
	/// once. Otherwise the handler waits for PopupService's next close request, removes itself and
	/// retries at Input priority.
	/// </summary>
	private void refocusAfterValidationFail()
	{
		// Declared as null first so the delegate can refer to itself and unsubscribe after its
		// first call.
		EventHandler popupCloseHandler = null;
		popupCloseHandler = delegate
		{
			PopupService.Instance.PopupCloseRequested -= popupCloseHandler;
			Dispatcher.BeginInvoke((Action)delegate
			{
				innerTextBox.Focus();
				innerTextBox.SelectAll();
			}, DispatcherPriority.Input);
		};
		PopupService.Instance.PopupCloseRequested += popupCloseHandler;
		Dispatcher.BeginInvoke((Action)delegate
		{
			innerTextBox.Focus();
			innerTextBox.SelectAll();
			if (innerTextBox.IsFocused)
			{
				PopupService.Instance.PopupCloseRequested -= popupCloseHandler;
			}
		}, DispatcherPriority.Background);
	}

	public QuaraNex()
	{
		InitializeComponent();
		// Subscribed before InnerTextBox_TextChanged, and handlers run in subscription order, so
		// TextProperty already holds the new text when that handler runs. SetCurrentValue changes
		// the value without replacing any binding on Text.
		innerTextBox.TextChanged += delegate
		{
			if (!m_IsUpdatingPassword)
			{
				SetCurrentValue(TextProperty, (m_PasswordChar != '\0') ? m_RealPassword : innerTextBox.Text);
			}
		};
		// Must follow InitializeComponent, because it and the style below operate on the loaded
		// innerTextBox.
		InitializeFields();
		innerTextBox.Style = CreateRuntimeTextBoxStyle();
		innerTextBox.TextChanged += InnerTextBox_TextChanged;
		innerTextBox.GotFocus += InnerTextBox_GotFocus;
		innerTextBox.LostFocus += InnerTextBox_LostFocus;
		innerTextBox.KeyDown += InnerTextBox_KeyDown;
		innerTextBox.KeyUp += InnerTextBox_KeyUp;
		innerTextBox.PreviewKeyDown += InnerTextBox_PreviewKeyDown;
		innerTextBox.PreviewTextInput += InnerTextBox_PreviewTextInput;
		innerTextBox.PreviewMouseDown += InnerTextBox_PreviewMouseDown;
		innerTextBox.MouseLeftButtonUp += InnerTextBox_MouseLeftButtonUp;
		innerTextBox.MouseDoubleClick += InnerTextBox_MouseDoubleClick;
		// Pasted content is routed to InnerTextBox_Pasting, which typed-input handlers alone would
		// not see.
		DataObject.AddPastingHandler(innerTextBox, InnerTextBox_Pasting);
		DropdownArrow.Click += DropdownArrow_Click;
		// Loaded and Unloaded run each time the control enters or leaves the visual tree, which
		// can happen more than once.
		Loaded += QuaraNex_Loaded;
		Unloaded += QuaraNex_Unloaded;
	}

	/// <summary>
	/// Attaches the same handlers as the constructor except PreviewMouseDown and pasting. C# events
	/// keep every subscription, so each call on the same innerTextBox adds one more invocation of
	/// each handler.
	/// </summary>
	private void CreateRuntimeTextBox()
	{
		innerTextBox.Style = CreateRuntimeTextBoxStyle();
		innerTextBox.TextChanged += InnerTextBox_TextChanged;
		innerTextBox.GotFocus += InnerTextBox_GotFocus;
		innerTextBox.LostFocus += InnerTextBox_LostFocus;
		innerTextBox.KeyDown += InnerTextBox_KeyDown;
		innerTextBox.KeyUp += InnerTextBox_KeyUp;
		innerTextBox.PreviewKeyDown += InnerTextBox_PreviewKeyDown;
		innerTextBox.PreviewTextInput += InnerTextBox_PreviewTextInput;
		innerTextBox.MouseLeftButtonUp += InnerTextBox_MouseLeftButtonUp;
		innerTextBox.MouseDoubleClick += InnerTextBox_MouseDoubleClick;
		DropdownArrow.Click += DropdownArrow_Click;
	}

	private void DropdownArrow_Click(object sender, RoutedEventArgs e)
	{
		// A locked control never opens its list; the can't-change message appears only when
		// FieldType has been set, and otherwise the click does nothing.
		if (!m_CanBeChanged)
		{
			if (_usesFieldType)
			{
				ShowCantChangeMsg();
			}
			return;
		}
		// The arrow toggles the list: a click while it is open closes it without moving focus.
		if (IsListVisible())
		{
			SetListVisibility(false);
			return;
		}
		// Focus and keyboard focus both move to the inner box before the list opens, so keys typed
		// next reach the box.
		innerTextBox.Focus();
		Keyboard.Focus(innerTextBox);
		ShowList(false);
	}

	/// <summary>
	/// Each call parses a new Style from markup. PART_ContentHost is the name a TextBox template
	/// needs for its editable area. The Watermark text comes from the box's Tag and is shown only
	/// when Text is empty, and the border brush changes while the box has keyboard focus.
	/// </summary>
	private Style CreateRuntimeTextBoxStyle()
	{
		return (Style)XamlReader.Parse("\r\n            <Style xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'\r\n                   xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'\r\n                   TargetType='TextBox'>\r\n\r\n                <Setter Property='Height' Value='32'/>\r\n                <Setter Property='Padding' Value='8,4,8,4'/>     <!-- FIXED PADDING -->\r\n                <Setter Property='FontSize' Value='14'/>\r\n                <Setter Property='Background' Value='White'/>\r\n                <Setter Property='BorderBrush' Value='#D1D5DB'/>\r\n                <Setter Property='BorderThickness' Value='1'/>\r\n                <Setter Property='VerticalContentAlignment' Value='Center'/>\r\n                <Setter Property='SnapsToDevicePixels' Value='True'/>\r\n                <Setter Property='UseLayoutRounding' Value='True'/>\r\n\r\n                <Setter Property='Template'>\r\n                    <Setter.Value>\r\n                        <ControlTemplate TargetType='TextBox'>\r\n                            <Border x:Name='Border'\r\n                                    Background='{TemplateBinding Background}'\r\n                                    BorderBrush='{TemplateBinding BorderBrush}'\r\n                                    BorderThickness='{TemplateBinding BorderThickness}'\r\n                                    CornerRadius='4'\r\n                                    SnapsToDevicePixels='True'>\r\n\r\n                                <Grid>\r\n\r\n                                    <!-- 🔥🔥 CRITICAL FIX: MAKE CONTENT HOST STRETCH CORRECTLY -->\r\n                                    <ScrollViewer x:Name='PART_ContentHost'\r\n                                                  VerticalAlignment='Center'\r\n                                                  Focusable='False'\r\n                                                  Margin='9.5,0,0,0'\r\n                                                  Padding='0'\r\n                                                  HorizontalAlignment='Stretch'\r\n                                                  VerticalContentAlignment='Center' />\r\n\r\n                                    <!-- Watermark -->\r\n                                    <TextBlock x:Name='Watermark'\r\n                                               Text='{TemplateBinding Tag}'\r\n                                               Foreground='#9CA3AF'\r\n                                               Margin='10,0,0,0'\r\n                                               VerticalAlignment='Center'\r\n                                               Visibility='Collapsed'\r\n                                               IsHitTestVisible='False'\r\n                                               SnapsToDevicePixels='True'\r\n                                               UseLayoutRounding='True'\r\n                                               TextOptions.TextFormattingMode='Display'\r\n                                               TextOptions.TextRenderingMode='ClearType' />\r\n                                </Grid>\r\n                            </Border>\r\n\r\n                            <ControlTemplate.Triggers>\r\n\r\n                                <!-- Watermark trigger -->\r\n                                <Trigger Property='Text' Value=''>\r\n                                    <Setter TargetName='Watermark' Property='Visibility' Value='Visible'/>\r\n                                </Trigger>\r\n\r\n                                <!-- Focus style -->\r\n                                <Trigger Property='IsKeyboardFocused' Value='True'>\r\n                                    <Setter TargetName='Border' Property='BorderBrush' Value='#2563EB'/>\r\n                                    <Setter TargetName='Border' Property='BorderThickness' Value='1'/>\r\n                                </Trigger>\r\n\r\n                            </ControlTemplate.Triggers>\r\n                        </ControlTemplate>\r\n                    </Setter.Value>\r\n                </Setter>\r\n\r\n            </Style>");
	}
}
