/*
 * Creates and modifies masters of a given master type from XML, with a barcode/QR value passed by
 * reference, and finds one by name.
 */
using System;

namespace Controller.Interfaces
{
    public interface IMCMastRepository
    {
        bool createMCMaster(Int16 codeMstType, string xmlData, ref string barcodeQRValue);
        bool modifyMCMaster(Int16 codeMstType, string code, string xmlData, ref string barcodeQRValue);
        string getMCMasterByName(Int16 codeMstType, string name);
    }
}
