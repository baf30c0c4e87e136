using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Presentation.Services;
using Point = System.Windows.Point;

namespace Presentation.Controls
{
    public partial class ButtonControl : UserControl
    {
        // Command that runs when the user presses the main button.
        // This is the dependency property that allows command binding in XAML.
        //
        // It is marked readonly because property identifiers should not change
        // after creation.
        public static readonly DependencyProperty MainCommandProperty =
            DependencyProperty.Register(
                nameof(MainCommand),
                typeof(ICommand),
                typeof(ButtonControl),
                new PropertyMetadata(null, OnMainCommandChanged));

        // Public property that automatically syncs with MainCommandProperty.
        // This is what allows:
        //
        // MainCommand="{Binding SomeCommand}"
        //
        // in XAML and access via code.
        public ICommand MainCommand
        {
            get => (ICommand)GetValue(MainCommandProperty);
            set => SetValue(MainCommandProperty, value);
        }

        // Text displayed in the main part of the control.
        //
        // Registered as a DependencyProperty so it supports:
        // - XAML bindings
        // - style triggers
        // - data templates
        // - animations
        // - change notification
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(
                nameof(ButtonText),
                typeof(string),
                typeof(ButtonControl),
                new PropertyMetadata(
                    "Button",
                    OnButtonTextOrAccessKeyChanged));

        // Wrapper exposing the dependency property as a normal CLR property.
        //
        // This makes the property easier to use from code-behind and XAML
        // while still benefiting from WPF dependency-property behavior.
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// Zero-based index of the character in ButtonText that is the mnemonic access key.
        /// Use -1 (default) for no underline.
        /// </summary>
        public static readonly DependencyProperty AccessKeyIndexProperty =
            DependencyProperty.Register(
                nameof(AccessKeyIndex),
                typeof(int),
                typeof(ButtonControl),
                new PropertyMetadata(-1, OnButtonTextOrAccessKeyChanged));

        public int AccessKeyIndex
        {
            get => (int)GetValue(AccessKeyIndexProperty);
            set => SetValue(AccessKeyIndexProperty, value);
        }

