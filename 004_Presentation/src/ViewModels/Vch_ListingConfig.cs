/*
 * Builds the setup for voucher listing grids from an integer voucher type: which columns to show,
 * the status tab captions, the search hint and the action names. getConfig is the entry point. It
 * sends each type to one of four builders: trade vouchers, stock transfer, stock journal, or
 * accounting vouchers. Each builder creates ReportHeaderDTO lists through col, which numbers
 * columns with a counter passed by ref. Several builders read CompSettings flags while building,
 * so the result follows the settings at call time. After the builder returns, getConfig inserts
 * SendEmail and removes e-way bill and e-invoice actions that the demo flag, feature gate, service
 * check or GST settings do not allow.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds one listing screen's setup: voucher type, search hint, date filter label, action
    /// names, the default and item-wise column lists, status tabs, and the report id and section.
    /// Instances come from the static builders below. The public setters let callers replace any
    /// part afterwards.
    /// </summary>
    public class Vch_ListingConfig
    {
        /// <summary>
        /// Template for caption, width and alignment. Builders pass its three parts to col one by
        /// one instead of passing the object, so a width changed here changes every list that uses
        /// this template.
        /// </summary>
        private static readonly ColumnDef Date = new ColumnDef("Date", 90, "Left");
        /// <summary>
        /// Alignment is kept as a plain word ("Left", "Center", "Right") and copied unchanged into
        /// ReportHeaderDTO.Alignment.
        /// </summary>
        private static readonly ColumnDef InvoiceNo = new ColumnDef("Invoice No.", 130, "Center");
        private static readonly ColumnDef VchNo = new ColumnDef("Vch No.", 130, "Center");
        private static readonly ColumnDef OriginalInvoiceNo = new ColumnDef("Original Invoice No.", 150, "Center");
        private static readonly ColumnDef OriginalBillNo = new ColumnDef("Original bill No.", 150, "Center");
        private static readonly ColumnDef CustomerPartyName = new ColumnDef("Customer/Party Name", 200, "Left");
        private static readonly ColumnDef CustomerName = new ColumnDef("Customer Name", 200, "Left");
        private static readonly ColumnDef SupplierName = new ColumnDef("Supplier Name", 200, "Left");
        private static readonly ColumnDef CustomerGSTIN = new ColumnDef("Customer GSTIN", 140, "Center");
        private static readonly ColumnDef SupplierGSTIN = new ColumnDef("Supplier GSTIN", 140, "Center");
        /// <summary>
        /// Amount's caption also feeds GetTotalLabel1, where it becomes "Total Amount" for most
        /// voucher types.
        /// </summary>
        private static readonly ColumnDef Amount = new ColumnDef("Amount", 105, "Right");
        /// <summary>
        /// This caption already starts with "Total ", so GetTotalLabel1 returns it unchanged for
        /// debit and credit notes instead of adding a second prefix.
        /// </summary>
        private static readonly ColumnDef TotalAmount = new ColumnDef("Total Amount", 120, "Right");
        /// <summary>
        /// GetTotalLabel2 falls back to this caption for trade vouchers, which gives "Total Pending
        /// Amount".
        /// </summary>
        private static readonly ColumnDef PendingAmount = new ColumnDef("Pending Amount", 140, "Right");
        /// <summary>
        /// Used both as a collapsed column caption and as the second total label for notes, and for
        /// receipts and payments when double entry is off.
        /// </summary>
        private static readonly ColumnDef TaxableAmount = new ColumnDef("Taxable Amount", 140, "Right");
        private static readonly ColumnDef TaxAmount = new ColumnDef("Tax Amount", 120, "Right");
        private static readonly ColumnDef DueDate = new ColumnDef("Due Date", 90, "Left");
        /// <summary>
        /// Status columns are the only ones built with columnType "Status"; every other column
        /// keeps col's default of "Text".
        /// </summary>
        private static readonly ColumnDef Status = new ColumnDef("Status", 80, "Center");
        private static readonly ColumnDef PaymentMode = new ColumnDef("Payment Mode", 130, "Left");
        private static readonly ColumnDef Warehouse = new ColumnDef("Warehouse", 120, "Left");
        private static readonly ColumnDef FromWarehouse = new ColumnDef("From Warehouse", 140, "Left");
        private static readonly ColumnDef ToWarehouse = new ColumnDef("To Warehouse", 140, "Left");
        private static readonly ColumnDef Salesman = new ColumnDef("Salesman", 120, "Left");
        private static readonly ColumnDef PaymentTerms = new ColumnDef("Payment Terms", 130, "Center");
        private static readonly ColumnDef HsnSac = new ColumnDef("HSN/SAC Code", 120, "Left");
        private static readonly ColumnDef ItemDetails = new ColumnDef("Item Details", 320, "Left");
        private static readonly ColumnDef Item = new ColumnDef("Item", 320, "Left");
        private static readonly ColumnDef ItemGenerated = new ColumnDef("Item generated", 200, "Left");
        private static readonly ColumnDef ItemConsumed = new ColumnDef("Item consumed", 200, "Left");
        private static readonly ColumnDef Qty = new ColumnDef("Qty", 70, "Right");
        /// <summary>
        /// The trade item-wise list uses this "Qty." caption, while the stock transfer list uses
        /// the plain "Qty" template above.
        /// </summary>
        private static readonly ColumnDef QtyDot = new ColumnDef("Qty.", 70, "Right");
        /// <summary>
        /// PendingQty is shown, visible, only in the item-wise list for type 31; the similar
        /// PendingQt template below is a collapsed column for orders and quotations.
        /// </summary>
        private static readonly ColumnDef PendingQty = new ColumnDef("Pending Qty", 120, "Right");
        private static readonly ColumnDef PendingQt = new ColumnDef("Pending Qt", 120, "Right");
        private static readonly ColumnDef TotalQty = new ColumnDef("Total Qty", 100, "Right");
        private static readonly ColumnDef Unit = new ColumnDef("Unit", 80, "Left");
        private static readonly ColumnDef Price = new ColumnDef("Price", 90, "Right");
        private static readonly ColumnDef ExecutiveName = new ColumnDef("Executive name", 160, "Left");
        private static readonly ColumnDef VchBillNo = new ColumnDef("Vch/Bill No", 130, "Center");
        private static readonly ColumnDef QtyGenerated = new ColumnDef("Qty. Generated", 110, "Right");
        private static readonly ColumnDef QtyConsumed = new ColumnDef("Qty. Consumed", 110, "Right");
        /// <summary>
        /// The stock journal lists use this template twice, for the generated side (C13) and the
        /// consumed side (C17).
        /// </summary>
        private static readonly ColumnDef UnitMain = new ColumnDef("Unit Main", 90, "Left");
        private static readonly ColumnDef GSTNature = new ColumnDef("GST Nature", 120, "Left");
        private static readonly ColumnDef Account = new ColumnDef("Account", 200, "Left");
        /// <summary>
        /// The Debit and Credit captions also become total labels for journal, contra, and
        /// double-entry receipts and payments.
        /// </summary>
        private static readonly ColumnDef DebitRs = new ColumnDef("Debit (Rs.)", 120, "Right");
        private static readonly ColumnDef CreditRs = new ColumnDef("Credit (Rs.)", 120, "Right");
        private static readonly ColumnDef Mode = new ColumnDef("Mode", 120, "Left");
        private static readonly ColumnDef IGST = new ColumnDef("IGST", 100, "Right");
        private static readonly ColumnDef CGST = new ColumnDef("CGST", 100, "Right");
        private static readonly ColumnDef SGST = new ColumnDef("SGST", 100, "Right");
        private static readonly ColumnDef Cess = new ColumnDef("Cess", 100, "Right");
        private static readonly ColumnDef AddCess = new ColumnDef("Add Cess", 100, "Right");
        private static readonly ColumnDef OtherAmount = new ColumnDef("Other Amount", 120, "Right");
        private static readonly ColumnDef ShortNarration = new ColumnDef("Short Narration", 200, "Left");
        private static readonly ColumnDef InstrumentNo = new ColumnDef("Instrument No.", 140, "Center");
        private static readonly ColumnDef InstrumentType = new ColumnDef("Instrument Type", 140, "Left");
        private static readonly ColumnDef PaymentAmount = new ColumnDef("Payment Amount", 140, "Right");
        /// <summary>
        /// Carries the caption "Item Details" and width 320, the same as ItemDetails, so the trade
        /// item-wise item column reads "Item Details".
        /// </summary>
        private static readonly ColumnDef ItemName = new ColumnDef("Item Details", 320, "Left");

        /// <summary>
        /// Holds the type the builder was called with. getConfig builds the sales layout for an
        /// unknown type, so in that case this holds 9.
        /// </summary>
        public int VoucherType { get; set; }
        public string SearchPlaceholder { get; set; }
        /// <summary>
        /// The constructor sets "This Financial Year", but every static builder replaces it with
        /// "Last 30 Days".
        /// </summary>
        public string DateFilterLabel { get; set; }
        /// <summary>
        /// Ordered action names. getConfig inserts and removes entries by exact string match, so a
        /// renamed action must also be renamed in those checks.
        /// </summary>
        public List<string> AvailableActions { get; set; }

        /// <summary>
        /// Columns for the default view; ItemWiseColumnHeaders is for the item-wise view. Stock
        /// transfer and accounting configs put the same list instance in both properties.
        /// </summary>
        public List<ReportHeaderDTO> ColumnHeaders { get; set; }
        public List<ReportHeaderDTO> ItemWiseColumnHeaders { get; set; }
        public List<string> StatusTabs { get; set; }

        /// <summary>
        /// Filled by GetRepId and RepSection by GetRepSection, both from the voucher type.
        /// </summary>
        public int RepId { get; set; }
        public RepoptionSection RepSection { get; set; }
        /// <summary>
        /// Only the stock transfer, stock journal and accounting builders set this to true; the
        /// trade builder leaves it false.
        /// </summary>
        public bool PresetsIsNotVisible { get; set; } = false;

        /// <summary>
        /// Gives every collection an empty list so callers can add items without a null check. The
        /// static builders use object initializers, so this runs first and the values they set
        /// replace the defaults here.
        /// </summary>
        public Vch_ListingConfig()
        {
            AvailableActions = new List<string>();
            ColumnHeaders = new List<ReportHeaderDTO>();
            ItemWiseColumnHeaders = new List<ReportHeaderDTO>();
            StatusTabs = new List<string> { "All", "Overdue", "Pending", "Cleared", "Hold" };
            DateFilterLabel = "This Financial Year";
        }

        // Helper to create ReportHeaderDTO concisely
        private static ReportHeaderDTO col(string caption, double width, string alignment, string dataType,
            string bindingPath, ref int displayOrder,
            string cellStyleKey = "DarkTextCellStyle",
            string headerStyleKey = "SortableHeaderStyle",
            bool canUserSort = true,
            string visibility = "Visible",
            string columnType = "Text")
        {
            // DisplayOrder takes the counter's current value and then increments it through the
            // ref. Successive calls therefore number columns 0, 1, 2 and so on, and the order of
            // col calls, including inside collection and array initializers, fixes the display
            // order. When not overridden, cells use dark text with a sortable header and are
            // visible and sortable.
            return new ReportHeaderDTO
            {
                Caption = caption,
                Width = width,
                Alignment = alignment,
                DataType = dataType,
                BindingPath = bindingPath,
                DisplayOrder = displayOrder++,
                CellStyleKey = cellStyleKey,
                HeaderStyleKey = headerStyleKey,
                CanUserSort = canUserSort,
                Visibility = visibility,
                ColumnType = columnType
            };
        }

        /// <summary>
        /// Chooses the caption of the number column. The six listed types read "Vch No.", and every
        /// other type, including sales 9 and purchase 2, reads "Invoice No.".
        /// </summary>
        private static string getVchNoCaption(int voucherType)
        {
            return voucherType == 26 || // Sales Quotation
                   voucherType == 27 || // Purchase Quotation
                   voucherType == 12 || // Sales Order
                   voucherType == 13 || // Purchase Order
                   voucherType == 10 || // Purchase Return
                   voucherType == 31    // Purchase Indent
                ? "Vch No."
                : "Invoice No.";
        }

        /// <summary>
        /// Three-way choice for the party column: 2, 13, 27 and 10 give "Supplier Name"; 12 and 26
        /// give "Customer Name"; any other type, such as sales 9, sales return 3 or challans 11 and
        /// 4, gives "Customer/Party Name".
        /// </summary>
        private static string getNameCaption(int voucherType)
        {
            return voucherType == 2 ||  // Purchase
                   voucherType == 13 || // Purchase Order
                   voucherType == 27 || // Purchase Quotation
                   voucherType == 10    // Purchase Return
                ? "Supplier Name"
                : voucherType == 12 || voucherType == 26
                ? "Customer Name"
                : "Customer/Party Name";
        }

        /// <summary>
        /// Uses the same four purchase-side types as getNameCaption, so the two lists must change
        /// together. Every other type, 12 and 26 included, shows "Customer GSTIN".
        /// </summary>
        private static string getGstinCaption(int voucherType)
        {
            return voucherType == 2 ||
                   voucherType == 13 ||
                   voucherType == 27 ||
                   voucherType == 10
                ? "Supplier GSTIN"
                : "Customer GSTIN";
        }

        private static bool isQuotation(int voucherType) =>
            voucherType == 26 || voucherType == 27;

        private static bool isOrder(int voucherType) =>
            voucherType == 12 || voucherType == 13;

        /// <summary>
        /// These combined tests decide which tax, pending and payment-mode columns appear in the
        /// trade lists.
        /// </summary>
        private static bool isOrderOrQuotation(int voucherType) =>
            isQuotation(voucherType) || isOrder(voucherType);

        private static bool isChallan(int voucherType) =>
            voucherType == 11 || voucherType == 4;

        /// <summary>
        /// Adds challans 11 and 4 to orders and quotations. Challans lose the taxable and tax
        /// columns but, unlike orders and quotations, keep the payment mode column.
        /// </summary>
        private static bool isOrderQuotationOrChallan(int voucherType) =>
            isOrderOrQuotation(voucherType) || isChallan(voucherType);

        /// <summary>
        /// Maps a voucher type to a report id. There is no arithmetic link between the two numbers,
        /// so each new type needs its own case. Types without a case, such as 31, fall to the
        /// default 1, the same id as sales 9.
        /// </summary>
        private static int GetRepId(int voucherType)
        {
            switch (voucherType)
            {
                case 9:  // Sales
                    return 1;
                case 3:  // Sales Return
                    return 9;
                case 2:  // Purchase
                    return 2;
                case 10: // Purchase Return
                    return 10;
                case 26: // Sales Quotation
                    return 14;
                case 27: // Purchase Quotation
                    return 15;
                case 12: // Sales Order
                    return 8;
                case 13: // Purchase Order
                    return 7;
                case 11: // Sales Challan
                    return 6;
                case 4: // Purchase Challan
                    return 11;
                case 5: // Stock Transfer
                    return 234;
                case 8: // Stock Journal
                    return 17;
                case 14: // Receipt
                    return 3;
                case 19: // Payment
                    return 12;
                case 17: // Debit Note
                    return 4;
                case 18: // Credit Note
                    return 5;
                case 16: // Journal
                    return 707;
                case 15: // Contra
                    return 708;
                default:
                    return 1; // sales default
            }
        }

        /// <summary>
        /// Orders and quotations map to Quotation, and so do stock journal 8 and stock transfer 5.
        /// Receipt and payment map to Payment, the notes to DebitCredit, and journal and contra to
        /// Accounting. Sales, returns, purchase, challans and 31 fall through to Sale.
        /// </summary>
        private static RepoptionSection GetRepSection(int voucherType)
        {
            if (voucherType == 26 || voucherType == 27 ||
                voucherType == 12 || voucherType == 13)
                return RepoptionSection.Quotation;
            if (voucherType == 19 || voucherType == 14)
                return RepoptionSection.Payment;
            if (voucherType == 17 || voucherType == 18)
                return RepoptionSection.DebitCredit;
            if (voucherType == 16 || voucherType == 15)
                return RepoptionSection.Accounting;
            if (voucherType == 8 || voucherType == 5)
                return RepoptionSection.Quotation;

            return RepoptionSection.Sale;
        }

        /// <summary>
        /// Picks the first total's caption from the column templates and adds "Total " in front
        /// unless the caption already starts with it.
        /// </summary>
        public static string GetTotalLabel1(int voucherType, ViewType viewType)
        {
            string label;
            if (voucherType == 17 || voucherType == 18)
            {
                label = TotalAmount.Caption;
            }
            else if (voucherType == 16 || voucherType == 15)
            {
                label = DebitRs.Caption;
            }
            else if (voucherType == 14 || voucherType == 19)
            {
                // Receipts and payments follow the double-entry setting, read on each call: with
                // it on the result is "Total Debit (Rs.)", otherwise "Total Amount".
                label = CompSettings.DoubleEntry ? DebitRs.Caption : Amount.Caption;
            }
            else if (voucherType == 8)
            {
                // Stock journal gets a literal caption, which becomes "Total Generated Amount"
                // after the prefix step below.
                label = "Generated Amount";
            }
            else
            {
                label = Amount.Caption;
            }

            // Case-insensitive prefix test against the single entry "Total ". For example, notes
            // 17 get "Total Amount", which is returned as it is, while sales 9 get "Amount", which
            // becomes "Total Amount".
            return new[] { "Total " }.Any(x => label.StartsWith(x, StringComparison.OrdinalIgnoreCase))
                ? label
                : $"Total {label}";
        }

        /// <summary>
        /// Gives the second total's caption, or an empty string where the item-wise view has none.
        /// </summary>
        public static string GetTotalLabel2(int voucherType, ViewType viewType)
        {

            // Stock journal is checked before the view type, so it keeps "Total Consumed Amount"
            // even in the item-wise view.
            if (voucherType == 8)
            {
                return "Total Consumed Amount";
            }

            // Every other type returns an empty string in the item-wise view, before any caption
            // is chosen.
            if (viewType == ViewType.ItemWise)
            {
                return "";
            }

            string label;
            if (voucherType == 17 || voucherType == 18)
            {
                label = TaxableAmount.Caption;
            }
            else if (voucherType == 16 || voucherType == 15)
            {
                label = CreditRs.Caption;
            }
            else if (voucherType == 14 || voucherType == 19)
            {
                // With double entry off, receipts and payments show "Total Taxable Amount", the
                // same as the notes.
                label = CompSettings.DoubleEntry ? CreditRs.Caption : TaxableAmount.Caption;
            }
            else
            {
                // Every remaining type, stock transfer and type 31 included, gets "Total Pending
                // Amount".
                label = PendingAmount.Caption;
            }

            // None of the captions chosen in this method starts with "Total ", so in practice the
            // prefix is always added.
            return new[] { "Total " }.Any(x => label.StartsWith(x, StringComparison.OrdinalIgnoreCase))
                ? label
                : $"Total {label}";
        }

        /// <summary>
        /// Builds the trade item-wise columns in the same order as the summary builder, with item,
        /// HSN/SAC, quantity, unit and price columns added. Several binding paths differ from the
        /// summary list: party GSTIN is C18 here (C14 there) and the original document number is
        /// C19 here (C15 there).
        /// </summary>
        private static List<ReportHeaderDTO> createItemWiseColumnHeaders(ref int displayOrder, int voucherType)
        {
            // Resets the shared counter so item-wise columns start again at 0, whatever the
            // summary builder left. The caller's variable ends up holding the item-wise column
            // count.
            displayOrder = 0; // Reset for this config
            var vchNoCaptionA = getVchNoCaption(voucherType);
            var nameCaption = getNameCaption(voucherType);
            var gstinCaption = getGstinCaption(voucherType);
            var headers = new List<ReportHeaderDTO>
            {
                col(Date.Caption, Date.Width, Date.Alignment, "Date", "C1", ref displayOrder),
                col(vchNoCaptionA, 130, "Center", "String", "C2", ref displayOrder, cellStyleKey: "MediumDarkTextCellStyle"),
                col("Voucher Series", 130, "Center", "String", "VchSeriesName", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed")
            };

            // Returns reuse C19 for the original document number. Elsewhere C19 carries pending
            // quantity for 31 or for orders and quotations. These type sets never overlap, so a
            // list never holds more than one C19 column.
            if (voucherType == 3) // Sales Return
            {
                headers.Add(col("Original Invoice No.", 150, "Center", "String", "C19", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"));
            }
            else if (voucherType == 10) // Purchase Return
            {
                headers.Add(col("Original bill No.", 150, "Center", "String", "C19", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"));
            }

            // Type 31 replaces the party and GSTIN columns with warehouse, at width 160 rather
            // than the template's 120, and executive name.
            if (voucherType == 31)
            {
                headers.AddRange(new[]
                {
                    col(Warehouse.Caption, 160, Warehouse.Alignment, "String", "C9", ref displayOrder,
                            cellStyleKey: "GrayTextCellStyle"),
                    col(ExecutiveName.Caption, ExecutiveName.Width, ExecutiveName.Alignment, "String", "C10", ref displayOrder,
                            cellStyleKey: "GrayTextCellStyle")
                });
            }
            else
            {
                // The party column is 320 wide here against 200 in the summary list. The GSTIN
                // column starts collapsed.
                headers.AddRange(new[]
                {
                    col(nameCaption, 320, "Left", "String", "C3", ref displayOrder),
                    col(gstinCaption, 140, "Center", "String", "C18", ref displayOrder,
                        cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed")
                });
            }

            headers.Add(col(ItemName.Caption, ItemName.Width, ItemName.Alignment, "String", "C11", ref displayOrder));
            // HSN/SAC is added collapsed for every type except 31.
            if (voucherType != 31)
                headers.Add(col($"{HsnSac.Caption}", HsnSac.Width, HsnSac.Alignment, "String", "C22", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"));
            headers.AddRange(new[]{
                col(QtyDot.Caption, QtyDot.Width, QtyDot.Alignment, "Number", "C12", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                col(Unit.Caption, Unit.Width, Unit.Alignment, "String", "C13", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle")
                });
            // Type 31 shows a visible pending quantity and no price. Other types show price, plus
            // a collapsed pending-quantity column for orders and quotations only.
            if (voucherType == 31)
            {
                headers.Add(col(PendingQty.Caption, PendingQty.Width, PendingQty.Alignment, "Number", "C19", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"));
            }
            else
            {
                headers.Add(col(Price.Caption, Price.Width, Price.Alignment, "Currency", "C14", ref displayOrder,
                cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"));

                if (isOrderOrQuotation(voucherType))
                {
                    headers.Add(col(PendingQt.Caption, PendingQt.Width, PendingQt.Alignment, "Number", "C19", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle",
                        visibility: "Collapsed"));
                }
            }
            // Taxable and tax columns, both collapsed, appear only for types that are not 31 and
            // not an order, quotation or challan, e.g. 9, 3, 2 and 10.
            if (voucherType != 31 && !isOrderQuotationOrChallan(voucherType))
            {
                headers.Add(col(TaxableAmount.Caption, TaxableAmount.Width, TaxableAmount.Alignment, "Currency", "C15", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle",
                    visibility: "Collapsed"));
                headers.Add(col(TaxAmount.Caption, TaxAmount.Width, TaxAmount.Alignment, "Currency", "C16", ref displayOrder,
                    cellStyleKey: "RightAlignedBalanceCellStyle", headerStyleKey: "RightSortableHeaderStyle",
                    visibility: "Collapsed"));
            }
            if (voucherType != 31)
                headers.Add(col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C4", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"));
            // Type 31 ends after the quantity group. Every other type gets amount, total quantity
            // and total amount, then warehouse and salesman if those settings are on at build
            // time.
            if (voucherType != 31)
            {
                headers.AddRange(new[]{
                    col(TotalQty.Caption, TotalQty.Width, TotalQty.Alignment, "Number", "C20", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    col(TotalAmount.Caption, TotalAmount.Width, TotalAmount.Alignment, "Currency", "C21", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle")
                    });

                if (CompSettings.MultiGodown)
                    headers.Add(col(Warehouse.Caption, Warehouse.Width, Warehouse.Alignment, "String", "C9", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle"));

                if (CompSettings.Brokers)
                    headers.Add(col(Salesman.Caption, Salesman.Width, Salesman.Alignment, "String", "C10", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"));
            }
            return headers;
        }
        /// <summary>
        /// Builds the full trade listing config: summary columns, status tabs, search hint and
        /// actions, then the item-wise columns. It accepts any integer; types not named in its
        /// branches fall through to the default branches, e.g. "Search invoices..." and the
        /// four-action list.
        /// </summary>
        public static Vch_ListingConfig getVchHeadersConfig(int voucherType)
        {
            // One counter serves both lists. The item-wise builder sets it back to 0 before use,
            // so passing it on by ref does not shift the item-wise numbering.
            int displayOrder = 0;

            var vchNoCaptionA = getVchNoCaption(voucherType);
            var nameCaption = getNameCaption(voucherType);
            var gstinCaption = getGstinCaption(voucherType);

            var headers = new List<ReportHeaderDTO>
            {
                col(Date.Caption, Date.Width, Date.Alignment, "Date", "C1", ref displayOrder),
                col(vchNoCaptionA, 130, "Center", "String", "C2", ref displayOrder, cellStyleKey: "MediumDarkTextCellStyle"),
                col("Voucher Series", 130, "Center", "String", "VchSeriesName", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed")
            };

            // Original document numbers bind to C15 in this list, and the party GSTIN below binds
            // to C14.
            if (voucherType == 3) // Sales Return
            {
                headers.Add(col(OriginalInvoiceNo.Caption, OriginalInvoiceNo.Width, OriginalInvoiceNo.Alignment, "String", "C15", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"));
            }
            else if (voucherType == 10) // Purchase Return
            {
                headers.Add(col(OriginalBillNo.Caption, OriginalBillNo.Width, OriginalBillNo.Alignment, "String", "C15", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"));
            }

            if (voucherType == 31)
            {
                headers.AddRange(new[]
                {
                    col(Warehouse.Caption, Warehouse.Width, Warehouse.Alignment, "String", "C9", ref displayOrder,
                            cellStyleKey: "GrayTextCellStyle"),
                    col(ExecutiveName.Caption, ExecutiveName.Width, ExecutiveName.Alignment, "String", "C10", ref displayOrder,
                            cellStyleKey: "GrayTextCellStyle")
                });
            }
            else
            {
                headers.AddRange(new[]
                {
                    col(nameCaption, 200, "Left", "String", "C3", ref displayOrder),
                    col(gstinCaption, 140, "Center", "String", "C14", ref displayOrder,
                        cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed")
                });
            }
            // With bill-by-bill on, type 31 gets only a Status column after its warehouse and
            // executive columns, with no amount, payment mode, warehouse or salesman columns. With
            // bill-by-bill off, 31 takes the else branch like an invoice and gets taxable, tax,
            // amount and payment mode.
            if (voucherType == 31 && CompSettings.BillByBill)
            {
                headers.Add(col(Status.Caption, Status.Width, Status.Alignment, "String", "C8", ref displayOrder,
                    headerStyleKey: "SortableHeaderStyle", columnType: "Status"));
            }
            else
            {
                // The taxable and tax columns start collapsed and are skipped for orders,
                // quotations and challans.
                if (!isOrderQuotationOrChallan(voucherType))
                {
                    headers.AddRange(new[]
                    {
                        col(TaxableAmount.Caption, TaxableAmount.Width, TaxableAmount.Alignment, "Currency", "C11", ref displayOrder,
                            cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle",
                            visibility: "Collapsed"),
                        col(TaxAmount.Caption, TaxAmount.Width, TaxAmount.Alignment, "Currency", "C12", ref displayOrder,
                            cellStyleKey: "RightAlignedBalanceCellStyle", headerStyleKey: "RightSortableHeaderStyle",
                            visibility: "Collapsed")
                    });
                }

                headers.Add(col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C4", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"));

                // The checks below never add C6 or C7 twice, because orders and quotations are
                // disjoint from 9 and 2. Sales order 12 gets pending amount and due date,
                // quotation 26 only pending amount, sales 9 both, and challans and returns
                // neither. Every type reaching this block ends with Status.
                if (CompSettings.BillByBill)
                {
                    if (isOrderOrQuotation(voucherType))
                    {
                        headers.Add(col(PendingAmount.Caption, PendingAmount.Width, PendingAmount.Alignment, "Currency", "C6", ref displayOrder,
                            cellStyleKey: "RightAlignedBalanceCellStyle", headerStyleKey: "RightSortableHeaderStyle"));
                    }
                    if (isOrder(voucherType))
                    {
                        headers.Add(col(DueDate.Caption, DueDate.Width, DueDate.Alignment, "Date", "C7", ref displayOrder,
                            cellStyleKey: "GrayTextCellStyle"));
                    }
                    if (voucherType == 9 || voucherType == 2)
                    {
                        headers.Add(col(PendingAmount.Caption, PendingAmount.Width, PendingAmount.Alignment, "Currency", "C6", ref displayOrder,
                            cellStyleKey: "RightAlignedBalanceCellStyle", headerStyleKey: "RightSortableHeaderStyle"));
                        headers.Add(col(DueDate.Caption, DueDate.Width, DueDate.Alignment, "Date", "C7", ref displayOrder,
                            cellStyleKey: "GrayTextCellStyle"));
                    }
                    headers.Add(col(Status.Caption, Status.Width, Status.Alignment, "String", "C8", ref displayOrder,
                        headerStyleKey: "SortableHeaderStyle", columnType: "Status"));
                }
                // Payment mode, collapsed, is left out for returns 10 and 3 and for orders and
                // quotations. Challans, invoices, purchase and type 31 keep it.
                if (voucherType != 10 && voucherType != 3 && !isOrderOrQuotation(voucherType))
                {
                    headers.Add(col(PaymentMode.Caption, PaymentMode.Width, PaymentMode.Alignment, "String", "C5", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"));
                }

                if (CompSettings.MultiGodown)
                {
                    headers.Add(col(Warehouse.Caption, Warehouse.Width, Warehouse.Alignment, "String", "C9", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"));
                }

                if (CompSettings.Brokers)
                {
                    headers.Add(col(Salesman.Caption, Salesman.Width, Salesman.Alignment, "String", "C10", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"));
                }
            }

            // Configure status tabs
            List<string> statusTabs;
            // Tab sets by group: "On Acc" appears only for sales, purchase and their returns.
            // Orders, quotations and challans get "Partially", and 31 gets only All and Hold.
            // Other types get an empty list, so no tabs at all.
            if (voucherType == 9 || voucherType == 2)
            {
                statusTabs = new List<string> { "All", "Pending", "Overdue", "Cleared", "On Acc", "Hold" };
            }
            else if (voucherType == 3 || voucherType == 10)
            {
                statusTabs = new List<string> { "All", "New Ref", "Adjusted", "On Acc", "Hold" };
            }
            else if (voucherType == 26 || voucherType == 27 ||
                     voucherType == 12 || voucherType == 13 ||
                     voucherType == 11 || voucherType == 4)
            {
                statusTabs = new List<string> { "All", "Pending", "Partially", "Cleared", "Hold" };
            }
            else if (voucherType == 31)
            {
                statusTabs = new List<string> { "All", "Hold" };
            }
            else
            {
                statusTabs = new List<string>();
            }

            // The search hint chain is tested in order: 31, 13, 12, 10, 3, quotations, then 2.
            // Anything left, such as 9 and challans 11 and 4, reads "Search invoices...".
            var config = new Vch_ListingConfig
            {
                VoucherType = voucherType,
                SearchPlaceholder = voucherType == 31
                    ? "Search purchase indents..."
                    : voucherType == 13
                    ? "Search purchase orders..."
                    : voucherType == 12
                    ? "Search orders..."
                    : voucherType == 10
                    ? "Search purchase returns..."
                    : voucherType == 3
                    ? "Search returns..."
                    : isQuotation(voucherType)
                    ? "Search quotations..."
                    : voucherType == 2
                    ? "Search bills..."
                    : "Search invoices...",
                DateFilterLabel = "Last 30 Days",
                StatusTabs = statusTabs
            };

            // Configure available actions based on voucher type
            switch (voucherType)
            {
                // Sales and sales return are the only lists in this file that start with
                // GenerateEInvoice. getConfig may later remove it along with the e-way bill create
                // action.
                case 9:  // Sales
                case 3:  // Sales Return
                    config.AvailableActions = new List<string>
                    {
                        "PrintPreview", "Duplicate", "CreateEWayBill",
                        "CancelEWayBill", "GenerateEInvoice", "ExportPDF", "CancelInvoice", "Delete"
                    };
                    break;
                case 13: // Purchase Order
                case 12: // Sales Order
                case 26: // Sales Quotation
                case 27: // Purchase Quotation
                    config.AvailableActions = new List<string>
                    {
                        "ExportPDF", "Duplicate", "CancelInvoice","Delete"
                    };
                    break;
                // Sales challan, purchase, purchase return and purchase challan share the same six
                // actions, including both e-way bill actions.
                case 11: // Sales Challan
                    config.AvailableActions = new List<string>
                    {
                        "CreateEWayBill", "CancelEWayBill",
                        "ExportPDF","Duplicate", "CancelInvoice","Delete"
                    };
                    break;
                case 2:  // Purchase
                case 10: // Purchase Return
                    config.AvailableActions = new List<string>
                    {
                        "CreateEWayBill", "CancelEWayBill",
                        "ExportPDF","Duplicate", "CancelInvoice","Delete"
                    };
                    break;
                case 31: // Purchase Indent
                    config.AvailableActions = new List<string>
                    {
                        "ExportPDF", "Duplicate", "CancelInvoice", "Delete"
                    };
                    break;
                case 4: // Purchase Challan
                    config.AvailableActions = new List<string>
                    {
                        "CreateEWayBill", "CancelEWayBill",
                        "ExportPDF","Duplicate", "CancelInvoice", "Delete"
                    };
                    break;
                // Reached only when this method is called directly with a type that has no case
                // above; getConfig never sends such a type here.
                default:
                    config.AvailableActions = new List<string>
                    {
                        "ExportPDF", "Duplicate", "CancelInvoice", "Delete"
                    };
                    break;
            }

            // The item-wise list is built last, after the summary list has finished with the
            // shared counter.
            config.RepId = GetRepId(voucherType);
            config.RepSection = GetRepSection(voucherType);
            config.ColumnHeaders = headers;
            config.ItemWiseColumnHeaders = createItemWiseColumnHeaders(ref displayOrder, voucherType);
            return config;
        }

        /// <summary>
        /// Fixed layout with no setting-dependent columns: from and to warehouse, item, quantity,
        /// unit, price and amount. The argument is only stored and used to look up the report
        /// values, so 5 maps to report 234 and the Quotation section.
        /// </summary>
        public static Vch_ListingConfig getStockTransferConfig(int voucherType)
        {
            int displayOrder = 0;
            var headers = new List<ReportHeaderDTO>
            {
                col(Date.Caption, Date.Width, Date.Alignment, "Date", "C1", ref displayOrder),
                col(VchNo.Caption, VchNo.Width, VchNo.Alignment, "String", "C2", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"),
                col("Voucher Series", 130, "Center", "String", "VchSeriesName", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed"),

                col(FromWarehouse.Caption, FromWarehouse.Width, FromWarehouse.Alignment, "String", "C9", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),
                col(ToWarehouse.Caption, ToWarehouse.Width, ToWarehouse.Alignment, "String", "C10", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),

                col(Item.Caption, Item.Width, Item.Alignment, "String", "C11", ref displayOrder),
                col(Qty.Caption, Qty.Width, Qty.Alignment, "Number", "C12", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                col(Unit.Caption, Unit.Width, Unit.Alignment, "String", "C13", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),

                col(Price.Caption, Price.Width, Price.Alignment, "Currency", "C14", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C4", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle")
            };

            // Both column properties get the same list instance, so adding to or removing from
            // ColumnHeaders also changes ItemWiseColumnHeaders. Presets are hidden and the action
            // list includes the e-way bill pair.
            var config = new Vch_ListingConfig
            {
                VoucherType = voucherType,
                SearchPlaceholder = "Search stock transfers...",
                DateFilterLabel = "Last 30 Days",
                StatusTabs = new List<string> { "All", "Hold" },
                AvailableActions = new List<string>
                {
                    "CreateEWayBill", "CancelEWayBill",
                    "ExportPDF","Duplicate", "CancelInvoice","Delete"
                },
                RepId = GetRepId(voucherType),
                RepSection = GetRepSection(voucherType),
                ColumnHeaders = headers,
                ItemWiseColumnHeaders = headers,
                PresetsIsNotVisible = true
            };
            return config;
        }

        /// <summary>
        /// Builds two lists with the same columns. Each is a separate list with its own DTO
        /// objects, so one can be changed without affecting the other. The collapsed Voucher Series
        /// column comes first here, ahead of Date.
        /// </summary>
        public static Vch_ListingConfig getStockJournalConfig(int voucherType)
        {
            int displayOrder = 0;
            // The generated side binds C11 to C14 and then C4, and the consumed side binds C16 to
            // C19. The captions Price, Amount and Unit Main therefore each appear twice, on
            // different paths.
            var itemsWiseHeaders = new List<ReportHeaderDTO>
            {
                col("Voucher Series", 130, "Center", "String", "VchSeriesName", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed"),
                col(Date.Caption, Date.Width, Date.Alignment, "Date", "C1", ref displayOrder),
                col(VchBillNo.Caption, VchBillNo.Width, VchBillNo.Alignment, "String", "C2", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"),

                col(ItemDetails.Caption, ItemDetails.Width, ItemDetails.Alignment, "String", "C11", ref displayOrder),
                col(QtyGenerated.Caption, QtyGenerated.Width, QtyGenerated.Alignment, "Number", "C12", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                col(UnitMain.Caption, UnitMain.Width, UnitMain.Alignment, "String", "C13", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),
                col(Price.Caption, Price.Width, Price.Alignment, "Currency", "C14", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C4", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                col(QtyConsumed.Caption, QtyConsumed.Width, QtyConsumed.Alignment, "Number", "C16", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                col(UnitMain.Caption, UnitMain.Width, UnitMain.Alignment, "String", "C17", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),
                col(Price.Caption, Price.Width, Price.Alignment, "Currency", "C18", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C19", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle")
            };

            // Resets the counter so the second list is also numbered from 0 and its DisplayOrder
            // values match the first list.
            displayOrder = 0;
            var headers = new List<ReportHeaderDTO>
            {
                col("Voucher Series", 130, "Center", "String", "VchSeriesName", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed"),
                col(Date.Caption, Date.Width, Date.Alignment, "Date", "C1", ref displayOrder),
                col(VchBillNo.Caption, VchBillNo.Width, VchBillNo.Alignment, "String", "C2", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"),

                 col(ItemDetails.Caption, ItemDetails.Width, ItemDetails.Alignment, "String", "C11", ref displayOrder),
                col(QtyGenerated.Caption, QtyGenerated.Width, QtyGenerated.Alignment, "Number", "C12", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                col(UnitMain.Caption, UnitMain.Width, UnitMain.Alignment, "String", "C13", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),
                col(Price.Caption, Price.Width, Price.Alignment, "Currency", "C14", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C4", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                 col(QtyConsumed.Caption, QtyConsumed.Width, QtyConsumed.Alignment, "Number", "C16", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                col(UnitMain.Caption, UnitMain.Width, UnitMain.Alignment, "String", "C17", ref displayOrder,
                    cellStyleKey: "GrayTextCellStyle"),
                col(Price.Caption, Price.Width, Price.Alignment, "Currency", "C18", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C19", ref displayOrder,
                    cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle")
            };

            var config = new Vch_ListingConfig
            {
                VoucherType = voucherType,
                SearchPlaceholder = "Search stock journals...",
                DateFilterLabel = "Last 30 Days",
                StatusTabs = new List<string> { "All", "Hold" },
                AvailableActions = new List<string>
                {
                    "ExportPDF","Duplicate", "CancelInvoice","Delete"
                },
                RepId = GetRepId(voucherType),
                RepSection = GetRepSection(voucherType),
                PresetsIsNotVisible = true,
                ColumnHeaders = headers,
                ItemWiseColumnHeaders = itemsWiseHeaders
            };
            return config;
        }

        /// <summary>
        /// Picks one of three column layouts: contra 15, debit and credit notes 17 and 18, or a
        /// shared layout for journal 16, receipt 14, payment 19 and any other type sent here.
        /// Search hint, tabs and actions follow.
        /// </summary>
        public static Vch_ListingConfig getAccountingVchConfig(int voucherType)
        {
            int displayOrder = 0;
            var headers = new List<ReportHeaderDTO>
            {
                col(Date.Caption, Date.Width, Date.Alignment, "Date", "C1", ref displayOrder),
                col(VchNo.Caption, VchNo.Width, VchNo.Alignment, "String", "C2", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle"),
                col("Voucher Series", 130, "Center", "String", "VchSeriesName", ref displayOrder,
                    cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed"),
            };

            // Contra shows account, debit and credit, with narration and instrument details
            // collapsed and no GST columns.
            if (voucherType == 15) // Contra
            {
                headers.AddRange(new[]
                {
                    col(Account.Caption, Account.Width, Account.Alignment, "String", "C4", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle"),
                    col(DebitRs.Caption, DebitRs.Width, DebitRs.Alignment, "Currency", "C5", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    col(CreditRs.Caption, CreditRs.Width, CreditRs.Alignment, "Currency", "C6", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    col(ShortNarration.Caption, ShortNarration.Width, ShortNarration.Alignment, "String", "C13", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"),
                    col(InstrumentNo.Caption, InstrumentNo.Width, InstrumentNo.Alignment, "String", "C14", ref displayOrder,
                        cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed"),
                    col(InstrumentType.Caption, InstrumentType.Width, InstrumentType.Alignment, "String", "C15", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle", visibility: "Collapsed")
                });
            }
            else if (voucherType == 17 || voucherType == 18) // Debit Note / Credit Note
            {
                // Note tax columns bind CGST to C9 and SGST to C8. Payment amount (C14) and a
                // visible Status column (C15) close the list.
                headers.AddRange(new[]
                {
                    col(GSTNature.Caption, GSTNature.Width, GSTNature.Alignment, "String", "C3", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle", visibility: "Collapsed"),
                    col(Account.Caption, Account.Width, Account.Alignment, "String", "C4", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle"),
                    col(TotalAmount.Caption, TotalAmount.Width, TotalAmount.Alignment, "Currency", "C5", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    col(TaxableAmount.Caption, TaxableAmount.Width, TaxableAmount.Alignment, "Currency", "C6", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(IGST.Caption, IGST.Width, IGST.Alignment, "Currency", "C7", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(CGST.Caption, CGST.Width, CGST.Alignment, "Currency", "C9", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(SGST.Caption, SGST.Width, SGST.Alignment, "Currency", "C8", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(Cess.Caption, Cess.Width, Cess.Alignment, "Currency", "C10", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(AddCess.Caption, AddCess.Width, AddCess.Alignment, "Currency", "C11", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(OtherAmount.Caption, OtherAmount.Width, OtherAmount.Alignment, "Currency", "C12", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(ShortNarration.Caption, ShortNarration.Width, ShortNarration.Alignment, "String", "C13", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: "Collapsed"),
                    col(PaymentAmount.Caption, PaymentAmount.Width, PaymentAmount.Alignment, "Currency", "C14", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    col(Status.Caption, Status.Width, Status.Alignment, "String", "C15", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle", headerStyleKey: "SortableHeaderStyle", columnType: "Status")
                });
            }
            else
            {
                // True for 14, 19 and 16. It collapses GST Nature here and Short Narration below;
                // both stay visible for any other type that reaches this branch.
                var hasOnlyDrEntries = voucherType == 14 ||
                                    voucherType == 19 ||
                                    voucherType == 16;
                headers.Add(
                    col(GSTNature.Caption, GSTNature.Width, GSTNature.Alignment, "String", "C3", ref displayOrder,
                    cellStyleKey: "DarkTextCellStyle", visibility: hasOnlyDrEntries ? "Collapsed" : "Visible"));
                var isReceipt = voucherType == 14 || voucherType == 19;
                // False only for receipt or payment (14, 19) with double entry off, which then
                // gets the Mode/Account/Amount layout. Journal 16, double-entry receipts and
                // payments, and other types get Account/Debit/Credit.
                var onlyAmountField = voucherType == 16 || !isReceipt || (isReceipt && CompSettings.DoubleEntry);

                if (onlyAmountField)
                {
                    // Account is C4, Debit C5 and Credit C6 in this layout.
                    headers.AddRange(new[]
                    {
                    col(Account.Caption, Account.Width, Account.Alignment, "String", "C4", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle"),
                    col(DebitRs.Caption, DebitRs.Width, DebitRs.Alignment, "Currency", "C5", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    col(CreditRs.Caption, CreditRs.Width, CreditRs.Alignment, "Currency", "C6", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),

                    });
                }
                else
                {
                    // Binding paths differ from the branch above: Mode is C5, Account C6 and
                    // Amount C4. The same path names therefore carry different data depending on
                    // the double-entry setting.
                    headers.AddRange(new[]
                    {
                    col(Mode.Caption, Mode.Width, Mode.Alignment, "String", "C5", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle"),
                    col(Account.Caption, Account.Width, Account.Alignment, "String", "C6", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle"),
                    col(Amount.Caption, Amount.Width, Amount.Alignment, "Currency", "C4", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle"),
                    });
                }

                // These tax columns all start collapsed. Here CGST binds to C10 and SGST to C9,
                // the reverse of the note layout's C9 and C8.
                headers.AddRange(new[]
                {

                    col(TaxableAmount.Caption, TaxableAmount.Width, TaxableAmount.Alignment, "Currency", "C7", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(IGST.Caption, IGST.Width, IGST.Alignment, "Currency", "C8", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(CGST.Caption, CGST.Width, CGST.Alignment, "Currency", "C10", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(SGST.Caption, SGST.Width, SGST.Alignment, "Currency", "C9", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(Cess.Caption, Cess.Width, Cess.Alignment, "Currency", "C11", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),
                    col(AddCess.Caption, AddCess.Width, AddCess.Alignment, "Currency", "C12", ref displayOrder,
                        cellStyleKey: "RightAlignedAmountCellStyle", headerStyleKey: "RightSortableHeaderStyle", visibility: "Collapsed"),

                    col(ShortNarration.Caption, ShortNarration.Width, ShortNarration.Alignment, "String", "C13", ref displayOrder,
                        cellStyleKey: "GrayTextCellStyle", visibility: hasOnlyDrEntries ? "Collapsed" : "Visible")
                });

                // Instrument number and type, both collapsed, are added for journal, receipt and
                // payment only.
                if (voucherType == 16 ||
                    voucherType == 14 || voucherType == 19)
                {
                    headers.AddRange(new[]
                    {
                        col(InstrumentNo.Caption, InstrumentNo.Width, InstrumentNo.Alignment, "String", "C14", ref displayOrder,
                            cellStyleKey: "MediumDarkTextCellStyle", visibility: "Collapsed"),
                        col(InstrumentType.Caption, InstrumentType.Width, InstrumentType.Alignment, "String", "C15", ref displayOrder,
                            cellStyleKey: "DarkTextCellStyle", visibility: "Collapsed")
                    });
                }

                // Only receipts and payments get a Status column here, bound to C16.
                if (voucherType == 14 || voucherType == 19)
                {
                    headers.Add(col(Status.Caption, Status.Width, Status.Alignment, "String", "C16", ref displayOrder,
                        cellStyleKey: "DarkTextCellStyle", headerStyleKey: "SortableHeaderStyle", columnType: "Status"));
                }
            }

            // Types without a case get the generic "Search vouchers..." hint.
            string searchPlaceholder;
            switch (voucherType)
            {
                case 16: // Journal
                    searchPlaceholder = "Search journals...";
                    break;
                case 14: // Receipt
                    searchPlaceholder = "Search receipts...";
                    break;
                case 19: // Payment
                    searchPlaceholder = "Search payments...";
                    break;
                case 15: // Contra
                    searchPlaceholder = "Search contra...";
                    break;
                case 17: // Debit Note
                    searchPlaceholder = "Search debit notes...";
                    break;
                case 18: // Credit Note
                    searchPlaceholder = "Search credit notes...";
                    break;
                default:
                    searchPlaceholder = "Search vouchers...";
                    break;
            }

            // Journal and contra get an empty list rather than null, so no tabs are shown.
            // Receipts and payments split into PDC and Regular, and notes use the
            // pending/partially/cleared set plus "N/A".
            List<string> statusTabs;
            switch (voucherType)
            {
                case 19: // Payment
                    statusTabs = new List<string> { "All", "PDC", "Regular" };
                    break;
                case 14: // Receipt
                    statusTabs = new List<string> { "All", "PDC", "Regular" };
                    break;
                case 16: // Journal
                    statusTabs = new List<string>();
                    break;
                case 15: // Contra
                    statusTabs = new List<string>();
                    break;
                case 17: // Debit Note
                    statusTabs = new List<string>() { "All", "Pending", "Partially", "Cleared", "N/A" };
                    break;
                case 18: // Credit Note
                    statusTabs = new List<string>() { "All", "Pending", "Partially", "Cleared", "N/A" };
                    break;
                default:
                    statusTabs = new List<string> { "All", "Hold" };
                    break;
            }
            // Every accounting type gets the same six actions, including OpenPDF and PrintPreview,
            // and the same list instance goes into both column properties.
            var config = new Vch_ListingConfig
            {
                VoucherType = voucherType,
                SearchPlaceholder = searchPlaceholder,
                DateFilterLabel = "Last 30 Days",
                StatusTabs = statusTabs,
                AvailableActions = new List<string>
                {
                    "PrintPreview", "Duplicate", "ExportPDF",
                    "OpenPDF", "CancelInvoice","Delete"
                },
                ColumnHeaders = headers,
                ItemWiseColumnHeaders = headers,
                PresetsIsNotVisible = true,
                RepId = GetRepId(voucherType),
                RepSection = GetRepSection(voucherType)
            };

            return config;
        }

        /// <summary>
        /// Entry point: picks the builder for the type, then adjusts the action list. Unknown types
        /// get the config built for 9, so VoucherType, RepId, columns and search hint all follow
        /// sales.
        /// </summary>
        public static Vch_ListingConfig getConfig(int voucherType)
        {
            Vch_ListingConfig config;
            switch (voucherType)
            {
                case 9:  // Sales
                    config = getVchHeadersConfig(9);
                    break;
                case 3:  // Sales Return
                    config = getVchHeadersConfig(3);
                    break;
                case 26: // Sales Quotation
                    config = getVchHeadersConfig(26);
                    break;
                case 27: // Purchase Quotation
                    config = getVchHeadersConfig(27);
                    break;
                case 2:  // Purchase
                    config = getVchHeadersConfig(2);
                    break;
                case 10: // Purchase Return
                    config = getVchHeadersConfig(10);
                    break;
                case 12: // Sales Order
                    config = getVchHeadersConfig(12);
                    break;
                case 13: // Purchase Order
                    config = getVchHeadersConfig(13);
                    break;
                case 11: // Sales Challan
                    config = getVchHeadersConfig(11);
                    break;
                case 4: // Purchase Challan
                    config = getVchHeadersConfig(4);
                    break;
                case 31: // Purchase Indent
                    config = getVchHeadersConfig(31);
                    break;
                // Stock transfer, stock journal and the six accounting types each go to their own
                // builder; the cases above all go to getVchHeadersConfig.
                case 5: // Stock Transfer
                    config = getStockTransferConfig(5);
                    break;
                case 8: // Stock Journal
                    config = getStockJournalConfig(8);
                    break;
                case 16: // Journal
                    config = getAccountingVchConfig(16);
                    break;
                case 14: // Receipt
                    config = getAccountingVchConfig(14);
                    break;
                case 19: // Payment
                    config = getAccountingVchConfig(19);
                    break;
                case 15: // Contra
                    config = getAccountingVchConfig(15);
                    break;
                case 17: // Debit
                    config = getAccountingVchConfig(17);
                    break;
                case 18: // Credit
                    config = getAccountingVchConfig(18);
                    break;
                default:
                    config = getVchHeadersConfig(9);
                    break;
            }

            // Every list e-mails a voucher's PDF beside its PDF export.
            config?.AvailableActions?.Insert(config.AvailableActions.IndexOf("ExportPDF") + 1, "SendEmail");

            // Remove E-Invoice/EWB create actions for DEMO_COPY or when subscription doesn't have the feature.
            if (config?.AvailableActions != null)
            {
                // A demo copy or a disabled BMG_EWB_E_INVOICE feature drops the create actions and
                // GenerateEInvoice but leaves CancelEWayBill, which only the service check further
                // down removes.
                if (GlobalVars.DEMO_COPY || !FeatureGate.IsEnabled("BMG_EWB_E_INVOICE"))
                {
                    config.AvailableActions.RemoveAll(a =>
                        a == "CreateEWayBill" || a == "GenerateEWayBill" || a == "GenerateEInvoice");
                }
            }

            // Remove E-Way Bill generate actions if feature is not available
            if (config?.AvailableActions != null)
            {
                // The service is asked only when a create action survived the step above, so lists
                // without one skip the call.
                if (config.AvailableActions.Contains("CreateEWayBill") || config.AvailableActions.Contains("GenerateEWayBill"))
                {
                    if (!EWayBillCancelService.isFeatureAvailable())
                    {
                        config.AvailableActions.RemoveAll(a =>
                            a == "CreateEWayBill" || a == "GenerateEWayBill");
                    }
                }
            }

            // Remove E-Invoice Action if feature is not available 
            if (config?.AvailableActions != null && config.AvailableActions.Contains("GenerateEInvoice"))
            {
                // GenerateEInvoice needs both GST India applicability and the e-invoice
                // requirement, and is dropped for dealer type 1. Only sales 9 and sales return 3
                // start with it.
                if (!CompSettings.ApplicableGSTIndia || !CompSettings.EInvoiceReq || CompSettings.TypeOfDealer == 1)
                {
                    config.AvailableActions.RemoveAll(a =>
                        a == "GenerateEInvoice");
                }
            }

            // Remove E-Way Bill Cancel actions if feature is not available
            if (config?.AvailableActions != null && config.AvailableActions.Contains("CancelEWayBill"))
            {
                // Cancel uses the same service check as create, so when the service reports
                // unavailable both disappear; when only the demo flag or feature gate blocks,
                // cancel stays.
                if (!EWayBillCancelService.isFeatureAvailable())
                {
                    config.AvailableActions.RemoveAll(a =>
                        a == "CancelEWayBill");
                }
            }

            // Example for sales 9 with all features on: PrintPreview, Duplicate, CreateEWayBill,
            // CancelEWayBill, GenerateEInvoice, ExportPDF, SendEmail, CancelInvoice, Delete. On a
            // demo copy with the service available, CreateEWayBill and GenerateEInvoice are gone
            // and the remaining seven keep their order.
            return config;
        }
    }
}
