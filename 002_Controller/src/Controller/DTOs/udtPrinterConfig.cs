/*
 * Holds one printer setup in private fields: name and type, colours, font and character sizes,
 * margins and a pre-printed flag.
 */
namespace Controller.DTOs
{
    public class udtPrinterConfig
    {
        private int _bckClr;
        /// <summary>
        /// _bookedClr is text, while _bckClr and _fgClr are ints.
        /// </summary>
        private string _bookedClr;
        private double _chrHeight;
        private int _compressMode;
        private int _condensed;
        private int _fgClr;
        private int _font;
        private double _fontCPI;
        private double _leftMargin;
        private double _linesPerInch;
        private bool _prePrinted;
        private string _printerName;
        private string _texture;
        private int _topMargin;
        private int _printerType;

    }
}
