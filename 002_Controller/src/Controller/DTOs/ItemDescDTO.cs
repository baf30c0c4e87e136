/*
 * Holds item description settings, item description values and a search input that combines them.
 * ItemDescInputDTO refers to one ItemDescInfoDTO and one ItemDescConfigDTO, so a single input
 * object carries both. These references, the arrays and the strings start null, and the numbers
 * and flags start at zero or false until assigned.
 */
namespace Controller.DTOs
{
    public partial class ItemDescConfigDTO
    {
        private int _mTermId;
        /// <summary>
        /// _columnNames and _columnWidths are separate arrays with no shared length, so code that
        /// pairs a name with a width by index must check the bounds of both.
        /// </summary>
        private string[] _columnNames;
        private float[] _columnWidths;
        private bool _autoSize;
        private int _availableStockDays;
        private int _recentPurMRPDateDiff;
        private bool _itemDescNeed;
        private string _sortField;
        private bool _sortOrder;
    }

    public partial class ItemDescInfoDTO
    {
        private string _groupName;
        private string _modelCode;
        private string _itemName;
        private string _lName;
        private string _categoryName;
        private string _bransName;
        private string _makeName;
        private string _yearName;
        private string _colourName;
        private string _sortReference;
        private string _itemGroupCode;
        private string _hsnCode;
        private string _sPackings;
        private string _sizeName;
        private string _unitName;
        private string _partNumber;
        private string _barcode;
        private string _rackName;
        private string _location;
        private string _remarks;
        private string[] _alternateCodes;
        private double _itemLength;
        private double _itemBreadth;
        private double _itemThickness;
        private double _itemWeight;
        /// <summary>
        /// _image is typed object, so any value fits, and a reader must test or cast its runtime
        /// type before use.
        /// </summary>
        private object _image;
        private int _itemId;
        private long _categoryId;
    }

    public partial class ItemDescInputDTO
    {
        private ItemDescInfoDTO _itemDescInfoDTO;
        private ItemDescConfigDTO _itemDescConfigDTO;
        private bool _autoCompleteStatus;
        private bool _excludeModeCod;
        private string _itemNameSearch;
        private string _codeSearch;
        private string _descriptionSearch;
        private int _belongStoreId;
        private bool _isIncludeDiffModels;
        private bool _mandatoryItemDesc;
        private double _avgCost;
        private bool _isDynamReOrdLvlReq;
        private bool _isManualOrdLvlReq;
        private int _incStoreId;
        private bool _isLastPriceWithTax;
        private long _compId;
    }
}
