/*
 * Declares the JSON serializer settings, the nested result and lookup types, and the static caches
 * shared by the partial BarCodeService class. The settings keep runtime type names in the JSON and
 * do not throw on member errors.
 */
using Controller.Printing.Barcode_Printing.Interfaces;
using Controller.Printing.DTOs;
using Domain.DTOs;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using static System.Net.Mime.MediaTypeNames;

namespace Controller.Printing.Barcode_Printing.Services
{
    public partial class BarCodeService
    {
        /// <summary>
        /// Auto writes a $type name whenever a value's runtime type differs from its declared type,
        /// so derived format objects are read back as their own type. The error handler is also
        /// called on errors while writing, not only while reading.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
            Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) =>
            {
                args.ErrorContext.Handled = true; // Ignore deserialization errors
            }
        };

        /// <summary>
        /// Bundles the printer command text with the general format and the list of box formats.
        /// </summary>
        public class LabelGenerationResult
        {
            public string TPLCommand { get; set; }
            public BCPrintFormatDTO General {  get; set; }
            public List<BCPrintFormatDTO> Boxes { get; set; }

        }


        private class FormatSlot
        {
            public int ManufacturerId { get; set; }
            public BCPrintFormatDTO printFormatDTO { get; set; }
        }


        /// <summary>
        /// An immutable struct: all fields are readonly and set only in the constructor, so a copy
        /// stored in the array or the dictionaries cannot be changed in place.
        /// </summary>
        private struct CachedItem
        {
            public readonly string _printerLanguage;
            public readonly int RowIndex;
            public readonly int ColumnIndex;

            public CachedItem(string printerLanguage, int rowIndex, int columnIndex)
            {
                _printerLanguage = printerLanguage;
                RowIndex = rowIndex;
                ColumnIndex = columnIndex;
            }
        }

        private const int BarcodePrintFormat_Id = 1;
        const bool BoolPrintNonZerUser = false;
        /// <summary>
        /// It is static readonly with no initialiser, so only a static constructor of this class
        /// can assign it; until then it is null. The two dictionaries below are not readonly and
        /// also start as null.
        /// </summary>
        private static readonly CachedItem[] CachedItems;
        private static Dictionary<int, CachedItem> CachedItemsById;
        private static Dictionary<string, CachedItem> CachedItemsByName;

    }
}
