/*
 * Models one entry of a top bar menu: the display text and images the view binds to, a popup open
 * flag, and a list of popup rows built through AddMenuItem and AddSeparator. Each setter stores
 * its value and raises PropertyChanged. Caption and AccessKey also notify AccessCaption, because
 * that text is computed from both of them. The click command flips IsPopupOpen. Each row added by
 * AddMenuItem runs its action and then closes the popup, so opening happens on the item click and
 * closing happens on the row click.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class TopBarMenuItemViewModel : INotifyPropertyChanged
    {
        private string caption;
        private string accessKey;
        private ImageSource iconSource;
        private ImageSource hoverIconSource;
        private bool isCompanyName;
        private ImageSource downArrowSource;
        private string captionBold;
        private string captionNormal;
        private string captionSuppNo;
        private ImageSource hoverDownArrowSource;
        private bool showIcon;
        private bool showArrow;
        private bool isFinYr;
        private bool isPopupOpen;
        private bool isSubDet;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes this a no-op while no view has subscribed.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                onPropertyChanged(nameof(Caption));
                // AccessCaption has no setter or field of its own, so bindings learn of its change
                // only through this extra notification. The AccessKey setter does the same.
                onPropertyChanged(nameof(AccessCaption));
            }
        }

        public string AccessKey
        {
            get => accessKey;
            set
            {
                accessKey = value;
                onPropertyChanged(nameof(AccessKey));
                onPropertyChanged(nameof(AccessCaption));
            }
        }

        public string AccessCaption
        {
            get
            {
                // A null or empty caption or key leaves no place for a marker, so Caption comes
                // back as is, null included.
                if (string.IsNullOrEmpty(caption) || string.IsNullOrEmpty(accessKey)) return caption;
                // An underscore is inserted before the first case-insensitive match, which is
                // WPF's access-key marker. For example, Caption "Print" with AccessKey "r" or "R"
                // gives "P_rint". With a key of several letters, the underscore still goes only
                // before the start of the match.
                int atPos = caption.IndexOf(accessKey, StringComparison.OrdinalIgnoreCase);
                // A key that is absent from the caption, such as "x" in "File", also returns the
                // plain text.
                if (atPos < 0) return caption;
                return caption.Substring(0, atPos) + "_" + caption.Substring(atPos);
            }
        }

        public ImageSource IconSource
        {
            get => iconSource;
            set
            {
                iconSource = value;
                onPropertyChanged(nameof(IconSource));
            }
        }

        public ImageSource HoverIconSource
        {
            get => hoverIconSource;
            set
            {
                hoverIconSource = value;
                onPropertyChanged(nameof(HoverIconSource));
            }
        }

        public bool IsCompanyName
        {
            get => isCompanyName;
            set
            {
                isCompanyName = value;
                onPropertyChanged(nameof(IsCompanyName));
            }
        }

        public ImageSource DownArrowSource
        {
            get => downArrowSource;
            set
            {
                downArrowSource = value;
                onPropertyChanged(nameof(DownArrowSource));
            }
        }

        public string CaptionBold
        {
            get => captionBold;
            set
            {
                captionBold = value;
                onPropertyChanged(nameof(CaptionBold));
            }
        }

        public string CaptionNormal
        {
            get => captionNormal;
            set
            {
                captionNormal = value;
                onPropertyChanged(nameof(CaptionNormal));
            }
        }

        public string CaptionSuppNo
        {
            get => captionSuppNo;
            set
            {
                captionSuppNo = value;
                onPropertyChanged(nameof(CaptionSuppNo));
            }
        }

        public ImageSource HoverDownArrowSource
        {
            get => hoverDownArrowSource;
            set
            {
                hoverDownArrowSource = value;
                onPropertyChanged(nameof(HoverDownArrowSource));
            }
        }

        public bool ShowIcon
        {
            get => showIcon;
            set
            {
                showIcon = value;
                onPropertyChanged(nameof(ShowIcon));
            }
        }

        public bool ShowArrow
        {
            get => showArrow;
            set
            {
                showArrow = value;
                onPropertyChanged(nameof(ShowArrow));
            }
        }

        public bool IsFinYr
        {
            get => isFinYr;
            set
            {
                isFinYr = value;
                onPropertyChanged(nameof(IsFinYr));
            }
        }

        public bool IsPopupOpen
        {
            get => isPopupOpen;
            set
            {
                isPopupOpen = value;
                onPropertyChanged(nameof(IsPopupOpen));
            }
        }

        public bool IsSubDet
        {
            get => isSubDet;
            set
            {
                isSubDet = value;
                onPropertyChanged(nameof(IsSubDet));
            }
        }

        public ObservableCollection<PopupItemsViewModel> SubMenuItems { get; set; }
        public ICommand clickCommand { get; set; }
        public ICommand togglePopupCommand { get; set; }

        public TopBarMenuItemViewModel()
        {
            // The collection is created here so that rows can be added right after construction
            // without a null check.
            SubMenuItems = new ObservableCollection<PopupItemsViewModel>();

            clickCommand = new RelayCommand(param =>
            {
                // The click toggles rather than opens, so a second click on the same item closes
                // its popup again.
                IsPopupOpen = !IsPopupOpen;
            });

        }

        public void AddMenuItem(string text, Action action, ImageSource icon = null)
        {
            var item = new PopupItemsViewModel
            {
                Text = text,
                Icon = icon,
                Command = new RelayCommand(param =>
                {
                    // The action may be null, in which case the row only closes the popup.
                    action?.Invoke();
                    // This runs after the action returns, so if the action throws, this line is
                    // not reached and the popup stays open.
                    IsPopupOpen = false;
                })
            };
            SubMenuItems.Add(item);
        }

        public void AddSeparator()
        {
            // A separator row gets no text, icon or command here; only IsSeparator is set on it.
            SubMenuItems.Add(new PopupItemsViewModel { IsSeparator = true });
        }
    }
}
