using ADODB;
using Controller;
using Controller.Interfaces;
using Controller.Printing.Barcode_Printing.Interfaces;
using controller.HelperClasses;
using Domain;
using Domain.Helpers;
using Domain.ViewModels;
using System.Data.Entity;
using Domain.Entities;
using Domain.Extensions;
using Domain.Constants;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain.DTO;
using System.Drawing;

namespace Infrastructure.Repositories.EF
{
    public class BarCodeRepository : IBarCodeRepository
    {
        /// <summary>
        /// One barcode label row; every field starts as an empty string rather than null, so label
        /// formatting can concatenate without null checks.
        /// </summary>
        private class DBItems
        {
            public string ItemCode { get; set; } = "";
            public string VchNo { get; set; } = "";
            public string ItemName { get; set; } = "";
            public string Dept { get; set; } = "";
            public string MeasureUnit { get; set; } = "";
            public string Group { get; set; } = "";
            public string Category { get; set; } = "";
            public string CommonItemName { get; set; } = "";
            public string Unit { get; set; } = "";
            public string Design { get; set; } = "";
            public string Dimension { get; set; } = "";
            public string Color { get; set; } = "";
            /// <summary>
            /// Digit and the other attributes are kept as text even when numeric, so they print as
            /// stored.
            /// </summary>
            public string Digit { get; set; } = "";
            public string Size { get; set; } = "";
            public string ChallanNo { get; set; } = "";
            public string BatchNo { get; set; } = "";
            public string CustomDetails1 { get; set; } = "";
            public string CustomDetails2 { get; set; } = "";
            public string CustomDetails3 { get; set; } = "";
            public string CustomDetails4 { get; set; } = "";
        }
    }
}
