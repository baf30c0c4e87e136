/*
 * A WPF window that previews an image file from disk. The constructor builds a view model whose
 * CloseAction closes this window. The caller then passes a path to setImagePath, which stores it
 * on the view model and decodes the file into PreviewImage. Dragging the title bar moves the
 * window, and the close button shuts it. Load failures are shown through the popup service instead
 * of being thrown to the caller.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Presentation.ViewModels;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmShowImage.xaml
    /// </summary>
    public partial class FrmShowImage : Window
    {
        private FrmShowImageViewModel vm;

        public FrmShowImage()
        {
            InitializeComponent();
            
            vm = new FrmShowImageViewModel();
            vm.CloseAction = () => this.Close();
            
            this.DataContext = vm;
        }

        public void setImagePath(string imagePath)
        {
            vm.ImagePath = imagePath;
            loadImage(imagePath);
        }

        private void loadImage(string imagePath)
        {
            try
            {
                // A blank path, or one with no file behind it, leaves the previous Source as it
                // was and shows no error.
                if (!string.IsNullOrWhiteSpace(imagePath) && File.Exists(imagePath))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(imagePath, UriKind.Absolute);
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // while the image is shown. IgnoreImageCache forces a fresh decode when a path
                    // shown before has changed on disk.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmap.EndInit();
                    
                    this.PreviewImage.Source = bitmap;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Load Image !", ImageLoader.getFriendlyImageErrorMessage(ex), null);
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single click starts a drag, so a double-click on the title bar does not move
            // the window.
            if (e.ClickCount == 1)
                this.DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
