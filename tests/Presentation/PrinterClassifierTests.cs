// Barcode printing picks the direct thermal-label path (BarcodePrintDispatcher) by the printer's name.
using Controller.Printing.Barcode_Printing.Services;
using Xunit;

namespace Tests.Presentation
{
    public class PrinterClassifierTests
    {
        [Fact]
        public void LabelPrinterNamesAreThermal_OfficeAndVirtualPrintersAreNot()
        {
            Assert.True(PrinterClassifier.isThermalLabelPrinter("ZDesigner Zebra ZD220 (ZPL)"));
            Assert.True(PrinterClassifier.isThermalLabelPrinter("TSC TE244 4x2 label"));
            Assert.False(PrinterClassifier.isThermalLabelPrinter("Microsoft Print to PDF"));
            Assert.False(PrinterClassifier.isThermalLabelPrinter("HP LaserJet Office 1020"));
            Assert.False(PrinterClassifier.isThermalLabelPrinter(""));
        }
    }
}
