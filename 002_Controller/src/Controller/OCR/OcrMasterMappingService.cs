/*
 * Declares the private integer constants that the static partial class OcrMasterMappingService
 * reads: thresholds, allowed differences and a cap of 2000 results. Because they are const, each
 * use gets the value at compile time.
 */
using Domain.Entities;

namespace Controller.OCR
{
    using Controller.DTOs;
    using Domain.DTOs;

    public static partial class OcrMasterMappingService
    {

      
        private const int DistributorThreshold = 40;
        private const int ModelGroupThreshold = 40;
        private const int DistributorClosenessDifference = 60;

        private const int ItemThreshold = 60;

        private const int AccountThreshold = 60;

        private const int UnitThreshold = 40;
        private const int BillSundryThreshold = 40;

        private const int MfThreshold = 4;
        private const int ItemUnitMaxDifference = 10;
        private const int AccountMaxDifference = 10;

        private const int ResultLimit = 2000;


    }
}
