using Microsoft.Win32;
using Presentation.Services;
using System;
using System.IO;

namespace Presentation.Helpers
{
    /// <summary>
    /// Shared browse-and-attach logic used by the Attribute, Customer and Product image
    /// popups.
    /// </summary>
    public static class ImageBrowseHelper
    {
        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes, described to users as MAX_FILE_SIZE_DISPLAY; the two
        /// must change together.
        /// </summary>
        public const long MAX_FILE_SIZE_BYTES = 5L * 1024 * 1024;
        public const string MAX_FILE_SIZE_DISPLAY = "5 MB";

        /// <summary>
        /// Opens a file dialog, validates the choice and copies the image into the folder.
        ///
        /// Returns true if the caller should record `savedFilePath` as the entity's
        /// ImagePath, false if nothing was picked or any check failed. On false the user has
        /// already been shown a specific message where there is one; callers must not show
        /// their own.
        /// </summary>
        public static bool TryBrowseAndAttach(
            string destFolderPath,
            string targetNameBase,
            string configHint,
            string entityLabel,
            out string savedFilePath)
        {
            savedFilePath = null;

            if (string.IsNullOrWhiteSpace(destFolderPath))
            {
                PopupService.Instance.ShowError(
                    "Folder Not Configured",
                    "Image folder is not configured. Set the folder in " + configHint + ".");
                return false;
            }

            if (!Directory.Exists(destFolderPath))
            {
                PopupService.Instance.ShowError(
                    "Folder Not Found",
                    "specified folder \"" + destFolderPath + "\" does not exist. Configure the Folder.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(targetNameBase))
            {
                PopupService.Instance.ShowError("Missing Name", "Enter " + entityLabel + " before attaching an image.");
                return false;
            }

            var dlg = new OpenFileDialog
            {
                Title = "Select an image or PDF",
                Filter = "Image and PDF (*.jpg;*.jpeg;*.png;*.bmp;*.pdf)|*.jpg;*.jpeg;*.png;*.bmp;*.pdf" +
                         "|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG (*.png)|*.png|Bitmap (*.bmp)|*.bmp|PDF (*.pdf)|*.pdf"
            };

            // Cancelling the dialog returns false with no message, matching the contract above.
            if (dlg.ShowDialog() != true) return false;

            var sourcePath = dlg.FileName;

            // PDFs and decodable images pass; a corrupt bitmap is refused before anything is
            // copied.
            if (!ImageLoader.isReadableImageFile(sourcePath))
            {
                PopupService.Instance.ShowError("Invalid Image", ImageLoader.ImageNotReadableMessage);
                return false;
            }

            if (new FileInfo(sourcePath).Length > MAX_FILE_SIZE_BYTES)
            {
                PopupService.Instance.ShowError("File Too Large", "The selected file exceeds the " + MAX_FILE_SIZE_DISPLAY + " limit.");
                return false;
            }

            var extension = Path.GetExtension(sourcePath);
            // The file is named after the entity, not the chosen file, so reattaching replaces the
            // previous file with the same extension.
            var safeBaseName = Controller.Helpers.ImageHelper.removeSpecialCharsForImage(targetNameBase.Trim());

            if (string.IsNullOrWhiteSpace(safeBaseName))
            {
                PopupService.Instance.ShowError("Invalid Name", "The " + entityLabel + " has no valid characters after removing the reserved filename characters.");
                return false;
            }

            // A different extension yields a second file beside the old one rather than replacing
            // it.
            var destPath = Path.Combine(destFolderPath, safeBaseName + extension);

            try
            {
                // overwrite: true replaces an earlier attachment of the same name; copy errors
                // such as a locked target are shown and return false.
                File.Copy(sourcePath, destPath, overwrite: true);
                savedFilePath = destPath;
                return true;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could Not Copy Image", "Copy failed: " + ex.Message);
                return false;
            }
        }
    }
}