        /// <summary>
        /// ButtonText and AccessKeyIndex share this callback because either one changes how the
        /// text is split into runs.
        /// </summary>
        private static void OnButtonTextOrAccessKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ButtonControl)?.updateButtonTextDisplay();
        }

        /// <summary>
        /// Rebuilds the button's TextBlock content when ButtonText or AccessKeyIndex changes.
        /// Applies an underline to the character at AccessKeyIndex when valid.
        /// </summary>
        private void updateButtonTextDisplay()
        {
            // Property callbacks can run before InitializeComponent has assigned the named
            // elements. In that case there is nothing to rebuild yet.
            if (ButtonTextBlock == null) return;

            int keyIndex = AccessKeyIndex;
            string buttonText = ButtonText ?? string.Empty;
            // Only an index inside [0, ButtonText.Length) underlines a character. With -1, a negative
            // value or one past the end, the XAML binding shows the text if it is still in place;
            // otherwise the text is shown as a single plain run.
            if (keyIndex < 0 || keyIndex >= buttonText.Length)
            {
                if (!BindingOperations.IsDataBound(ButtonTextBlock, TextBlock.TextProperty))
                {
                    ButtonTextBlock.Inlines.Clear();
                    ButtonTextBlock.Inlines.Add(new Run(buttonText));
                }
                return;
            }

            // Text and Inlines are two views of the same content, so the XAML Text binding is
            // cleared first. After this the runs built below are the only content of the
            // TextBlock.
            ButtonTextBlock.ClearValue(TextBlock.TextProperty);
            ButtonTextBlock.Inlines.Clear();

            // With an index of 0 there is no prefix. "Save" with index 0 gives an underlined "S"
            // followed by "ave".
            if (keyIndex > 0)
            {
                string prefix = buttonText.Substring(0, keyIndex);
                ButtonTextBlock.Inlines.Add(new Run(prefix));
            }

            // Exactly one character is underlined. With "Open" and index 2 the runs are "Op", an
            // underlined "e", then "n".
            string keyChar = buttonText.Substring(keyIndex, 1);
            ButtonTextBlock.Inlines.Add(new Run(keyChar)
            {
                TextDecorations = System.Windows.TextDecorations.Underline
            });

            // When the key is the last character, no suffix run is added. "Save" with index 3
            // gives "Sav" and an underlined "e".
            if (keyIndex + 1 < buttonText.Length)
            {
                string suffix = buttonText.Substring(keyIndex + 1);
                ButtonTextBlock.Inlines.Add(new Run(suffix));
            }
        }

        // Enumerable of button items displayed inside the attached context menu.
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(
                nameof(Items),
                typeof(IEnumerable<ButtonItem>),
                typeof(ButtonControl),
                new PropertyMetadata(null, OnItemsChanged));

        // Wrapper property making ItemsProperty easier to use in XAML/code.
        public IEnumerable<ButtonItem> Items
        {
            get => (IEnumerable<ButtonItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        // Read-only flag computed when Items changes.
        // True when at least one item exists.
        public static readonly DependencyProperty HasItemsProperty =
            DependencyProperty.Register(
                nameof(HasItems),
                typeof(bool),
                typeof(ButtonControl),
                new PropertyMetadata(false));

        // Updates HasItems whenever Items changes.
        // HasItems is used later to determine whether the arrow area
        // should appear.
        private static void OnItemsChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The direct cast assumes this callback is only registered on ButtonControl.
            var control = (ButtonControl)d;

            // Check whether the new collection contains any items.
            var items = e.NewValue as IEnumerable<ButtonItem>;
            // HasItems is only recomputed when the Items reference is replaced. Adding items to or
            // removing items from the same collection does not change it. Any() enumerates the
            // sequence once.
            control.HasItems = items != null && items.Any();
        }

        // Public property exposing HasItems.
        //
        // The setter is private because the value is meant to be computed
        // internally from Items rather than manually assigned by consumers.
        public bool HasItems
        {
            get => (bool)GetValue(HasItemsProperty);
            private set => SetValue(HasItemsProperty, value);
        }

        // Path to arrow icon image displayed in the expansion area.
        public static readonly DependencyProperty ArrowIconPathProperty =
            DependencyProperty.Register(
                nameof(ArrowIconPath),
                typeof(string),
                typeof(ButtonControl),
                // Default arrow image.
                new PropertyMetadata("/Assets/arrow-down.png"));

        // Wrapper exposing arrow image path as CLR property.
        public string ArrowIconPath
        {
            get => (string)GetValue(ArrowIconPathProperty);
            set => SetValue(ArrowIconPathProperty, value);
        }

        // Width of the entire button control.
        //
        // Default is 120 device-independent units.
        public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register(
                nameof(ButtonWidth),
                typeof(double),
                typeof(ButtonControl),
                new PropertyMetadata(120.0));

        // Wrapper exposing ButtonWidthProperty as a CLR property.
        public double ButtonWidth
        {
            get => (double)GetValue(ButtonWidthProperty);
            set => SetValue(ButtonWidthProperty, value);
        }

        // Coerces the effective ButtonHeight value so themes can override a default
        // control height without changing per-command XAML customization.
        private static object CoerceButtonHeight(DependencyObject d, object baseValue)
        {
            if (baseValue is double height)
            {
                // Only retarget the historical default value used by most
                // toolbar/command buttons. Explicit non-default sizes are
                // preserved exactly as configured by the caller.
                if (height == 36.0 && ThemeManager.IsDarkMode)
                {
                    return 34.0;
                }
            }

            // Non-double values and every other height pass through unchanged.
            return baseValue;
        }

        // Height of the entire control.
        public static readonly DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register(
                nameof(ButtonHeight),
                typeof(double),
                typeof(ButtonControl),
                new FrameworkPropertyMetadata(36.0, FrameworkPropertyMetadataOptions.None, null, CoerceButtonHeight));

        // Wrapper exposing button height.
        public double ButtonHeight
        {
            get => (double)GetValue(ButtonHeightProperty);
            set => SetValue(ButtonHeightProperty, value);
        }

        // Corner rounding applied to outer button borders.
        public static readonly DependencyProperty ButtonCornerRadiusProperty =
            DependencyProperty.Register(
                nameof(ButtonCornerRadius),
                typeof(CornerRadius),
                typeof(ButtonControl),
                new PropertyMetadata(new CornerRadius(8)));

        // Wrapper exposing the corner radius.
        public CornerRadius ButtonCornerRadius
        {
            get => (CornerRadius)GetValue(ButtonCornerRadiusProperty);
            set => SetValue(ButtonCornerRadiusProperty, value);
        }

        // Background brush of the control.
        // Default is a bright blue tone.
        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register(
                nameof(ButtonBackground),
                typeof(Brush),
                typeof(ButtonControl),
                new PropertyMetadata(
                    new SolidColorBrush(
                        Color.FromRgb(0, 122, 255))));

        // Wrapper exposing button background.
        public Brush ButtonBackground
        {
            get => (Brush)GetValue(ButtonBackgroundProperty);
            set => SetValue(ButtonBackgroundProperty, value);
        }

        // Brush used for the outer button border.
        // Default is transparent.
        public static readonly DependencyProperty ButtonBorderBrushProperty =
            DependencyProperty.Register(
                nameof(ButtonBorderBrush),
                typeof(Brush),
                typeof(ButtonControl),
                new PropertyMetadata(
                    new SolidColorBrush(
                        Colors.Transparent)));

        // Wrapper exposing border brush.
        public Brush ButtonBorderBrush
        {
            get => (Brush)GetValue(ButtonBorderBrushProperty);
            set => SetValue(ButtonBorderBrushProperty, value);
        }

        // Thickness of the outer button border.
        // Default is a 1-device-unit border on all sides.
        public static readonly DependencyProperty ButtonBorderThicknessProperty =
            DependencyProperty.Register(
                nameof(ButtonBorderThickness),
                typeof(Thickness),
                typeof(ButtonControl),
                new PropertyMetadata(
                    new Thickness(1)));

        // Wrapper exposing border thickness.
        public Thickness ButtonBorderThickness
        {
            get => (Thickness)GetValue(ButtonBorderThicknessProperty);
            set => SetValue(ButtonBorderThicknessProperty, value);
        }

        // Text color used for the main button label.
        public static readonly DependencyProperty FontColorProperty =
            DependencyProperty.Register(
                nameof(FontColor),
                typeof(Brush),
                typeof(ButtonControl),
                new PropertyMetadata(
                    new SolidColorBrush(
                        Colors.White)));

        // Wrapper exposing font color.
        public Brush FontColor
        {
            get => (Brush)GetValue(FontColorProperty);
            set => SetValue(FontColorProperty, value);
        }

        // Background used when hovering over sub-areas.
        public static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.Register(
                nameof(HoverBackground),
                typeof(Brush),
                typeof(ButtonControl),
                new PropertyMetadata(
                    new SolidColorBrush(
                        Color.FromRgb(37, 99, 235))));

        // Wrapper exposing hover background.
        public Brush HoverBackground
        {
            get => (Brush)GetValue(HoverBackgroundProperty);
            set => SetValue(HoverBackgroundProperty, value);
        }

        // Color of the divider separating the main area and arrow area.
        public static readonly DependencyProperty DividerColorProperty =
            DependencyProperty.Register(
                nameof(DividerColor),
                typeof(Brush),
                typeof(ButtonControl),
                new PropertyMetadata(
                    new SolidColorBrush(
                        Colors.White)));

        // Wrapper exposing divider color.
        public Brush DividerColor
        {
            get => (Brush)GetValue(DividerColorProperty);
            set => SetValue(DividerColorProperty, value);
        }

        // Determines whether the expansion arrow is visible.
        public static readonly DependencyProperty ShowArrowProperty =
            DependencyProperty.Register(
                nameof(ShowArrow),
                typeof(bool),
                typeof(ButtonControl),
                // Arrow hidden by default.
                new PropertyMetadata(false));

        // Wrapper exposing ShowArrow.
        public bool ShowArrow
        {
            get => (bool)GetValue(ShowArrowProperty);
            set => SetValue(ShowArrowProperty, value);
        }

        // When true, the main button background stays pure white regardless of hover state.
        public static readonly DependencyProperty KeepWhiteBackgroundProperty =
            DependencyProperty.Register(
                nameof(KeepWhiteBackground),
                typeof(bool),
                typeof(ButtonControl),
                new PropertyMetadata(false));

        // Wrapper exposing KeepWhiteBackground.
        public bool KeepWhiteBackground
        {
            get => (bool)GetValue(KeepWhiteBackgroundProperty);
            set => SetValue(KeepWhiteBackgroundProperty, value);
        }

        /// <summary>
        /// Button style preset. Primary (default) is the blue action button;
        /// Secondary applies the ThmSurface / ThmBorderInputHover / ThmBtnSecondaryText look.
        /// </summary>
        public static readonly DependencyProperty ButtonStyleTypeProperty =
            DependencyProperty.Register(
                nameof(ButtonStyleType),
                typeof(ButtonStyleType),
                typeof(ButtonControl),
                new PropertyMetadata(ButtonStyleType.Primary, OnButtonStyleTypeChanged));

        /// <summary>Gets or sets the button style preset.</summary>
        public ButtonStyleType ButtonStyleType
        {
            get => (ButtonStyleType)GetValue(ButtonStyleTypeProperty);
            set => SetValue(ButtonStyleTypeProperty, value);
        }

        /// <summary>
        /// The change callback only runs when the value actually changes. A control left at the
        /// default Primary never calls ApplyButtonStyle and shows the registration defaults.
        /// </summary>
        private static void OnButtonStyleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonControl)d).ApplyButtonStyle((ButtonStyleType)e.NewValue);
        }

        private void ApplyButtonStyle(ButtonStyleType styleType)
        {
            switch (styleType)
            {
                case ButtonStyleType.Secondary:
                    // Resource references follow the themed resources. Switching theme recolours a
                    // Secondary button without calling ApplyButtonStyle again.
                    SetResourceReference(ButtonBackgroundProperty, "ThmSurface");
                    SetResourceReference(ButtonBorderBrushProperty, "ThmBorderInputHover");
                    SetResourceReference(FontColorProperty, "ThmBtnSecondaryText");
                    SetResourceReference(HoverBackgroundProperty, "ThmSurfaceHover");
                    SetResourceReference(DividerColorProperty, "ThmBorderInputHover");
                    break;

                default:
                    // The Primary look replaces any resource references from Secondary with fixed
                    // local brushes. These match the registration defaults, so Primary looks the
                    // same whether it is set explicitly or left as the default.
                    ButtonBackground = new SolidColorBrush(Color.FromRgb(0, 122, 255));
                    ButtonBorderBrush = new SolidColorBrush(Colors.Transparent);
                    FontColor = new SolidColorBrush(Colors.White);
                    HoverBackground = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    DividerColor = new SolidColorBrush(Colors.White);
                    break;
            }
        }

        public ButtonControl()
        {
            InitializeComponent();
            // This keeps the arrow image path non-empty. It only fires if the default has been
            // replaced by an empty or whitespace value before this point.
            if (string.IsNullOrWhiteSpace(ArrowIconPath))
            {
                ArrowIconPath = "/Assets/arrow-down.png";
            }
            // The control must be focusable, otherwise KeyDown never reaches it and Enter or Space
            // do nothing.
            Focusable = true;
            // Removing the focus visual hides the dashed focus rectangle that Focus() in
            // MainArea_Click would otherwise draw.
            FocusVisualStyle = null;
            KeyDown += ButtonControl_KeyDown;
            // ThemeManager's event is static, so it holds a reference to this control until the
            // handler is removed.
            ThemeManager.ThemeChanged += OnThemeChanged_RecoerceHeight;
            // The handler is removed on Unloaded so the static event does not keep unloaded
            // controls alive.
            Unloaded += (s, e) => ThemeManager.ThemeChanged -= OnThemeChanged_RecoerceHeight;
        }

        private void OnThemeChanged_RecoerceHeight(object sender, EventArgs e)
        {
            // Re-running coercion works from the stored base value. Switching dark to light turns
            // 34 back into 36, and switching light to dark turns 36 into 34.
            CoerceValue(ButtonHeightProperty);
        }

        private void ButtonControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Trigger MainCommand on Enter or Space,
            // so the focused control responds to keyboard activation like a native button.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                RaiseEvent(new RoutedEventArgs(ButtonClickEvent, this));
                // The control itself is passed as the parameter here and when clicking. The
                // enabled state in OnMainCommandChanged and OnCanExecuteChanged is computed with a
                // null parameter instead.
                if (MainCommand != null && MainCommand.CanExecute(this))
                {
                    MainCommand.Execute(this);
                    // The key is marked handled only when the command actually ran. Otherwise
                    // Enter or Space keep bubbling to parent elements.
                    e.Handled = true;
                }
            }
        }

        // Main area of button (left click)
        // Event Handler when main area is clicked.
        private void MainArea_Click(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Give the whole control keyboard focus
            Focus();
            RaiseEvent(new RoutedEventArgs(ButtonClickEvent, this));

            // Only execute the command if one is assigned and enabled.
            if (MainCommand != null && MainCommand.CanExecute(this))
            {
                // Clicking when CanExecute is false still gives focus and marks the event handled,
                // but runs nothing.
                MainCommand.Execute(this);
            }

            // Mark event as handled so parent controls do not also process it.
            e.Handled = true;
        }

        // Arrow-only area (left click)
        // Event Handler when ARROW area is clicked.
        private void ArrowButton_LeftClick(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // An empty or null Items sequence opens no menu. Items is enumerated again below, so a
            // sequence that yields different results on each pass can differ between this check
            // and the menu.
            if (Items == null || !Items.Any())
                return;

            // A new menu is built on every click, so it always reflects the current Items, labels
            // and commands.
            var menu = new System.Windows.Controls.ContextMenu();

            foreach (var item in Items)
            {
                // Each MenuItem takes its command and parameter from the ButtonItem. The menu
                // item's enabled state then comes from that command's CanExecute, not from
                // MainCommand.
                menu.Items.Add(new System.Windows.Controls.MenuItem
                {
                    Header = item.Label,
                    Command = item.Command,
                    CommandParameter = item.CommandParameter
                });
            }

            // The menu is placed relative to the whole control, not the arrow area. With Bottom
            // placement it opens below the button's bottom edge.
            menu.PlacementTarget = this;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.IsOpen = true;

            // Marking the preview event handled stops the mouse-down from tunnelling further. This
            // keeps the arrow click from reaching other handlers.
            e.Handled = true;
        }

        // Tactile press feedback: tiny scale-down on mouse-down over
        // the main area — shrinks the whole button instead of just flashing a color/shadow.
        private void MainArea_Press(object sender, MouseButtonEventArgs e)
        {
            // The Grid's RenderTransformOrigin of 0.5,0.5 makes the button shrink toward its
            // centre. A 120 × 36 button becomes about 117.6 × 35.3.
            var scaleAnimation = new DoubleAnimation(
                0.98,
                new Duration(TimeSpan.FromMilliseconds(100)));

            // BeginAnimation replaces any running scale animation and starts from the current
            // value. A quick press right after a release still animates smoothly.
            ButtonScale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, scaleAnimation);
            ButtonScale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, scaleAnimation);
        }

        // Restores scale to 1.0 on mouse-up, with a slightly slower duration for a softer rebound.
        private void MainArea_Release(object sender, MouseButtonEventArgs e)
        {
            var scaleAnimation = new DoubleAnimation(
                1.0,
                new Duration(TimeSpan.FromMilliseconds(200)));

            // Release animates back to exactly 1.0 over 200 ms, twice the 100 ms press, so the
            // rebound is slower than the press.
            ButtonScale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, scaleAnimation);
            ButtonScale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, scaleAnimation);
        }

        // Invoked when the MainCommand dependency property changes.
        //
        // WPF gives access to both the old property value and the new one,
        // allowing subscription/unsubscription from a command object safely.
        private static void OnMainCommandChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = (ButtonControl)d;

            // Remove event handler from the previously assigned command.
            //
            // This prevents memory leaks and stale event subscriptions
            // when commands are replaced dynamically.
            if (e.OldValue is ICommand oldCommand)
                oldCommand.CanExecuteChanged -= control.canExecuteChangedHandler;

            // Subscribe to the new command's CanExecute updates.
            if (e.NewValue is ICommand newCommand)
            {
                // Subscribe so enabled/disabled state can update automatically
                //      when CanExecute() changes later, and set the initial UI state.
                // The handler is kept in a field: a command may hold its subscribers weakly
                // (CommandManager.RequerySuggested), and a handler nobody keeps would be collected.
                control.canExecuteChangedHandler = control.canExecuteChangedHandler ?? control.OnCanExecuteChanged;
                newCommand.CanExecuteChanged += control.canExecuteChangedHandler;
                // CanExecute is evaluated once here to set the initial enabled state. Later
                // changes arrive through CanExecuteChanged.
                control.IsEnabled = newCommand.CanExecute(null);
            }
            else
            {
                // If command removed entirely (set to null),
                // default behavior re-enables control.
                control.IsEnabled = true;
            }
        }

        private EventHandler canExecuteChangedHandler;

        // Invoked whenever command availability changes.
        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            // Update control enabled state.
            if (MainCommand != null)
                IsEnabled = MainCommand.CanExecute(null);
        }
    }

    // Represents a single menu item shown in the control's context menu.
    public class ButtonItem
    {
        // Text displayed in the menu.
        public string Label { get; set; }

        // Command executed when selected.
        public ICommand Command { get; set; }

        // Optional parameter passed to the command.
        public object CommandParameter { get; set; }
    }
}
