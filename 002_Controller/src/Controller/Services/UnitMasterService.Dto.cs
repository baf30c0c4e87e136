using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// The unit master screen (UnitMaster) saves and loads whole UnitMastDTOs. A unit is a master row of type
    /// UNIT_MAST: name, alias and print name in their columns, the GST unit quantity code (UQC) in Text1 and the
    /// UQCs sent with e-invoices and e-way bills in Text2 and Text3.
    /// </summary>
    public partial class UnitMasterService
    {
        /// <summary>
        /// The unit quantity codes of GST (code-description), as GST returns, e-invoices and e-way bills take them.
        /// </summary>
        private static readonly string[] GstUqcs =
        {
            "BAG-BAGS", "BAL-BALE", "BDL-BUNDLES", "BKL-BUCKLES", "BOU-BILLION OF UNITS", "BOX-BOX", "BTL-BOTTLES",
            "BUN-BUNCHES", "CAN-CANS", "CBM-CUBIC METERS", "CCM-CUBIC CENTIMETERS", "CMS-CENTIMETERS", "CTN-CARTONS",
            "DOZ-DOZENS", "DRM-DRUMS", "GGK-GREAT GROSS", "GMS-GRAMMES", "GRS-GROSS", "GYD-GROSS YARDS",
            "KGS-KILOGRAMS", "KLR-KILOLITRE", "KME-KILOMETRE", "LTR-LITRES", "MLT-MILILITRE", "MTR-METERS",
            "MTS-METRIC TON", "NOS-NUMBERS", "OTH-OTHERS", "PAC-PACKS", "PCS-PIECES", "PRS-PAIRS", "QTL-QUINTAL",
            "ROL-ROLLS", "SET-SETS", "SQF-SQUARE FEET", "SQM-SQUARE METERS", "SQY-SQUARE YARDS", "TBS-TABLETS",
            "TGM-TEN GROSS", "THD-THOUSANDS", "TON-TONNES", "TUB-TUBES", "UGS-US GALLONS", "UNT-UNITS", "YDS-YARDS"
        };

        public List<string> getUqcList() => new List<string>(GstUqcs);

        public List<string> getUQCList4EInvoice() => new List<string>(GstUqcs);

        public List<string> getUQCList4EWayBill() => new List<string>(GstUqcs);

        /// <summary>Adds the unit; false with the reason in errorMessage when the repository refuses it.</summary>
        public bool createUnitMaster(UnitMastDTO dto, ref string errorMessage)
            => unitMastRepository.createUnitMaster(toEntity(dto), ref errorMessage);

        /// <summary>Replaces the unit named oldName with the DTO's values.</summary>
        public bool modifyUnitMaster(string oldName, UnitMastDTO dto, ref string errorMessage)
            => unitMastRepository.modifyUnitMaster(oldName, toEntity(dto), ref errorMessage);

        /// <summary>The unit of the name, or null when there is none.</summary>
        public UnitMastDTO getUnitMasterByName(string unitName)
        {
            string json = unitMastRepository.getUnitMasterByName(unitName);
            var m = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Master1Entity>(json);
            if (m == null) return null;
            return new UnitMastDTO
            {
                Code = m.Code,
                MasterType = m.MasterType,
                Name = m.Name,
                Alias = m.Alias,
                PrintName = m.PrintName,
                UQC = m.Text1,
                UQCEInvoice = m.Text2,
                UQCEWayBill = m.Text3
            };
        }

        private static Master1Entity toEntity(UnitMastDTO dto) => new Master1Entity
        {
            Code = dto.Code,
            MasterType = MasterConstants.UNIT_MAST,
            Name = dto.Name,
            Alias = dto.Alias,
            PrintName = string.IsNullOrEmpty(dto.PrintName) ? dto.Name : dto.PrintName,
            Text1 = dto.UQC,
            Text2 = dto.UQCEInvoice,
            Text3 = dto.UQCEWayBill
        };
    }
}
