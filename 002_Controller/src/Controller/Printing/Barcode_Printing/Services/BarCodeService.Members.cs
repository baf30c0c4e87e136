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
        public List<BCItemDetDTO> getItemList() => Repo.getItemList();
        public bool isAnyItemExists() => Repo.isAnyItemExists();
    }
}
