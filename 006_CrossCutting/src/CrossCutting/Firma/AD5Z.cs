/*
 * Declares delegate types for System.Drawing work: creating bitmaps and Graphics, filling and
 * drawing, colour-matrix image attributes, loading images, and getting formats or colours. A
 * leading object parameter receives the Graphics, bitmap, attributes or other object the call acts
 * on.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace CrossCutting.Firma
{
    internal delegate Bitmap BitmapFactory(int width, int height, PixelFormat format);
    internal delegate void ColorSetter(object instance, Color color);
    /// <summary>
    /// A ColorMatrix is 5x5. The ColorMatrixFlag and ColorAdjustType arguments choose which
    /// colours, such as grays, and which kind of drawing, such as bitmaps or brushes, the matrix
    /// affects.
    /// </summary>
    internal delegate void ColorMatrixSetter(object attributes, ColorMatrix matrix, ColorMatrixFlag flags, ColorAdjustType type);
    internal delegate void RectangleFiller(object graphics, Brush brush, int x, int y, int width, int height);
    internal delegate void ImageAttributesDrawer(object graphics, Image image, Rectangle destination, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes);
    internal delegate Image ImageLoader(string path);
    /// <summary>
    /// With Bitmap.UnlockBits, the BitmapData must come from LockBits on the same bitmap.
    /// </summary>
    internal delegate void BitsUnlocker(object bitmap, BitmapData data);
    internal delegate void ImageDrawer(object graphics, Image image, int x, int y, int width, int height);
    internal delegate ImageFormat ImageFormatGetter();
    internal delegate Graphics GraphicsFromImage(Image image);
    internal delegate Color ColorGetter1();
    internal delegate Color ColorGetter2();
    internal delegate void SmoothingModeSetter(object graphics, System.Drawing.Drawing2D.SmoothingMode mode);
    /// <summary>
    /// The Rectangle is passed by ref because a struct constructor called with an explicit receiver
    /// writes into the caller's storage.
    /// </summary>
    internal delegate void RectangleInitializer(ref Rectangle rectangle, int x, int y, int width, int height);
    internal delegate ImageAttributes ImageAttributesFactory();
}
