/*
 * Carries one master resolution as public fields: a numeric type, whether to map to an existing
 * name, and optional account, unit or item DTOs.
 */
using System;

namespace Controller.OCR
{
    using Controller.DTOs;

    public class OcrMasterResolutionDTO
    {
        public int MasterType;
        public bool MapToExisting;
        public string ExistingMasterName;
        public String OcrName;


        public AccountDTO AccountDto;
        public UnitMastDTO UnitMastDto;
        public ItemDTO ItemDto;

    }
}
