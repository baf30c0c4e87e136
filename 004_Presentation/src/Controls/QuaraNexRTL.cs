#region Imports

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace Presentation.Controls
{
    /// <summary>
    /// Custom Control for Multiple Input Types:
    /// INPUT TYPE 1: NUMBER  - Edit Box
    /// INPUT TYPE 2: DATE    - Edit Box
    /// INPUT TYPE 3: STRING  - Edit Box
    /// INPUT TYPE 4: ENUM    - ComboBox
    /// INPUT TYPE 5: STRING  - ComboBox
    /// INPUT TYPE 6: BOOL    - ToggleButton
    /// INPUT TYPE 7: ENUM    - Multi's ToggleButton
    /// INPUT TYPE 8: TIME    - Edit Box
    /// INPUT TYPE 9: DECIMAL - Edit Box
    /// </summary>
    public partial class QuaraNex : UserControl
    {
        #region Variables

        // Password

        #endregion

        #region Template and Styling

        /// <summary>
        /// Flat 1px border template with rounded corners, focus highlight and a watermark text block.
        /// </summary>
        private Style CreateInputTextBoxStyle()
        {
            Style style = new Style(typeof(TextBox));
            // Height is read once, when the style is built. Later Height changes do not update
            // this setter.
            style.Setters.Add(new Setter(HeightProperty, Height));
            style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(0, 0, 0, 0)));
            style.Setters.Add(new Setter(Control.FontSizeProperty, 12.0));
            style.Setters.Add(new Setter(Control.BackgroundProperty, System.Windows.Media.Brushes.White));
            style.Setters.Add(new Setter(Control.BorderBrushProperty,
                new System.Windows.Media.BrushConverter().ConvertFrom("#D1D5DB") as System.Windows.Media.Brush));
            style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(1.0)));
            style.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            style.Setters.Add(new Setter(UIElement.SnapsToDevicePixelsProperty, true));

            ControlTemplate template = new ControlTemplate(typeof(TextBox));

            var border = new FrameworkElementFactory(typeof(Border)) { Name = "Border" };
            border.SetValue(System.Windows.Controls.Border.CornerRadiusProperty, new CornerRadius(4));
            // ProvideValue(null) yields a template binding that the factory accepts, linking the
            // border to the TextBox's own brush and thickness.
            border.SetValue(System.Windows.Controls.Border.BackgroundProperty,
                new TemplateBindingExtension(Control.BackgroundProperty)
                    .ProvideValue(null));
            border.SetValue(System.Windows.Controls.Border.BorderBrushProperty,
                new TemplateBindingExtension(Control.BorderBrushProperty)
                    .ProvideValue(null));
            border.SetValue(System.Windows.Controls.Border.BorderThicknessProperty,
                new TemplateBindingExtension(Control.BorderThicknessProperty)
                    .ProvideValue(null));

            var grid = new FrameworkElementFactory(typeof(Grid));

            var scrollContent = new FrameworkElementFactory(typeof(ScrollViewer));
            // TextBox looks for an element with this name to host its editing area, so the name
            // must not change.
            scrollContent.Name = "PART_ContentHost";
            scrollContent.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
            grid.AppendChild(scrollContent);

            var watermark = new FrameworkElementFactory(typeof(TextBlock));
            watermark.Name = "Watermark";
            var hintBinding = new TemplateBindingExtension(FrameworkElement.TagProperty);
            watermark.SetValue(TextBlock.TextProperty, hintBinding.ProvideValue(null));
            var alignTemplate = new TemplateBindingExtension(Control.VerticalContentAlignmentProperty);
            watermark.SetValue(FrameworkElement.VerticalAlignmentProperty, alignTemplate.ProvideValue(null));
            watermark.SetValue(TextBlock.ForegroundProperty,
                new System.Windows.Media.BrushConverter().ConvertFrom("#9CA3AF") as System.Windows.Media.Brush);
            watermark.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0));
            // The watermark starts hidden and only the empty-text trigger shows it. It is not
            // hit-testable, so clicks reach the text box beneath.
            watermark.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            watermark.SetValue(UIElement.IsHitTestVisibleProperty, false);
            grid.AppendChild(watermark);

            border.AppendChild(grid);
            template.VisualTree = border;

            // The trigger matches only an empty string, not a null Text.
            Trigger watermarkTrigger = new Trigger { Property = TextBox.TextProperty, Value = "" };
            watermarkTrigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible, "Watermark"));
            template.Triggers.Add(watermarkTrigger);

            // Focus changes only the border colour. The thickness stays 1 so the layout does not
            // shift.
            Trigger focusTrigger = new Trigger { Property = UIElement.IsKeyboardFocusedProperty, Value = true };
            focusTrigger.Setters.Add(new Setter(System.Windows.Controls.Border.BorderBrushProperty,
                new System.Windows.Media.BrushConverter().ConvertFrom("#2563EB") as System.Windows.Media.Brush, "Border"));
            focusTrigger.Setters.Add(new Setter(System.Windows.Controls.Border.BorderThicknessProperty, new Thickness(1), "Border"));
            template.Triggers.Add(focusTrigger);

            Trigger disabledTrigger = new Trigger { Property = UIElement.IsEnabledProperty, Value = false };
            disabledTrigger.Setters.Add(new Setter(UIElement.OpacityProperty, 0.6, "Border"));
            template.Triggers.Add(disabledTrigger);

            style.Setters.Add(new Setter(Control.TemplateProperty, template));
            return style;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set All QuaraNex properties to Default
        /// </summary>
        private void InitializeFields()
        {
            // The default MaxChar of 40 is pushed to the inner box at the end of this method, so
            // the two start in agreement.
            m_MaxChar                     = 40;             // To set max char
            m_MaxDecimal                  = 3;             // To set Max decimal
            m_TextTypeAfterExit           = 4;              // To set text after leaving the control
            m_BoxType                     = 0;              // To Set The type of content in text boxes for entering data.
            m_UseInGrid                   = 0;              // To Set That textbox is not used in Grids.
            m_Choice                       = ""; // To Set The Enum type Available only
            m_OldVal                      = ""; // To Save the last field value
            m_TabOrder                    = 0;    // Tab Order for Prev Next
            m_UsedForBarCode              = false;        // To Set The Barcode type of control 
            m_ValidateForBarcode          = false;    // To Validate The control value if Barcode is used.
            m_RecType                     = 0;        // To Set The Rec Type of Cash or Bank.
            m_DateType                    = 0;        // To Set The type of Date in Header Date textbox
            m_nMasterType                 = 0;        // To set The Master type of the combobox in Multis
            m_nAttribute                  = 0;        // To set The Attribute type of the Combobox in Seamless
            m_bShowListAtStartup          = false;         // To set The list visibility for combobox at Startup
            m_ProportionalFont            = false;          // To Set The Proportianal Fint In the List Window
            m_bAutoResizeList             = true;          // To set the Auto resizing of columns in List Window
            m_ControlArrIndex             = -1;        // For Intellisense Auto Filter Box to get the Box type 4 ListType.
            m_AddInfoFilterStart          = false;          // To Set the filter Start value of Intellisense
            m_AddInfoFilterValue          = "";         // To Set the previous value filtered by Intellisense.
            m_CustomGotFocus              = false;          //  For Custom GotFocus Call back
            m_CustomKeyDown               = false;           //  For Custom KeyDown Call back
            m_CustomKeyPress              = false;          //  For Custom KeyPress Call back
            m_CustomValidate              = false;          //  For Custom Validate Call back
            m_IntellisenseBoxType4        = false;
            m_FilterListBoxType4          = false;
            m_AllowNegative              = false;        // To Allow Negitive Numbers in Box Type 1
            m_MonthDateType             = 1;          // To Set The date Type
            m_CanBeChanged               = true;         // Field is temporaryly read only
            m_CantChangeMsg              = "";        // Message when can't Changed use wih CantChange property
            m_ExitFromEnter              = true;         // Field will Exit on pressing Enter key
            m_ExitFromBS                 = true;          // Field will Exit on Back Space
            m_ExitFromDownArrowKey       = true;          //  Down Arrow Exiting From Current Control
            m_ExitFromUpArrowKey         = true;          // Up Arrow Exiting From Current Control

            // Colors - Store as Brushes for WPF
            m_BackColorWhenNotSelected   = System.Windows.Media.Brushes.White;  // Back Color When not Selected
            m_BackColorWhenSelected      = System.Windows.Media.Brushes.White;  // Back Color When Selected
            m_ForeColorWhenNotSelected   = System.Windows.Media.Brushes.Black;  // Fore Color When not Selected
            m_ForeColorWhenSelected      = System.Windows.Media.Brushes.Black;  // Fore Color When Selected
            m_ForeColorWhenCantChange    = System.Windows.Media.Brushes.Red;  // When Readonly
            m_BackColorWhenCantChange    = System.Windows.Media.Brushes.White;  // When Readonly

            // Fonts - Use WPF FontFamily
            m_FontWhenNotSelected        = System.Windows.SystemFonts.MessageFontFamily;
            m_FontWhenSelected           = System.Windows.SystemFonts.MessageFontFamily;
            m_FontWhenCantChange         = System.Windows.SystemFonts.MessageFontFamily;  // Can't Change Font

            // Set inner TextBox properties
            innerTextBox.MaxLength = m_MaxChar;
            innerTextBox.AcceptsReturn = m_MultiLine; // Proper setting from m_MultiLine variable
        }

        #endregion

        #region Events

        private void QuaraNex_Loaded(object sender, RoutedEventArgs e)
        {
            // A bound FieldType marks the control as FieldType-managed
            if (!_usesFieldType
                && BindingOperations.GetBinding(this, QuaraNex.FieldTypeProperty) != null)
            {
                _usesFieldType = true;
            }
            // Failure to create any of these objects is swallowed. Each one stays null, and later
            // loads try again.
            try
            {
                if (g_FI == null)
                {
                    g_FI = CreateObject("BM2L.CFixedInterface");
                }
                if (g_FI1 == null)
                {
                    g_FI1 = CreateObject("BM2L.CFixedInterface1");
                }
                if (g_CL == null)
                {
                    g_CL = CreateObject("BM2L.CCommonLibrary");
                }
                if (g_CC == null)
                {
                    g_CC = CreateObject("BM2L.CCompany");
                }
            }
            catch
            {
                // Continue with execution - some features may not work but basic functionality should work
            }
            lblCaption.Content = m_Caption;
            lblCaption.Visibility = !string.IsNullOrEmpty(m_Caption) ? Visibility.Visible : Visibility.Collapsed;
            // Height is NaN when it is sized automatically. In that case the inner box keeps its
            // own height.
            if (!double.IsNaN(Height))
            {
                innerTextBox.Height = Height;
            }

            // Window deactivated handler to close popup when Alt+Tab
            var window = System.Windows.Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated += Window_Deactivated;
                window.Activated += Window_Activated;
            }
            
            // Subscribe to ancestor Scroller scroll events to keep List Window aligned
            SubscribeAncestorScrollViewers();
        }
        
        private void QuaraNex_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clean up window event handlers
            var window = System.Windows.Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated -= Window_Deactivated;
                window.Activated -= Window_Activated;
            }
            
            // This unhooks the scroll handlers so that scrollers outliving this control do not
            // keep it reachable.
            UnsubscribeAncestorScrollViewers();
        }
        
        /// <summary>
        /// Subscribes to scroll events on every ScrollViewer ancestor so the
        /// List Window can be closed when the parent form scrolls.
        /// </summary>
        private void SubscribeAncestorScrollViewers()
        {
            // Remove any previously attached handlers first
            UnsubscribeAncestorScrollViewers();

            // Every ScrollViewer up to the root is hooked, not just the nearest, so scrolling at
            // any level closes the list.
            for (DependencyObject parent = VisualTreeHelper.GetParent(this);
                 parent != null;
                 parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is ScrollViewer sv)
                {
                    sv.ScrollChanged += Ancestor_ScrollChanged;
                    m_AncestorScrollViewers.Add(sv);
                }
            }
        }
        
        private void UnsubscribeAncestorScrollViewers()
        {
            foreach (ScrollViewer sv in m_AncestorScrollViewers)
            {
                sv.ScrollChanged -= Ancestor_ScrollChanged;
            }

            m_AncestorScrollViewers.Clear();
        }

        /// <summary>
        /// Ancestor ScrollChanged — fires for every ScrollViewer above this
        /// control in the visual tree. The popup closes when one of them
        /// scrolls, regardless of direction.
        /// </summary>
        private void Ancestor_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Only react when something actually scrolled.
            if (e.HorizontalChange == 0 && e.VerticalChange == 0) return;

            // Only react when the scroll originates from the ancestor itself,
            // not from a nested scroller whose event bubbled up to it.
            if (sender != e.OriginalSource) return;

            SetListVisibility(false);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Close popup when the parent window is deactivated (like Alt+Tab)
            SetListVisibility(false);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // The list is intentionally NOT re-opened when the window is reactivated.
        }
        
        /// <summary>
        /// Gets the parent popup container by traversing the logical tree
        /// This is used to prevent popup from closing when selecting items within it
        /// </summary>
        private System.Windows.Controls.Primitives.Popup GetParentPopup(System.Windows.DependencyObject child)
        {
            // The logical tree is walked because a Popup's content has the Popup as its logical
            // parent but not as a visual ancestor. It returns null when no Popup is above.
            DependencyObject parent = LogicalTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is System.Windows.Controls.Primitives.Popup popup)
                {
                    return popup;
                }
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return null;
        }
        
        #endregion

        #region Static Methods

        /// <summary>
        /// Caption is updated when the Caption Property is changed.
        /// </summary>
        private static void OnCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            quaraNex.m_Caption = (string)e.NewValue;
            quaraNex.lblCaption.Content = quaraNex.m_Caption;
            quaraNex.lblCaption.Visibility = !string.IsNullOrEmpty(quaraNex.m_Caption) ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            quaraNex.m_Hint = (string)e.NewValue;
        }

        /// <summary>
        /// Text is updated when the Text Property is changed.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            var newText = (string)e.NewValue;
            // In password mode the Text property holds the real value and the inner box only ever
            // shows mask characters. With PasswordChar '*' and Text "abc", m_RealPassword is "abc"
            // and the box shows "***". A null Text is stored as an empty password.
            if (quaraNex.m_PasswordChar != 0) // PasswordChar is set
            {
                quaraNex.m_RealPassword = newText ?? "";
                string maskedText = new string(quaraNex.m_PasswordChar, quaraNex.m_RealPassword.Length);
                // The masked string is written only when it differs, so setting the same Text
                // again raises no extra change on the inner box.
                if (quaraNex.innerTextBox.Text != maskedText)
                {
                    // The flag is raised only around the masked write and cleared right after. It
                    // is true only while that assignment runs.
                    quaraNex.m_IsUpdatingPassword = true;
                    quaraNex.innerTextBox.Text = maskedText;
                    quaraNex.m_IsUpdatingPassword = false;
                }
            }
            else
            {
                if (quaraNex.innerTextBox.Text != newText)
                {
                    quaraNex.innerTextBox.Text = newText;
                }

                // Sync backing fields when Text is set programmatically,
                // otherwise DoubleVal/DateVal keep stale values from before
                if (quaraNex.m_BoxType == 1)
                {
                    // Unparseable, non-empty text leaves DoubleVal at its previous value. Only
                    // empty text resets it to 0. Parsing uses the current culture.
                    if (double.TryParse(newText, out double dVal))
                    {
                        // The value is rounded to MaxDecimal, so with MaxDecimal 2 the text
                        // "3.14159" stores 3.14.
                        quaraNex.m_DoubleVal = Math.Round(dVal, quaraNex.m_MaxDecimal);
                    }
                    else if (string.IsNullOrEmpty(newText))
                    {
                        quaraNex.m_DoubleVal = 0;
                    }
                }
                else if (quaraNex.m_BoxType == 2 && !string.IsNullOrWhiteSpace(newText))
                {
                    string dateSep = "/";
                    // If the company settings cannot be read, "/" is used as the separator and
                    // format 1 as the order.
                    try { dateSep = Controller.Constants.CompSettings.DateSeperator ?? "/"; } catch { }
                    int dateFormat = 1;
                    try { dateFormat = Controller.Constants.CompSettings.DateFormat; } catch { }

                    // The configured separator plus "-", "/" and "." are all accepted.
                    // "12.05.2024" and "12-05-2024" both give three parts. A doubled separator
                    // produces an empty part that fails to parse, so the date is skipped.
                    string[] parts = newText.Split(new[] { dateSep, "-", "/", "." }, StringSplitOptions.None);
                    if (parts.Length == 3 && int.TryParse(parts[0], out int p1) && int.TryParse(parts[1], out int p2) && int.TryParse(parts[2], out int pYear))
                    {
                        int day, month;
                        // Format 2 is month-first. Any other format is day-first. With format 2,
                        // "03/04/2024" is March 4; otherwise it is April 3.
                        if (dateFormat == 2) { month = p1; day = p2; }
                        else { day = p1; month = p2; }
                        int year = pYear;

                        // Year typed with 1 or 3 digits is incomplete
                        string yearPart = parts[2].Trim();
                        // Two- and four-digit years are accepted. One or three digits mean the
                        // year is still being typed, so DateVal is left unchanged.
                        if (yearPart.Length == 1 || yearPart.Length == 3)
                        {
                            return; // Incomplete — skip sync
                        }

                        // Century prefix for 2-digit years
                        if (year < 100)
                        {
                            year = GetYearWithCentury(year, quaraNex.m_DateType);
                        }

                        try
                        {
                            // The month is checked before DaysInMonth is called, because the &&
                            // short-circuits and DaysInMonth would throw for month 0 or 13. An
                            // impossible date such as 31/02 leaves DateVal unchanged.
                            if (month >= 1 && month <= 12 && day >= 1 && day <= DateTime.DaysInMonth(year, month))
                            {
                                quaraNex.m_DateVal = new DateTime(year, month, day);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Update Maxchar is Changed Only For Box Types other than Date, Bool and Multi's.
        /// </summary>
        private static void OnMaxCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            if (quaraNex.m_BoxType != 2 &&
                quaraNex.m_BoxType != 6 &&
                quaraNex.m_BoxType != 7)
            {
                // The value is narrowed to short, so anything above 32767 wraps. Date, Bool and
                // Multi's boxes ignore MaxChar changes and keep the lengths set by their box type.
                quaraNex.m_MaxChar = (short)(int)e.NewValue;
                quaraNex.innerTextBox.MaxLength = quaraNex.m_MaxChar;
                quaraNex.OnMaxCharChanged();
            }
        }

        /// <summary>
        /// Handler for BoxType DependencyProperty changes.
        /// </summary>
        private static void OnBoxTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            quaraNex.m_BoxType = (int)e.NewValue;

            // These cases set only the m_MaxChar field; the inner box's MaxLength is not updated
            // here.
            switch (quaraNex.m_BoxType)
            {
                case 0:
                    // maxchar will set from database or from ini
                    break;
                    
                case 1: // Number
                    quaraNex.m_MaxChar = 16; // To set default Max char
                    // Switching to Number resets MaxDecimal to 0, so BoxType must be set before
                    // MaxDecimal or the precision is lost.
                    quaraNex.m_MaxDecimal = 0; // To set default Precesion
                    if (double.TryParse(quaraNex.GetValue(QuaraNex.TextProperty) as string, out double numVal))
                    {
                        quaraNex.m_DoubleVal = numVal;
                    }
                    break;
                    
                case 2: // Date
                    quaraNex.m_MaxChar = 10; // To set datetime
                    // To set The starting date which is shown.
                    var dateVal = (DateTime)quaraNex.GetValue(QuaraNex.DateValProperty);
                    // A DateVal at or before the zero date is not copied into the field when
                    // switching to Date.
                    if (dateVal != DateTime.MinValue && dateVal > GetZeroDate())
                    {
                        quaraNex.m_DateVal = dateVal;
                    }

                    break;
                    
                case 3:
                    quaraNex.m_MaxChar = 1; // Max char is 1
                    break;
                    
                case 6: // Bool
                    quaraNex.m_MaxChar = 1; // Max char is 1
                    break;
                    
                case 7: // Multi's
                    quaraNex.m_MaxChar = 1; // Max char is 1
                    break;

                case 8: // Time
                    quaraNex.m_MaxChar = 10; // To set time format max length (HH:MM:SS)
                    break;

                case 9: // Decimal
                    quaraNex.m_MaxChar = 11; // To set decimal format max length (e.g., 1.111111111)
                    break;
            }
            
            // Show/hide dropdown arrow and update padding based on box type
            if (quaraNex.m_BoxType == 4 || quaraNex.m_BoxType == 5)
            {
                quaraNex.DropdownArrow.Visibility = Visibility.Visible;
                // Very constrained padding for compact boxes with arrow
                quaraNex.innerTextBox.Padding = new Thickness(12, 4, 24, 4); // Minimal left, space for arrow
            }
            else
            {
                quaraNex.DropdownArrow.Visibility = Visibility.Collapsed;
                quaraNex.innerTextBox.Padding = new Thickness(12, 4, 12, 4); // Balanced padding
            }
            
            // The instance hook runs last, after the field, max length, arrow and padding are
            // already updated.
            quaraNex.OnBoxTypeChanged();
        }

        private static void OnPasswordCharChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = d as QuaraNex;
            if (quaraNex != null)
            {
                quaraNex.m_PasswordChar = (char)e.NewValue;
                if (quaraNex.m_PasswordChar != '\0')
                {
                    // The binding on the inner Text is removed before masking, so the mask string
                    // written next cannot flow out through that binding.
                    BindingOperations.ClearBinding(quaraNex.innerTextBox, TextBox.TextProperty);
                    // Whatever is already typed becomes the real password, and the box is redrawn
                    // as the same number of mask characters.
                    string currentText = quaraNex.innerTextBox.Text ?? "";
                    quaraNex.m_RealPassword = currentText;
                    quaraNex.m_IsUpdatingPassword = true;
                    quaraNex.innerTextBox.Text = new string(quaraNex.m_PasswordChar, currentText.Length);
                    // The caret is moved to the end, because replacing the text would otherwise
                    // reset it.
                    quaraNex.innerTextBox.CaretIndex = currentText.Length;
                    quaraNex.m_IsUpdatingPassword = false;
                }
            }
        }

        private static void OnIsPasswordChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = d as QuaraNex;
            // Only a true value acts: it forces a plain text box with '*' as the mask. Setting
            // IsPassword back to false changes nothing.
            if (quaraNex != null && (bool)e.NewValue)
            {
                quaraNex.BoxType = 0;
                quaraNex.PasswordChar = '*';
            }
        }
        /// <summary>
        /// Handler for BoolVal DependencyProperty changes.
        /// </summary>
        private static void OnBoolValChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            
            // BoolVal is ignored unless BoxType is 6. The box then shows "Y" or "N".
            if (quaraNex.m_BoxType == 6)
            {
                quaraNex.m_BoolVal = (bool)e.NewValue;
                quaraNex.OnBoolValChanged();
                quaraNex.innerTextBox.Text = quaraNex.m_BoolVal ? "Y" : "N";
            }
        }

        /// <summary>
        /// Handler for DoubleVal DependencyProperty changes.
        /// </summary>
        private static void OnDoubleValChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;
            
            // The rounding happens before the zero test, so a value like 0.0004 with MaxDecimal 3
            // becomes 0. The field is updated for every box type, but the text only for type 1.
            double newVal = Math.Round((double)e.NewValue, quaraNex.m_MaxDecimal);
            quaraNex.m_DoubleVal = IfZero(newVal) ? 0 : newVal;
            
            if (quaraNex.m_BoxType == 1)
            {
                if (quaraNex.m_FormatWithoutZero)
                {
                    quaraNex.innerTextBox.Text = FormatNumWithoutZeros(quaraNex.m_DoubleVal, quaraNex.m_MaxChar, quaraNex.m_MaxDecimal, !quaraNex.m_SkipCurrencySeparator);
                }
                else
                {
                    quaraNex.innerTextBox.Text = FormatNum(quaraNex.m_DoubleVal, quaraNex.m_MaxChar, quaraNex.m_MaxDecimal, !quaraNex.m_SkipCurrencySeparator);
                }
            }
        }

        /// <summary>
        /// Handler for DateVal DependencyProperty changes.
        /// </summary>
        private static void OnDateValChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var quaraNex = (QuaraNex)d;

            // DateVal is stored for every box type, but it is displayed only for type 2.
            quaraNex.m_DateVal = (DateTime)e.NewValue;
            
            if (quaraNex.m_BoxType == 2)
            {
                // A zero date is shown as an empty box rather than a formatted date.
                if (IfZeroDate(quaraNex.m_DateVal))
                {
                    quaraNex.innerTextBox.Text = "";
                    return;
                }
                quaraNex.innerTextBox.Text = FormatDate(quaraNex.m_DateVal, true, quaraNex.m_DateType);
            }
        }
        #endregion
    }
}
