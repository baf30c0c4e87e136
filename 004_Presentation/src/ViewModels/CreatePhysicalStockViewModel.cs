/*
 * Holds the text lists behind the physical stock page's four dropdowns, filling each once in the
 * constructor so the page can bind straight to the properties.
 */
namespace Presentation.ViewModels
{
    using Controller.Services;
    using CrossCutting;
    using Data;
    using Presentation.Services;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public partial class CreatePhysicalStockViewModel
    {
        public List<string> SubList { get; set; }
        public List<string> SeriesList { get; set; }
        /// <summary>
        /// Fixed choices; GetWarehouseList puts the same two values back if this property is set to
        /// null or emptied.
        /// </summary>
        public List<string> WarehouseList { get; set; } = new List<string> { "Yes", "No" };
        public List<string> BasisList { get; set; } = new List<string> { "Physical Meaning", "Book" };
        public CreatePhysicalStockViewModel()
        {
            GetSubList();
            GetSeriesList();
            GetWarehouseList();
        }

        /// <summary>
        /// Fetches only while the list is null or empty, so later calls reuse the stored list; an
        /// empty result is fetched again on the next call.
        /// </summary>
        public List<string> GetSubList()
        {
            if (SubList == null || SubList.Count == 0)
            {
                SubList = GetListData("54", new[] { "Material Center Name", "GSTIN/UN ID" });
            }

            return SubList;
        }

        public List<string> GetSeriesList()
        {
            if (SeriesList == null || SeriesList.Count == 0)
            {
                SeriesList = GetListData("106", new[] { "Ref. Physical Stock Voucher Type", "Default" });
            }

            return SeriesList;
        }
        public List<string> GetWarehouseList()
        {
            if (WarehouseList == null || WarehouseList.Count == 0)
            {
                WarehouseList = new List<string> { "Yes", "No" };
            }

            return WarehouseList;
        }

    }
}
