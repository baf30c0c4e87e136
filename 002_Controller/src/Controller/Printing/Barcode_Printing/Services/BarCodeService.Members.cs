using System.Collections.Generic;
using Controller.Printing.Barcode_Printing.Interfaces;
using Controller.Printing.DTOs;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Printing.Barcode_Printing.Services
{
    /// <summary>
    /// Barcode label formats and the items to label, through the barcode repository registered
    /// in ServiceRegistry (looked up on first use).
    /// </summary>
    public partial class BarCodeService
    {
        private IBarCodeRepository repository;

        public BarCodeService()
        {
        }

        public BarCodeService(IBarCodeRepository repository)
        {
            this.repository = repository;
        }

        private IBarCodeRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IBarCodeRepository>());

        public Domain.DTOs.BCPrintFormatDTO loadFormat(string layoutName) => toFormatDto(Repo.loadFormat(layoutName));
        public void deleteFormat(string layoutName) => Repo.deleteFormat(layoutName);
        public List<string> getAllFormatNames() => Repo.getAllFormatNames();
        public BCDataDTO getBCDataForCode(int codeType, string code) => Repo.getBCDataForCode(codeType, code);

        /// <summary>The saved values of a barcode structure screen by field name; empty when none is saved.</summary>
        public Dictionary<string, string> loadStructure(string name)
        {
            string json = Repo.loadBarcodeStructure(name);
            return (string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json)) ?? new Dictionary<string, string>();
        }

        public void saveStructure(string name, Dictionary<string, string> values)
            => Repo.saveBarcodeStructure(name, Newtonsoft.Json.JsonConvert.SerializeObject(values ?? new Dictionary<string, string>()));
        /// <summary>The saved number-encoding codes: digits 0-9, then the decimal point (11 entries, blank when unset).</summary>
        public List<string> loadEncodingCodes()
        {
            string json = Repo.loadEncodingCodes();
            var codes = (string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(json)) ?? new List<string>();
            while (codes.Count < 11) codes.Add("");
            return codes;
        }

        public void saveEncodingCodes(List<string> codes)
            => Repo.saveEncodingCodes(Newtonsoft.Json.JsonConvert.SerializeObject(codes ?? new List<string>()));
        public List<BCItemDetDTO> getItemList() => Repo.getItemList();
        public bool isAnyItemExists() => Repo.isAnyItemExists();
    }
}
