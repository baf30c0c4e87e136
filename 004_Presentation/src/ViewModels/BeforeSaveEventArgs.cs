/*
 * Event arguments with one settable Cancel flag, false until a handler sets it.
 */
using System;

namespace Presentation.ViewModels
{
    public class BeforeSaveEventArgs : EventArgs
    {
        public bool Cancel { get; set; } = false;
    }
}
