/*
 * Runs a small captcha prompt. It builds a one-item top bar whose back button raises
 * CloseRequested, starts with blank CaptchaText, and exposes refresh and OK commands. The owning
 * view listens to CloseRequested to dismiss itself. Back and a successful OK raise the same event
 * with no payload, so the listener cannot tell them apart from the event alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Views;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class FrmGSTPortalLoginViewModel : ViewModelBase
    {
        private string _captchaText;
        /// <summary>
        /// Holds the raw bytes behind CaptchaImage; the view converts them for display.
        /// </summary>
        private byte[] _captchaImage;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string CaptchaText
        {
            get => _captchaText;
            set => SetProperty(ref _captchaText, value);
        }

        public byte[] CaptchaImage
        {
            get => _captchaImage;
            set => SetProperty(ref _captchaImage, value);
        }

        public ICommand RefreshCaptchaCommand { get; }
        public ICommand OkCommand { get; }

        /// <summary>
        /// Raised with EventArgs.Empty by both the back button and a successful OK.
        /// </summary>
        public event EventHandler CloseRequested;

        public FrmGSTPortalLoginViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = "Specify Captcha",
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(backCommandExecute)
                }
            };

            CaptchaText = "";
            loadCaptchaImage();

            RefreshCaptchaCommand = new RelayCommand(_ => refreshCaptcha());
            // OK is enabled only while CaptchaText holds a non-whitespace character, because
            // canSubmit is passed as the can-execute predicate.
            OkCommand            = new RelayCommand(_ => submitCaptcha(), _ => canSubmit());
        }

        #region Methods
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void loadCaptchaImage()
        {
        }

        /// <summary>
        /// Clears the typed text before loading a new image, so an answer typed for the previous
        /// captcha is not left behind.
        /// </summary>
        private void refreshCaptcha()
        {
            CaptchaText = "";
            loadCaptchaImage();
        }

        private bool canSubmit() => !string.IsNullOrWhiteSpace(CaptchaText);

        private void submitCaptcha()
        {
            // Repeats the canSubmit test because Execute can still be called directly even when
            // the predicate would return false.
            if (string.IsNullOrWhiteSpace(CaptchaText))
                return;

            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
        #endregion Methods
    }
}
