using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Presentation.Services;
using Presentation.ViewModels.Reports;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl, IStyleConnector
    {
        private void EndInitialLoad()
        {
            _isInitialLoad = false;
        }

        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            private IntPtr _handle;
            public Win32Window(IntPtr handle) { _handle = handle; }
            public IntPtr Handle { get { return _handle; } }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((Button)target).Click += DatePillButton_Click;
                    break;
                case 2:
                    ((TextBox)target).PreviewKeyDown += TextBox_PreviewKeyDown;
                    break;
                case 3:
                    ((TextBox)target).PreviewKeyDown += TextBox_PreviewKeyDown;
                    break;
                case 4:
                    ((Button)target).Click += FilePathBrowse_Click;
                    break;
                case 5:
                    ((TextBox)target).GotKeyboardFocus += NumericTextBox_GotKeyboardFocus;
                    ((TextBox)target).PreviewKeyDown += TextBox_PreviewKeyDown;
                    ((TextBox)target).PreviewMouseLeftButtonDown += NumericTextBox_PreviewMouseLeftButtonDown;
                    ((TextBox)target).PreviewTextInput += NumericTextBox_PreviewTextInput;
                    break;
                case 6:
                    ((CheckBox)target).Click += CheckBox_Click;
                    ((CheckBox)target).PreviewKeyDown += CheckBox_PreviewKeyDown;
                    break;
                case 7:
                    ((ComboBox)target).SelectionChanged += Dropdown_SelectionChanged;
                    break;
                case 8:
                    ((Button)target).Click += SlabPicker_Click;
                    break;
                case 9:
                    ((Button)target).Click += BrowseButton_Click;
                    break;
                case 10:
                    ((TextBox)target).PreviewKeyDown += TextBox_PreviewKeyDown;
                    ((TextBox)target).PreviewTextInput += ChoiceTextBox_PreviewTextInput;
                    break;
            }
        }
    }
}
