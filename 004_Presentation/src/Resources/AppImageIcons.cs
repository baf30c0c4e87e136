/*
 * Loads a fixed set of icon images once, when the class is first used, into static read-only
 * fields. Each field gets its value from SafeLoad, which wraps ImageLoader.LoadImage and turns any
 * exception into null. A missing or broken asset therefore leaves that one field null instead of
 * failing the whole type initializer, so code that uses these icons has to cope with null.
 */
using Presentation.Helpers;
using System.Windows.Media;

namespace Presentation.Resources
{
    public static class AppImageIcons
    {
        /// <summary>
        /// Safe loader. Returns null if the image cannot be loaded instead of throwing.
        /// </summary>
        private static ImageSource SafeLoad(string path)
        {
            try
            {
                // The bare catch takes any exception type, so a bad path and a decoding error both
                // end up as null.
                return ImageLoader.LoadImage(path);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Static initializers run in textual order, and because SafeLoad catches every exception,
        /// one failed icon does not stop the ones after it from loading.
        /// </summary>
        public static readonly ImageSource PrintPreview = SafeLoad("Assets/Icons/Black_Color_Icons/printer.png");
        public static readonly ImageSource Duplicate    = SafeLoad("Assets/Icons/Black_Color_Icons/copy.png");
        /// <summary>
        /// FileDown and FileText load the same asset path, so swapping the file changes both icons.
        /// </summary>
        public static readonly ImageSource FileDown     = SafeLoad("Assets/Icons/Black_Color_Icons/file-text.png");
        public static readonly ImageSource rotateCcw    = SafeLoad("Assets/Icons/Black_Color_Icons/rotate-ccw.png");
        public static readonly ImageSource Truck        = SafeLoad("Assets/Icons/Black_Color_Icons/truck.png");
        public static readonly ImageSource Cancel       = SafeLoad("Assets/Icons/Black_Color_Icons/x.png");
        public static readonly ImageSource Delete       = SafeLoad("Assets/Icons/Black_Color_Icons/trash.png");
        public static readonly ImageSource Filter       = SafeLoad("Assets/Icons/Black_Color_Icons/filter.png");
        public static readonly ImageSource Send         = SafeLoad("Assets/Icons/Black_Color_Icons/send.png");
        public static readonly ImageSource MoreVertical = SafeLoad("Assets/Icons/Black_Color_Icons/more-vertical.png");
        public static readonly ImageSource FileText     = SafeLoad("Assets/Icons/Black_Color_Icons/file-text.png");
        public static readonly ImageSource Clock        = SafeLoad("Assets/Icons/Black_Color_Icons/clock.png");
        public static readonly ImageSource Column3      = SafeLoad("Assets/Icons/Black_Color_Icons/columns-3.png");
    }
}
