/*
 * Carries the result of an images-and-notes options dialog. Saved is fixed when the object is
 * built, and the settable properties hold the chosen image and notes settings for item masters and
 * inventory vouchers.
 */
using System;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Event args carrying images/notes options results.
    /// </summary>
    public class OptionsImagesNotesResultEventArgs : EventArgs
    {
        /// <summary>
        /// Has no setter, so a handler can read but never change whether the options were saved.
        /// </summary>
        public bool Saved { get; }

        public bool MaintainImageItemMaster         { get; set; }
        public string ImageFolder                    { get; set; }
        public bool SaveItemMasterImageDB            { get; set; }
        public bool SaveItemMasterImageGoogleDrive   { get; set; }
        public bool MaintainNotesItemMaster          { get; set; }
        /// <summary>
        /// Kept as text, so any parsing of the per-line character limit is up to whoever reads
        /// these args.
        /// </summary>
        public string MaxCharOneLineItem             { get; set; }
        public bool ShowItemNotesDataEntry           { get; set; }

        public bool MaintainImageInventoryVouchers     { get; set; }
        public bool SaveInventoryVouchersImageDB       { get; set; }
        public bool SaveInventoryVouchersImageGoogleDrive { get; set; }
        public bool MaintainNotesInventoryVouchers      { get; set; }
        public string MaxCharOneLineVouchers             { get; set; }

        public OptionsImagesNotesResultEventArgs(bool saved) => Saved = saved;
    }
}
