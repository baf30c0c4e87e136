using System;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    // The whole TDS category master (frmTDSMast): the category with its rates per deductee category, kept per date
    // from which they apply.
    public partial class TDSMastService
    {
        /// <summary>Creates the category of dto with its rates from dto.wefDate (the year start when none).</summary>
        public bool saveTDSMast(TDSCatMastDTO dto, ref string err)
            => tdsMastRepository.saveTDSCatMast(dto, null, yearStartIfZero(dto.wefDate), ref err);

        /// <summary>Saves dto over the category oldName (renaming it); its rates become those from wef.</summary>
        public bool modifyTDSMast(string oldName, TDSCatMastDTO dto, DateTime wef, ref string err)
            => tdsMastRepository.saveTDSCatMast(dto, oldName, yearStartIfZero(wef), ref err);

        /// <summary>The screen gives the year start as the zero date (or none): the rates are kept from the year start.</summary>
        private static DateTime yearStartIfZero(DateTime? wef)
            => wef == null || wef == ConvertHelper.GetZeroDate() ? CompSettings.CurFY : wef.Value;

        /// <summary>Whether the category keeps rates for more than one date.</summary>
        public bool multipleDateExistInTDSCatDet(long code) => tdsMastRepository.multipleDateExistInTDSCatDet(code);

        /// <summary>Removes the category's rates of the date.</summary>
        public bool removeTDSCatDetForDate(long code, DateTime date) => tdsMastRepository.removeTDSCatDetForDate(code, date);
    }
}
