using Controller.Constants;
using Controller.Helpers;

namespace Controller.DTOs
{
    public partial class AccountDTO
    {
        /// <summary>
        /// Code of the account's GST tax category (the _localTaxCategoryCode field); when
        /// it was not filled in, the code of the category named TaxCategoryName.
        /// </summary>
        public int tmpTaxCategoryCode
        {
            get => _localTaxCategoryCode != 0 || string.IsNullOrWhiteSpace(TaxCategoryName)
                ? _localTaxCategoryCode
                : MasterHelper.MasterName2CodeIfExist(TaxCategoryName, MasterConstants.TAX_CATEGORY_MAST);
            set => _localTaxCategoryCode = value;
        }

        private int _tmpTDSCatCode;

        /// <summary>Code of the account's TDS category; when not filled in, the code of the category named TDSCatName.</summary>
        public int tmpTDSCatCode
        {
            get => _tmpTDSCatCode != 0 || string.IsNullOrWhiteSpace(TDSCatName)
                ? _tmpTDSCatCode
                : MasterHelper.MasterName2CodeIfExist(TDSCatName, MasterConstants.TDS_MAST);
            set => _tmpTDSCatCode = value;
        }
    }
}
