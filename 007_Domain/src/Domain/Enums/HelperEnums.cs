/*
 * Declares enumerations for approval, sync, layout, printing, configuration items and user rights;
 * their behaviour is fixed by their numbers alone. A member with no explicit value is one more
 * than the member before it, and a first member with none is 0. Many enums add alias names equal
 * to earlier members. Enum.Parse accepts any of these names, and comparisons, switches and casts
 * see a single value. ToString or Enum.GetName on such a value may return any of its names, so a
 * text round-trip need not keep the spelling. A cast between enums keeps only the number.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
	/// <summary>
	/// No explicit values, so NotRequired is 0 and is what default(ApprovalStatus) holds; Approved
	/// is 1 and ToBeApproved is 2.
	/// </summary>
	public enum ApprovalStatus
	{
		NotRequired,
		Approved,
		ToBeApproved
	}

	/// <summary>
	/// Only 0, 1 and 2 exist. The five extra names map onto Ask (1) or Enforced (2), so a switch
	/// can list only one name per value, because two case labels with the same constant do not
	/// compile.
	/// </summary>
	public enum AskForSyncMode
	{
		NotRequired,
		Ask,
		Enforced,
		// The spellings the data-sync screens use: asking (now or later) or a sync that is enforced
		// (always, immediately, or by the review screen).
		ASK = Ask,
		Later = Ask,
		Always = Enforced,
		Immediately = Enforced,
		REVIEW = Enforced,
	}

	/// <summary>
	/// Image is 4, so OtherImage is 4 as well. QR and Qrcode both equal QrCode, which is 3.
	/// </summary>
	public enum BCControlKind
	{
		Text,
		DataField,
		Barcode,
		QrCode,
		Image,
		// The spellings the label designer uses.
		QR = QrCode,
		Qrcode = QrCode,
		OtherImage = Image,
	}

	/// <summary>
	/// UniformToFill is 2 and None is 3, so NoDistortion is 2 and Original is 3. Fill, at 0, is the
	/// default.
	/// </summary>
	public enum BCImageStretch
	{
		Fill,
		Uniform,
		UniformToFill,
		None,
		// The spellings the label designer uses.
		NoDistortion = UniformToFill,
		Original = None,
	}

	/// <summary>
	/// Continuous, CONTINUOUSPAPER and Roll all equal ContinuousRoll, 1, so parsing any of them
	/// gives the same value. CutSheet, at 0, is the default.
	/// </summary>
	public enum BCPaperType
	{
		CutSheet,
		ContinuousRoll,
		// The spellings the label screens use.
		Continuous = ContinuousRoll,
		CONTINUOUSPAPER = ContinuousRoll,
		Roll = ContinuousRoll,
	}

	/// <summary>
	/// Custom is 0, so a default BCSheetStatus already reads as Custom, which is also New.
	/// </summary>
	public enum BCSheetStatus
	{
		Custom,
		Predefined,
		// A sheet the user has just added counts as his own.
		New = Custom,
	}

	/// <summary>
	/// With its one member at 0, every default BCSymbology value is Code128.
	/// </summary>
	public enum BCSymbology
	{
		Code128
	}

	/// <summary>
	/// Left, Center and Right are 0, 1 and 2 here and in TextAlignment, but 1, 2 and 3 in
	/// FieldAlignment. A cast to FieldAlignment therefore shifts by one: Center (1) becomes Left.
	/// </summary>
	public enum BCTextAlignment
	{
		Left,
		Center,
		Right
	}

	public enum BCTextPlacement
	{
		Horizontal,
		Vertical,
		// The spellings the label designer uses.
		Transparent = Horizontal,
		RotatedRight90 = Vertical,
	}

	/// <summary>
	/// Inch is 0 and the default; Inches and Millimeters parse to 0 and 1.
	/// </summary>
	public enum BCUnit
	{
		Inch,
		Millimetre,
		// The spellings the sheet screen uses.
		Inches = Inch,
		Millimeters = Millimetre,
	}

	public enum BoxLineDirection
	{
		Horizontal,
		Vertical
	}

	/// <summary>
	/// Here Right is 1 and Auto is 2, while LineMode has Auto at 1 and Right at 3. A cast by number
	/// changes the meaning: BoxLineStyle.Right becomes LineMode.Auto.
	/// </summary>
	public enum BoxLineStyle
	{
		Full,
		Right,
		Auto
	}

	/// <summary>
	/// Every member has an explicit number, and declaration order is not numeric order.
	/// LICENSE_COMPANY_LISTING (207) sits among the 160s, and the XML export and import members are
	/// 283 to 285. Many numbers in the range, such as 1 to 10, 63 to 72 and 75 to 79, name no
	/// member, so Enum.IsDefined rejects a cast from them.
	/// </summary>
	public enum ConfigurationItem
	{
		MOBILE_APP_CONFIG_DATA_SYNC = 11,
		MOBILE_APP_EWAY_EINVOICE_AUDIT_LOG = 12,
		MOBILE_APP_TEMP_VCH_DETAILS = 13,
		FEATURE_OPTION = 20,
		FEATURE_OPTION_REGIONAL_SETTINGS = 21,
		FEATURE_OPTION_GENERAL = 22,
		FEATURE_OPTION_ACCOUNTS = 23,
		FEATURE_OPTION_INVENTORY = 24,
		FEATURE_OPTION_GST_VAT = 25,
		FEATURE_OPTION_TDS_TCS = 26,
		FEATURE_OPTION_ENTERPRISE = 27,
		FEATURE_OPTION_BUSY_FOR_MANDI = 28,
		SERIES_CONFIGURATION = 30,
		SERIES_CONFIG_VCH_SERIES = 31,
		SERIES_CONFIG_MULTIPLE_SERIES_CREATION = 32,
		SERIES_CONFIG_GROUP_MANAGEMENT = 33,
		SERIES_CONFIG_BULK_VOUCHER_NUMBERING = 34,
		MASTER_CONFIGURATION = 40,
		PRINTER_CONFIGURATION = 41,
		EMAIL_CONFIGURATION = 42,
		WA_SMS_CONFIGURATION = 43,
		BACKUP_CONFIGURATION = 44,
		WARNING_CONFIGURATION = 45,
		DOCUMENT_DESIGN_CONFIGURATION = 50,
		DOC_DESIGN_INVOICE_PRINTING_STANDARD = 51,
		DOC_DESIGN_INVOICE_PRINTING_ADVANCE = 52,
		DOC_DESIGN_TAX_SUMMARY = 53,
		DOC_DESIGN_COPY_TITLE = 54,
		DOC_DESIGN_ACCOUNTING_VOUCHER_PRINTING_STANDARD = 55,
		DOC_DESIGN_ACCOUNTING_VOUCHER_PRINTING_ADVANCE = 56,
		DOC_DESIGN_LETTERS_TEXT_CONFIGURATION = 57,
		DOC_DESIGN_REPORT_HEADER_CONFIGURATION = 58,
		DOC_DESIGN_LABEL_PRINTING_CONFIGURATION = 59,
		DOC_DESIGN_REF_GROUP_SUMMARY_PRINTING = 60,
		DOC_DESIGN_ITEM_DETAIL_PRINTING_IN_REPORTS = 61,
		DOC_DESIGN_CHEQUE_PRINTING = 62,
		REPORTS_DESIGN_AGEING_ANALYSIS_SLAB_ACCOUNTS = 73,
		REPORTS_DESIGN_AGEING_ANALYSIS_SLAB_INVENTORY = 74,
		OTHER_CONFIGURATION = 80,
		OTHER_CONFIG_MAXIMUM_ENTRIES_IN_VOUCHER = 81,
		OTHER_CONFIG_PARTY_WISE_ITEM_CODES = 82,
		OTHER_CONFIG_PARTY_WISE_ITEM_FILTER = 83,
		OTHER_CONFIG_TAG_BILL_SUNDRIES_VOUCHER_WISE = 84,
		OTHER_CONFIG_TAG_BILL_SUNDRY_VALUES_PARTY_WISE = 85,
		OTHER_CONFIG_CUSTOMER_WISE_MARGIN = 86,
		OTHER_CONFIG_ITEM_PARAMETER_WISE_PRICING = 87,
		OTHER_CONFIG_ITEM_PARAMETER_WISE_CRITICAL_LEVEL = 88,
		OTHER_CONFIG_ITEM_BCN_PRICING = 89,
		OTHER_CONFIG_ITEM_QTY_DISCOUNT_STRUCTURE_SALE = 90,
		OTHER_CONFIG_ITEM_QTY_DISCOUNT_STRUCTURE_PURCHASE = 91,
		OTHER_CONFIG_PARTY_ITEM_PRICE_DISCOUNT_STRUCTURE_SALE = 92,
		OTHER_CONFIG_PARTY_ITEM_PRICE_DISCOUNT_STRUCTURE_PURCHASE = 93,
		OTHER_CONFIG_TARGET_CONFIGURATION_SALES = 94,
		OTHER_CONFIG_TARGET_CONFIGURATION_PURCHASE = 95,
		OTHER_CONFIG_LIST_OF_HOLIDAYS = 96,
		HARDWARE_CONFIGURATION = 97,
		SMART_BANK_RECON_LIST_OF_MAPPING = 100,
		SMART_BANK_RECON_DEFAULT_BANK_FORMATS = 101,
		SMART_BANK_RECON_ALL_ENTRIES = 102,
		SMART_BANK_RECON_UNRECONCILED_ENTRIES = 103,
		SMART_BANK_RECON_CLEARED_ENTRIES = 104,
		SMART_BANK_RECON_STATEMENT = 105,
		PAYMENTS_CLEAR_BILL_REF = 106,
		PAYMENTS_AUTO_ADJUST_BILL_REF = 107,
		PAYMENTS_BILL_REF_ADJ_WIZARD = 108,
		PAYMENTS_OPTIONAL_FIELDS = 109,
		PAYMENTS_GOOGLE_DRIVE_UPLOAD = 110,
		INVENTORY_UPDATE_BILLING_SHIPPING_DETAILS = 111,
		INVENTORY_UPDATE_TRANSPORT_DETAILS = 112,
		INVENTORY_UPDATE_OPTIONAL_FIELDS = 113,
		INVENTORY_UPDATE_ITEM_SERIAL_NO_DETAILS = 114,
		INVENTORY_UPDATE_REGENERATE_PRODUCTION_VOUCHERS = 115,
		INVENTORY_UPDATE_OP_MATERIAL_RECEIVABLE = 116,
		INVENTORY_UPDATE_OP_MATERIAL_RETURNABLE = 117,
		INVENTORY_GOOGLE_DRIVE_UPLOAD = 118,
		INVENTORY_REF_CLEAR_BATCH_REF = 119,
		INVENTORY_REF_CLEAR_ORDER_REF = 120,
		INVENTORY_REF_CLEAR_QUOTATION_REF = 121,
		INVENTORY_REF_CLEAR_CHALLAN_REF = 122,
		INVENTORY_REF_AUTO_ADJUST_BATCH_REF = 123,
		INVENTORY_REF_AUTO_ADJUST_ORDER_REF = 124,
		INVENTORY_REF_BATCH_REF_ADJ_WIZARD = 125,
		ADDONS = 126,
		TALLY_TO_BUSY_IMPORT = 127,
		MARG_TO_BUSY_IMPORT = 128,
		VYAPAR_TO_BUSY_IMPORT = 129,
		SALES_UPDATE_BILLING_SHIPPING = 130,
		SALES_UPDATE_TRANSPORT = 131,
		SALES_UPDATE_SETTLEMENT = 132,
		SALES_UPDATE_OPTIONAL_FIELDS = 133,
		SALES_UPDATE_ITEM_SERIAL_NO = 134,
		SALES_UPDATE_AMC_WARRANTY = 135,
		SALES_GOOGLE_DRIVE_UPLOAD = 136,
		PURCHASE_UPDATE_BILL_NO_DATE = 137,
		PURCHASE_UPDATE_BILLING_SHIPPING = 138,
		PURCHASE_UPDATE_TRANSPORT = 139,
		PURCHASE_UPDATE_SETTLEMENT = 140,
		PURCHASE_UPDATE_OPTIONAL_FIELDS = 141,
		PURCHASE_UPDATE_ITEM_SERIAL_NO = 142,
		PURCHASE_GOOGLE_DRIVE_UPLOAD = 143,
		PARTY_CREATE_VIA_EXCEL = 144,
		PARTY_UPDATE_DEACTIVATE = 145,
		PARTY_VALIDATE_GSTIN_ONLINE = 146,
		PARTY_CHECK_RETURN_FILING_STATUS = 147,
		PARTY_QUERY_ON_GSTIN = 148,
		ITEM_PRICING_PARTY_WISE = 149,
		ITEM_PRICING_QUANTITY_WISE = 150,
		ITEM_CREATE_VIA_EXCEL = 151,
		ITEM_CREATE_OP_SERIAL_NO = 152,
		ITEM_CREATE_OP_PARAMETER = 153,
		ITEM_CREATE_OP_BATCH = 154,
		ITEM_CREATE_OP_MC_WISE_STOCK = 155,
		ITEM_CREATE_OP_MRP_WISE_STOCK = 156,
		ITEM_CREATE_OP_MC_WISE_CRITICAL_LEVEL = 157,
		ITEM_UPDATE_DEACTIVATE = 158,
		ITEM_VALIDATE_HSN_ONLINE = 159,
		ITEM_SEARCH_HSN_SAC_CODE = 160,
		ITEM_QUERY_ON_HSN_SAC_CODE = 161,
		PAYMENTS_AUTO_PAYMENT_REMINDERS = 162,
		PAYMENTS_SMART_BANK_STATEMENT_IMPORT = 163,
		PAYMENTS_IMPORT_BANK_STATEMENT = 164,
		LICENSE_ACTIVATION_UPDATES = 165,
		LICENSE_RDP_USERS = 166,
		LICENSE_HELP_LEGAL = 167,
		LICENSE_CHANGE_EMAIL_MOBILE = 199,
		LICENSE_COMPANY_LISTING = 207,
		DATA_EXPORT_IMPORT_BILL_REFERENCES = 168,
		DATA_EXPORT_IMPORT_SERIAL_NO = 169,
		DATA_EXPORT_IMPORT_PARAMETER = 170,
		DATA_EXPORT_IMPORT_BATCH = 171,
		DATA_EXPORT_IMPORT_MC_WISE_STOCK = 172,
		DATA_EXPORT_IMPORT_MRP_WISE_STOCK = 173,
		DATA_EXPORT_IMPORT_MC_WISE_CRITICAL_LEVELS = 174,
		DATA_EXPORT_XML_MASTERS = 283,
		DATA_EXPORT_XML_TRANSACTIONS = 284,
		DATA_IMPORT_XML = 285,
		MISC_DATA_TRANSPORT_DETAILS = 175,
		MISC_DATA_PURCHASE_BILL_NO_DATE = 176,
		MISC_DATA_REGULARIZE_PDC = 177,
		MISC_DATA_BILLING_SHIPPING = 178,
		MISC_DATA_SETTLEMENT = 179,
		MISC_DATA_SERIAL_NO = 180,
		MISC_DATA_VOUCHER_OPTIONAL_FIELDS = 181,
		MISC_DATA_TRANSPORTER_GSTIN = 182,
		MISC_DATA_PORT_ADDRESS = 183,
		MISC_DATA_HSN_SAC_DESC = 199,
		GST_EWAY_BILL = 184,
		GST_RETURN = 185,
		GST_SUMMARY = 186,
		GST_SALE_TYPE_SUMMARY = 198,
		GST_PURCHASE_TYPE_SUMMARY = 199,
		GST_DOWNLOAD_JSON = 187,
		GST_REGISTER = 188,
		GST_OTHER_REPORTS = 189,
		GST_AUDIT_REPORTS = 190,
		GST_RECONCILE_BOOKS_VS_PORTAL = 191,
		GST_RECONCILE_PORTAL_DATA = 192,
		GST_OTHER_RECONCILIATION = 193,
		GST_LEDGERS = 194,
		GST_ITC = 195,
		GST_RCM_ADVANCE_TAX = 196,
		GST_UTILITIES = 197,
		UTILITIES_DEACTIVATE = 198,
		BARCODE_PRINTING = 199
	}

	/// <summary>
	/// No member has the value 2, so a cast from 2 gives an unnamed value. NULLIFY is 3, as in
	/// ReportPermissionType, unlike the 6 it has in the master and voucher rights.
	/// </summary>
	public enum ConfigurationPermissionType
	{
		VIEW = 1,
		NULLIFY = 3,
		// The spellings the user-rights screen uses; Unknown is no right.
		Unknown = 0,
		View = VIEW,
	}

	/// <summary>
	/// The values are positions, not pitches: (int)Cpi12 is 2 and (int)Cpi17 is 4, so the number 12
	/// or 17 is not carried by the value.
	/// </summary>
	public enum CpiSetting
	{
		Default,
		Cpi10,
		Cpi12,
		Cpi15,
		Cpi17
	}

	public enum DataTagCategory
	{
		Unknown,
		Party,
		Company,
		VoucherHeader,
		Transport,
		Item,
		BillSundry,
		Totals,
		GST,
		EInvoice,
		MaterialCentre,
		OptionalField,
		Reference,
		Settlement,
		SecondLanguage,
		Broker,
		PageControl
	}

	/// <summary>
	/// SUNDAY to SATURDAY run 0 to 6, the same numbers as System.DayOfWeek, so a cast between the
	/// two keeps the day. ALL_DAYS is 7 and has no DayOfWeek counterpart.
	/// </summary>
	public enum DayType
	{
		SUNDAY,
		MONDAY,
		TUESDAY,
		WEDNESDAY,
		THURSDAY,
		FRIDAY,
		SATURDAY,
		ALL_DAYS,
		// The spellings the login-schedule screen uses.
		Sunday = SUNDAY,
		Monday = MONDAY,
		Tuesday = TUESDAY,
		Wednesday = WEDNESDAY,
		Thursday = THURSDAY,
		Friday = FRIDAY,
		Saturday = SATURDAY,
		AllDays = ALL_DAYS,
	}

	public enum DocumentType
	{
		Invoice,
		Report,
		AccountingVoucher,
		Custom
	}

	/// <summary>
	/// MASTER to NULL_ENTITY_TYPE run 1 to 5 implicitly. The menu kinds carry explicit numbers 6 to
	/// 14 that continue after 5 without overlapping, and Account equals Accounts, which is 8.
	/// </summary>
	public enum EntityType
	{
		/// <summary>
		/// Starts at 1, so default(EntityType) is 0, which only the menu name Undefined carries.
		/// </summary>
		MASTER = 1,
		VOUCHER,
		REPORT,
		CONFIGURATION,
		NULL_ENTITY_TYPE,
		// Names the menu, side bar and user-rights screens use: the plural and other spellings
		// stand for the same kinds; the menu-only kinds follow.
		Master = MASTER,
		Masters = MASTER,
		Master1 = MASTER,
		Voucher = VOUCHER,
		Vouchers = VOUCHER,
		Report = REPORT,
		Reports = REPORT,
		Configuration = CONFIGURATION,
		NULL = NULL_ENTITY_TYPE,
		Undefined = 0,
		Other = 6,
		ExtraFunctions = 7,
		Accounts = 8,
		Account = Accounts,
		MENU = 9,
		SETTINGS_MENU = 10,
		BILL = 11,
		Book = 12,
		Box = 13,
		None = 14,
	}

	/// <summary>
	/// PDF starts at 1, so default(ExportFileType) is 0, which names no member. TEXT_DELIMITED is 5
	/// and TEXT_FIXED_WIDTH is 6, and neither has an alias.
	/// </summary>
	public enum ExportFileType
	{
		PDF = 1,
		EXCEL,
		CSV,
		HTML,
		TEXT_DELIMITED,
		TEXT_FIXED_WIDTH,
		// The spellings the export screen uses.
		Pdf = PDF,
		Excel = EXCEL,
		ExcelFile = EXCEL,
		Csv = CSV,
		Html = HTML,
	}

	/// <summary>
	/// Starts at 1, so Left is 1, Right 2 and Center 3, and the default value 0 is unnamed. Right
	/// comes before Center here, unlike in TextAlignment.
	/// </summary>
	public enum FieldAlignment
	{
		Left = 1,
		Right,
		Center
	}

	public enum FormatNature
	{
		Print,
		Export,
		Email
	}

	/// <summary>
	/// Unknown is 0 here, so a default FormatTagType reads Unknown. In TemplateTagType, Unknown is
	/// 13 and Style is 0, so casting between the two by number mixes up members.
	/// </summary>
	public enum FormatTagType
	{
		Unknown,
		Style,
		Font,
		LineControl,
		Image,
		StaticText,
		BlankSpace,
		Conditional,
		PrinterCommand,
		DataField,
		Line,
		QrCode,
		Color
	}

	public enum InvoiceConfigType
	{
		Standard,
		Configurable
	}

	public enum LineControlType
	{
		Unknown,
		NewLine,
		HalfLine,
		QuarterLine,
		LastLine
	}

	/// <summary>
	/// Written in hex but equal to 0 and 1, the same numbers as the Horizontal and Vertical of
	/// BoxLineDirection.
	/// </summary>
	public enum LineDirection
	{
		Horizontal = 0x0,
		Vertical = 0x1
	}

	public enum LineMode
	{
		Full,
		Auto,
		Left,
		Right
	}

	/// <summary>
	/// Number 3 is skipped: Add is 1, Modify 2, List 4, Delete 5 and View 6, so a cast from 3 or
	/// from 0 gives an unnamed value.
	/// </summary>
	public enum MasterAction
	{
		Add = 1,
		Modify,
		List = 4,
		Delete,
		View
	}

	/// <summary>
	/// DISALLOWED is 0, so default(MasterControlType) and any unset field of this type read as
	/// DISALLOWED, Disallow or DisableControls.
	/// </summary>
	public enum MasterControlType
	{
		ALLOWED = 1,
		DISALLOWED = 0,
		// The spellings the master-control screens use.
		Allow = ALLOWED,
		EnableControls = ALLOWED,
		Disallow = DISALLOWED,
		DisableControls = DISALLOWED,
	}

	/// <summary>
	/// CREATE to NULLIFY run 1 to 6, the same numbers VoucherPermissionType uses for CREATE to LIST
	/// and NULLIFY. A cast of MasterPermissionType.VIEW (4) to ReportPermissionType gives an
	/// unnamed 4.
	/// </summary>
	public enum MasterPermissionType
	{
		CREATE = 1,
		MODIFY,
		DELETE,
		VIEW,
		LIST,
		NULLIFY,
		// The spellings the user-rights screen uses; Unknown is no right.
		Unknown = 0,
		Create = CREATE,
		Modify = MODIFY,
		Delete = DELETE,
		View = VIEW,
		List = LIST,
	}

	public enum MenuPermissionType
	{
		ADMINISTRATION,
		TRANSACTION,
		REPORT_DISPLAY,
		REPORT_PRINT,
		HOUSEKEEPING,
		HELP,
		ADDONS
	}

	/// <summary>
	/// A4 and A5 are 0 and 1 in both PageFormat and PaperFormat, but 2 is HalfPage here and Inch3
	/// there, so a cast between them only keeps A4 and A5.
	/// </summary>
	public enum PageFormat
	{
		A4,
		A5,
		HalfPage,
		Slip3Inch,
		Slip4Inch,
		Custom
	}

	public enum PageOrientation
	{
		Portrait,
		Landscape
	}

	public enum PaginationMode
	{
		HeaderFooterOnAllPages,
		HeaderFirstFooterLast
	}

	public enum PaperFormat
	{
		A4,
		A5,
		Inch3,
		Inch4,
		Letter,
		Legal,
		Slips
	}

	/// <summary>
	/// MASTER, VOUCHER and REPORT are 1, 2 and 3, as in EntityType, so a cast between the two keeps
	/// these three; 0 is unnamed.
	/// </summary>
	public enum PrintDataType
	{
		MASTER = 1,
		VOUCHER,
		REPORT
	}

	public enum PrintDocumentType
	{
		Invoice,
		Order,
		FAVoucher,
		RDC,
		InvVch
	}

	public enum PrintElementType
	{
		Text,
		BlankSpace,
		VerticalLine,
		HorizontalLine,
		Image,
		QRCode,
		Barcode
	}

	public enum PrintOutputType
	{
		Pdf,
		WindowPrint,
		DirectPrint,
		PrintPreview,
		Thermal,
		Dos,
		Xps,
		Excel,
		// The spelling the bulk upload screen uses.
		PdfFile = Pdf,
	}

	/// <summary>
	/// PaperCutFull is 0, written in hex, and the rest follow one by one, so Eject is 6.
	/// </summary>
	public enum PrinterCommandType
	{
		PaperCutFull = 0x0,
		PaperCutSemi,
		OpenCashDrawer,
		Command1,
		Command2,
		Command3,
		Eject
	}

	public enum ReportPermissionType
	{
		VIEW = 1,
		PRINT,
		NULLIFY,
		// The spellings the user-rights screen uses; Unknown is no right.
		Unknown = 0,
		View = VIEW,
		Print = PRINT,
	}

	/// <summary>
	/// NOT_ALLOWED is 0, so a default SqlQueryMode reads NOT_ALLOWED; CREATE_AND_EXECUTE, and
	/// Multiple with it, is 1.
	/// </summary>
	public enum SqlQueryMode
	{
		NOT_ALLOWED,
		CREATE_AND_EXECUTE,
		EXECUTE,
		// The user-rights screen names creating and executing queries Multiple.
		Multiple = CREATE_AND_EXECUTE,
	}

	/// <summary>
	/// Unknown to DoubleHeight run 0 to 11, and Reset jumps to 99. Cpi12 is 8 here, a different
	/// number from CpiSetting.Cpi12, which is 2.
	/// </summary>
	public enum StyleType
	{
		Unknown,
		Bold,
		Italic,
		Underline,
		UnderlineTrim,
		DoubleStrike,
		DoubleWidth,
		Condensed,
		Cpi12,
		Font18,
		Font15,
		DoubleHeight,
		Reset = 99
	}

	/// <summary>
	/// Add 1, Modify 2, Delete 5 and Read 8 leave gaps, and 0 is unnamed. Create, Addition and
	/// WRITE equal 1; Modification and UPDATE equal 2.
	/// </summary>
	public enum SyncAction
	{
		Add = 1,
		Modify,
		Delete = 5,
		Read = 8,
		// The spellings the voucher screens use.
		Create = Add,
		Addition = Add,
		WRITE = Add,
		Modification = Modify,
		UPDATE = Modify,
	}

	/// <summary>
	/// Master is 1 and Voucher is 2, matching EntityType.MASTER and VOUCHER, so a cast between the
	/// two keeps the kind.
	/// </summary>
	public enum SyncEntityKind
	{
		Master = 1,
		Voucher
	}

	/// <summary>
	/// The = 1 on MastersAndVouchers restarts the numbering. HeadOffice and MastersAndVouchers are
	/// both 1, BranchOffice and BankReco are both 2, and a value of 1 compares equal to either
	/// name. DeleteRejectedByBo ends at 8.
	/// </summary>
	public enum SyncPhase
	{
		None,
		HeadOffice,
		BranchOffice,
		MastersAndVouchers = 1,
		BankReco,
		CancelOrder,
		CancelQuotation,
		CancelIndent,
		Deletions,
		VchSeriesConfigCheck,
		DeleteRejectedByBo,
		// The spellings the HO data-sync screen uses; saving the XML progress is a phase of its own.
		BankReconciliation = BankReco,
		OrderCancellation = CancelOrder,
		QuotationCancellation = CancelQuotation,
		IndentCancellation = CancelIndent,
		Deletion = Deletions,
		SeriesConfigCheck = VchSeriesConfigCheck,
		SaveXmlProgress = 9,
	}

	/// <summary>
	/// BoToHo starts at 1 and the cancel-order pair ends at 10. The quotation and indent pairs
	/// restart at 21, leaving 11 to 20 unnamed. RecdFromBm and RECEIVEDATAFROMBO are 1, and
	/// XmlFromBoDeleted is 6.
	/// </summary>
	public enum SyncRecordType
	{
		BoToHo = 1,
		HoRejected,
		HoToBo,
		BoRejected,
		HoDeleted,
		BoDeleted,
		HoToBoBankReco,
		BoToHoBankReco,
		HoToBoCancelOrder,
		BoToHoCancelOrder,
		HoToBoCancelQuotation = 21,
		BoToHoCancelQuotation,
		HoToBoCancelIndent,
		BoToHoCancelIndent,
		// The spellings the HO data-sync screens use.
		RecdFromBm = BoToHo,
		RECEIVEDATAFROMBO = BoToHo,
		XmlFromBoDeleted = BoDeleted,
	}

	/// <summary>
	/// None is 0, HeadOffice 1 and BranchOffice 2, the same numbers as the first three SyncPhase
	/// members.
	/// </summary>
	public enum SyncRole
	{
		None,
		HeadOffice,
		BranchOffice
	}

	public enum TemplateSectionType
	{
		Header,
		Body,
		Footer
	}

	/// <summary>
	/// Style is 0, so a default TemplateTagType reads Style; Unknown is last, at 13.
	/// </summary>
	public enum TemplateTagType
	{
		Style,
		StaticText,
		DataField,
		Line,
		Image,
		QrCode,
		Barcode,
		BlankSpace,
		PrinterCommand,
		LineControl,
		Font,
		Color,
		Conditional,
		Unknown
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>
	/// CANCEL is declared before NULLIFY but is 7, after the 6 of NULLIFY. CREATE to LIST are 1 to
	/// 5, and the 0 of Unknown is also the default.
	/// </summary>
	public enum VoucherPermissionType
	{
		CREATE = 1,
		MODIFY,
		DELETE,
		VIEW,
		LIST,
		CANCEL = 7,
		NULLIFY = 6,
		// The spellings the user-rights screen uses; Unknown is no right.
		Unknown = 0,
		Create = CREATE,
		Modify = MODIFY,
		Delete = DELETE,
		View = VIEW,
		List = LIST,
		Cancel = CANCEL,
	}
}
