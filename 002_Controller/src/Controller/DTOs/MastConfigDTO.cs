/*
 * Describes field configuration for one master type. It holds a fieldCount, an optionalFieldCount
 * and per-field arrays of names, types, default values, widths, order, visibility, captions,
 * decimal places, maximum lengths and formats. It also holds enable, mandatory, duplicate and
 * modified flags, a config type, and group and master codes.
 */
namespace Controller.DTOs
{
    public partial class MastConfigDTO
    {
		private int masterType;

		private int fieldCount;

		private string[] fieldNames;

		private int[] fieldTypes;

		private double[] defaultValues;

		private bool isEnabled;

		private bool isMandatory;

		private int optionalFieldCount;

		private int[] fieldWidths;

		private int[] fieldOrder;

		private bool[] fieldVisibility;

		private string[] fieldCaptions;

		private int[] decimalPlaces;

		private int[] maxLengths;

		private bool allowDuplicate;

		private string[] fieldFormats;

		private int configType;

		private bool isModified;

		private long groupCode;

		private long masterCode;
	}
}
