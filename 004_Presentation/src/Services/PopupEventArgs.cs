/*
 * Carry data for PopupService events: the page to show as a popup, and the text and display flags
 * for the busy overlay.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Services
{
    /// <summary>Event data carrying a popup page.</summary>
    public class PopupEventArgs : EventArgs
    {
        public Page PopupPage { get; }
        public PopupEventArgs(Page popupPage) => PopupPage = popupPage;
    }

    /// <summary>Event data for the busy overlay.</summary>
    public class BusyOverlayEventArgs : EventArgs
    {
        public string Message { get; }
        public string StatusMessage { get; }
        public bool ShowProgressBar { get; }
        public bool ShowCard { get; }
        /// <summary>
        /// PopupService.UpdateBusyOverlayStatus sends a null message with both flags false to
        /// change only the status text.
        /// </summary>
        public BusyOverlayEventArgs(string message, string statusMessage = "", bool showProgressBar = false, bool showCard = false)
        {
            Message = message;
            StatusMessage = statusMessage;
            ShowProgressBar = showProgressBar;
            ShowCard = showCard;
        }
    }
}
