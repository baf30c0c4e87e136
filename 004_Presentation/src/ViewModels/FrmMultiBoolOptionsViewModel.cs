/*
 * Backs an options dialog that shows a list of captioned values, each edited either as a checkbox
 * or as text. Initialize builds one MultiBoolOptionItem per caption and picks the input type from
 * the runtime type of the matching value. GetValues reads the rows back in the same order. The OK
 * and back commands both only raise CloseRequested, so collecting the values is up to the
 * subscriber.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One editable row. InputType decides whether BoolValue or StringValue is the live value, and
    /// GetValues reads only that one.
    /// </summary>
    public class MultiBoolOptionItem : ViewModelBase
    {
        private string _caption;
        private OptionInputType _inputType;
        private bool _boolValue;
        private string _stringValue;

        public string Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }
        public OptionInputType InputType
        {
            get => _inputType;
            set => SetProperty(ref _inputType, value);
        }
        public bool BoolValue
        {
            get => _boolValue;
            set => SetProperty(ref _boolValue, value);
        }
        public string StringValue
        {
            get => _stringValue;
            set => SetProperty(ref _stringValue, value);
        }
    }

    public class FrmMultiBoolOptionsViewModel : ViewModelBase
    {
        private string _title;
        private ObservableCollection<MultiBoolOptionItem> _options;

        /// <summary>
        /// Holds the single top-bar entry built in the constructor. The Title setter writes through
        /// to its first element.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public string Title
        {
            get => _title;
            set
            {
                SetProperty(ref _title, value);
                // The top bar shows its own TitleText, so the title is copied there too. The guard
                // skips this when TopMenu has been set to null or to an empty collection.
                if (TopMenu != null && TopMenu.Count > 0)
                    TopMenu[0].TitleText = value;
            }
        }
        public ObservableCollection<MultiBoolOptionItem> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        public ICommand OkCommand { get; }

        public event EventHandler CloseRequested;

        public FrmMultiBoolOptionsViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Options",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
            Options = new ObservableCollection<MultiBoolOptionItem>();
            OkCommand = new RelayCommand(_ => onOk());
        }

        /// <summary>
        /// Previous rows are cleared first, so calling this again replaces the rows instead of
        /// appending. Null lists leave the dialog empty with only the title set. Captions drive the
        /// row count, so values beyond the last caption are ignored.
        /// </summary>
        public void Initialize(List<string> captions, List<object> values, string title = "Options")
        {
            Title = title;
            Options.Clear();
            if (captions == null || values == null) return;

            for (var i = 0; i < captions.Count; i++)
            {
                // A caption with no matching value gets false and so becomes a checkbox. For
                // example, captions A, B, C with values [true, "x"] give Bool true, Text "x" and
                // Bool false.
                var val = i < values.Count ? values[i] : false;
                var item = new MultiBoolOptionItem { Caption = captions[i] };

                // Only an actual bool becomes a checkbox. Any other value, including a number, is
                // shown as its ToString text, and a null value shows as an empty string.
                if (val is bool b)
                {
                    item.InputType = OptionInputType.Bool;
                    item.BoolValue = b;
                }
                else
                {
                    item.InputType = OptionInputType.Text;
                    item.StringValue = val?.ToString() ?? "";
                }

                Options.Add(item);
            }
        }

        /// <summary>
        /// Boxes each bool and delegates to the object overload, so every row becomes a checkbox.
        /// Captions beyond the values still get false.
        /// </summary>
        public void Initialize(List<string> captions, List<bool> values, string title = "Options")
        {
            var objs = values.ConvertAll(b => (object)b);
            Initialize(captions, objs, title);
        }

        /// <summary>
        /// Returns one entry per row in display order: a boxed bool for checkbox rows and the
        /// string for text rows.
        /// </summary>
        public List<object> GetValues()
        {
            var result = new List<object>();
            foreach (var item in Options)
                result.Add(item.InputType == OptionInputType.Bool ? (object)item.BoolValue : item.StringValue);
            return result;
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// OK and back raise the same event with empty arguments, so the event alone does not tell
        /// a subscriber which one was used.
        /// </summary>
        private void onOk()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
