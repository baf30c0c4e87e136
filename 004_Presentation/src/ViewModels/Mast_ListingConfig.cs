/*
 * Builds the column layout, search hint and status tabs for a master listing screen, choosing a
 * builder by an integer master type. getConfig is the only public entry point. It switches on the
 * type and calls a private builder, which lists its columns through the col helper. A local
 * counter, passed by reference into col, stamps each column's DisplayOrder in the order the
 * columns are added. Shared ColumnDef fields supply caption, width and alignment for columns that
 * several listings reuse, and company settings read at call time decide which columns show and
 * which status tabs appear. Every call returns a new object with new lists.
 */
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Configuration class for Mast_Listing View
    /// Defines column configurations and master-specific listing behaviors
    /// </summary>
    public class Mast_ListingConfig
    {
        /// <summary>
        /// Hint text for the listing's search box. Each builder sets a fixed text, except the
        /// sale/purchase type builder, which chooses one of two texts by master type.
        /// </summary>
        public string SearchPlaceholder { get; set; }

        /// <summary>
        /// Tab captions for filtering by status. Builders give either the single tab "All" or the
        /// three tabs "All", "Active", "Inactive". The account and item listings choose between
        /// these two sets by CompSettings.BillByBill.
        /// </summary>
        public List<string> StatusTabs { get; set; }

        /// <summary>
        /// Columns in display order; each entry's DisplayOrder equals its index in this list,
        /// because every builder numbers columns from zero as it adds them. BindingPath ("C1",
        /// "C2", ...) is set separately and need not follow that order.
        /// </summary>
        public List<ReportHeaderDTO> ColumnHeaders { get; set; }

        #region Master Column Definitions

        // Helper to create columns with incremental display order
        private static ReportHeaderDTO col(string caption, double width, string alignment, string dataType, string bindingPath, 
            ref int displayOrder, string cellStyleKey = "DarkTextCellStyle", string headerStyleKey = "SortableHeaderStyle",
            bool canUserSort = true, string visibility = "Visible", string columnType = "Text")
        {
            // Post-increment on the ref counter gives this column the current value and advances
            // the caller's counter, so successive calls number columns 0, 1, 2 and so on. Example:
            // orderIndex 0 goes in, DisplayOrder 0 comes out, and orderIndex becomes 1. Because
            // the counter lives in the caller, a column added later with cols.Add continues the
            // same sequence. The defaults give a dark text cell, a sortable header, a visible
            // column and the column type "Text".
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
        /// Get configuration based on Master Type
        /// </summary>
        public static Mast_ListingConfig getConfig(int masterType)
        {
            // Only the listed integer values have their own layout, and several values share one
            // builder; the case comments name the master each value stands for.
            switch (masterType)
            {
                //1. Account Master
                case 2: // ModelMasterCreation.Ledger
                    return getAccountMasterConfig();

                //2. Item Master
                case 6: // ModelMasterCreation.StockItem
                    return getItemMasterConfig();

                //3. Group Master (Account Group, Inventory Group, Cost Group, Pos Item Group)
                case 1:  // ModelMasterCreation.AccountGroup
                case 3:  // ModelMasterCreation.StockGroup
                case 5:  // ModelMasterCreation.CostGroup
                case 10: // ModelMasterCreation.PosItemSubGroup
                    // The account group, stock group, cost group and POS item sub-group masters
                    // all land here, so they get identical columns, the same "Search Group..."
                    // hint and all three status tabs.
                    return getGroupMasterConfig();

                //4. Unit Master
                case 8: // ModelMasterCreation.Unit
                    return getUnitMasterConfig();

                //5. Cost Center Master
                case 4: // ModelMasterCreation.CostCenter
                    return getCostCenterMasterConfig();

                //6. Bill Sundry Master
                case 9: // ModelMasterCreation.billSundry
                    return getBillSundryMasterConfig();

                //7. Sale / Purchase Type Master
                case 13: // ModelMasterCreation.SaleType
                case 14: // ModelMasterCreation.PurchaseType
                    // The master type is passed on because this one builder serves both sale and
                    // purchase types and uses the value only to choose the search hint.
                    return getSalePurchaseTypeMasterConfig(masterType);

                //8. Material Centre Master
                case 11: // ModelMasterCreation.MaterialCentre
                    return getMaterialCentreMasterConfig();

                //9. Tax Category Master
                case 25: // ModelMasterCreation.TaxCategories
                    return getTaxCategoryMasterConfig();

                //10. Broker Master
                case 19: // ModelMasterCreation.Broker
                    return getBrokerMasterConfig();

                //11. Country Master
                case 55: // ModelMasterCreation.Country
                    return getCountryMasterConfig();

                //12. State Master
                case 56: // ModelMasterCreation.State
                    return getStateMasterConfig();

                //13. TDS Section Master
                case 22: // ModelMasterCreation.TDSSection
                    return getTdsMasterConfig();

                //14. Simple Master Listings (Name only)
                case 70: // ModelMasterCreation.AcgCategory
                    // These four masters all get the single-name layout from
                    // getSimpleShortMasterConfig and differ only in their search hint.
                    return getAccCategoryMasterConfig();
                case 69: // ModelMasterCreation.StockCategory (Item Categories)
                    return getItemCategoryMasterConfig();
                case 52: // ModelMasterCreation.ReferenceGroup
                    return getReferenceGroupMasterConfig();
                case 26: // ModelMasterCreation.MasterSeriesGroup
                    return getMasterSeriesGroupMasterConfig();

                //15. Discount Master Listing
                case 30: // ModelMasterCreation.DiscStructure
                    return getDiscountMasterConfig();

                //16. Markup Master Listing
                case 31: // ModelMasterCreation.MarkupStructure
                    return getMarkupMasterConfig();

                //17. Scheme Master Listing
                case 32: // ModelMasterCreation.Scheme
                    return getSchemeMasterConfig();

                // Any master type not matched above, such as 0 or 7, falls back to the account
                // listing rather than failing, so this method never returns null.
                default:
                    return getAccountMasterConfig();
            }
        }

        /// <summary>
        /// Account listing with 28 columns bound C1 to C28 in order. Name, alias, group and status
        /// always show. The type column shows only when CompanyConfig.applicableGSTIndia holds, the
        /// category column shows only when CompSettings.MaintainAccCategory holds, and every other
        /// column starts collapsed.
        /// </summary>
        private static Mast_ListingConfig getAccountMasterConfig()
        {
            // Counter shared by every col call below. It starts at 0, so the first column (C1)
            // gets DisplayOrder 0 and the last (C28) gets 27.
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(group.Caption, group.Width, group.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(type.Caption, type.Width, type.Alignment, "String", "C4", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, CompanyConfig.applicableGSTIndia ? "Visible" : "Collapsed"),
                
                col("GSTIN", 150, "Left", "String", "C5", ref orderIndex, "MediumDarkTextCellStyle", "SortableHeaderStyle", true, CompanyConfig.applicableGSTIndia ? "Collapsed" : "Collapsed"),
                col("Op. Balance", 130, "Right", "String", "C6", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col(status.Caption, status.Width, status.Alignment, "String", "C7", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible", "Status"),
                col("Filing Frequency", 150, "Left", "String", "C8", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, CompanyConfig.applicableGSTIndia ? "Collapsed" : "Collapsed"),
                col("Email", 200, "Left", "String", "C9", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Bank Name", 150, "Left", "String", "C10", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Bank A/c No.", 150, "Left", "String", "C11", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Beneficiary Name", 180, "Left", "String", "C12", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("IFSC", 120, "Left", "String", "C13", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Country", 120, "Left", "String", "C14", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Distance", 110, "Right", "String", "C15", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, CompSettings.EWayBillReqd ? "Collapsed" : "Collapsed"),
                col("PAN", 120, "Left", "String", "C16", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Print Name", 200, "Left", "String", "C17", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("State", 120, "Left", "String", "C18", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Transport", 150, "Left", "String", "C19", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Category", 120, "Left", "String", "C20", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, CompSettings.MaintainAccCategory ? "Visible" : "Collapsed"),
                col("MSME Type", 100, "Left", "String", "C21", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Udyam No.", 150, "Left", "String", "C22", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("OF-1", 120, "Left", "String", "C23", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("OF-2", 120, "Left", "String", "C24", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Credit Days (Sale)", 145, "Right", "String", "C25", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, CompSettings.CreditLimits ? "Collapsed" : "Collapsed"),
                col("Credit Days (Purchase)", 170, "Right", "String", "C26", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, CompSettings.CreditLimits ? "Collapsed" : "Collapsed"),
                col("DL No.1", 120, "Left", "String", "C27", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("DL No.2", 120, "Left", "String", "C28", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed")
            };

            // When CompSettings.BillByBill holds, the listing offers "All", "Active" and
            // "Inactive"; otherwise it offers only "All". The status column above is visible in
            // both cases.
            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Account...",
                StatusTabs = CompSettings.BillByBill ? new List<string> { "All", "Active", "Inactive" } : new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Item listing with 23 columns. Item name, alias, group, main unit and sale price show.
        /// The category caption comes from CompSettings.ItemCategoryCaption, falling back to
        /// "Category" when that is null or empty. Binding paths run C1 to C24 with no C16, so from
        /// Purchase Price on, DisplayOrder is two below the binding number; Purchase Price, for
        /// example, has order 15 and binding C17.
        /// </summary>
        private static Mast_ListingConfig getItemMasterConfig()
        {
            // Starts at 0, so the last column, status, ends with DisplayOrder 22.
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(itemName.Caption, itemName.Width, itemName.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(group.Caption, group.Width, group.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(unit.Caption, unit.Width, unit.Alignment, "String", "C4", ref orderIndex, "MediumDarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(salePrice.Caption, salePrice.Width, salePrice.Alignment, "String", "C5", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Visible"),
                col("Op. Stock", 120, "Right", "String", "C6", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col("Tax Category", 120, "Left", "String", "C7", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, CompanyConfig.applicableGSTIndia ? "Collapsed" : "Collapsed"),
                col("HSN/SAC Code", 120, "Left", "String", "C8", ref orderIndex, "MediumDarkTextCellStyle", "SortableHeaderStyle", true, CompanyConfig.applicableGSTIndia ? "Collapsed" : "Collapsed"),
                col("Desc1", 150, "Left", "String", "C9", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Desc2", 150, "Left", "String", "C10", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Print Name", 200, "Left", "String", "C11", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Purc. Comp. Disc.", 174, "Left", "String", "C12", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Sale Comp. Disc.", 170, "Left", "String", "C13", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Min. Sales Price", 150, "Right", "String", "C14", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col("MRP", 100, "Right", "String", "C15", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col("Purchase Price", 146, "Right", "String", "C17", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col(string.IsNullOrEmpty(CompSettings.ItemCategoryCaption) ? "Category" : CompSettings.ItemCategoryCaption, 130, "Left", "String", "C18", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Alt Unit", 90, "Left", "String", "C19", ref orderIndex, "MediumDarkTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Con. Factor", 130, "Right", "String", "C20", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col("CF Mode", 100, "Left", "String", "C21", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Collapsed"),
                col("Sale Disc %", 130, "Right", "String", "C22", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col("Purc Disc %", 130, "Right", "String", "C23", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Collapsed"),
                col(status.Caption, status.Width, status.Alignment, "String", "C24", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, CompSettings.BillByBill ? "Visible" : "Collapsed", "Status")
            };

            // Same tab rule as the account listing. Here, unlike the account listing, the status
            // column is also tied to CompSettings.BillByBill, so tabs and column appear or vanish
            // together.
            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Item...",
                StatusTabs = CompSettings.BillByBill ? new List<string> { "All", "Active", "Inactive" } : new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Group listing with name, alias, primary group, under-group and status, all visible. The
        /// primary column binds C4 but is added third, so it gets DisplayOrder 2, while the
        /// under-group column bound to C3 gets 3. Display position follows list order, not binding
        /// path.
        /// </summary>
        private static Mast_ListingConfig getGroupMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(groupName.Caption, groupName.Width, groupName.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(primaryGroup.Caption, primaryGroup.Width, primaryGroup.Alignment, "String", "C4", ref orderIndex, "MediumDarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(parentGroup.Caption, parentGroup.Width, parentGroup.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(status.Caption, status.Width, status.Alignment, "String", "C5", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible", "Status")
            };

            // Group masters always offer all three status tabs, whatever the company settings.
            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Group...",
                StatusTabs = new List<string> { "All", "Active", "Inactive" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Unit listing with name, alias and print name always present, plus up to three UQC
        /// columns depending on company settings.
        /// </summary>
        private static Mast_ListingConfig getUnitMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(printName.Caption, printName.Width, printName.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            // The UQC columns are added only for GST-India companies, and within that the e-way
            // bill and e-invoice columns each need their own setting. Each keeps a fixed binding
            // path (C4, C5, C6), but its DisplayOrder comes from the counter, so it depends on
            // which columns were added. Example: with e-invoice on and e-way bill off, UQC (GST)
            // gets order 3 and UQC (E-Invoice) gets 4 while bound to C6.
            if (CompanyConfig.applicableGSTIndia)
            {
                cols.Add(col("UQC (GST)", 120, "Left", "String", "C4", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"));
                if (CompSettings.EWayBillReqd)
                {
                    cols.Add(col("UQC (E-Way Bill)", 130, "Left", "String", "C5", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"));
                }

                if (CompSettings.EInvoiceReq)
                {
                    cols.Add(col("UQC (E-Invoice)", 130, "Left", "String", "C6", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"));
                }
            }

            // Units have no status column and offer only the "All" tab.
            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Unit...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Cost centre listing with five always-visible columns. The opening debit and credit
        /// balances are right-aligned in amount style under right-aligned sortable headers. There
        /// is no status column and only the "All" tab.
        /// </summary>
        private static Mast_ListingConfig getCostCenterMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(parentGroup.Caption, parentGroup.Width, parentGroup.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(opBalDr.Caption, opBalDr.Width, opBalDr.Alignment, "String", "C4", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Visible"),
                col(opBalCr.Caption, opBalCr.Width, opBalCr.Alignment, "String", "C5", ref orderIndex, "RightAlignedAmountCellStyle", "RightSortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Cost Center...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Bill sundry listing with name, alias and status, and all three status tabs.
        /// </summary>
        private static Mast_ListingConfig getBillSundryMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(status.Caption, status.Width, status.Alignment, "String", "C3", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible", "Status")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Bill Sundry...",
                StatusTabs = new List<string> { "All", "Active", "Inactive" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// One column set serves both sale and purchase type masters: name, the inter-state/local
        /// region column bound to C2, and status.
        /// </summary>
        private static Mast_ListingConfig getSalePurchaseTypeMasterConfig(int masterType)
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(taxRegion.Caption, taxRegion.Width, taxRegion.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(status.Caption, status.Width, status.Alignment, "String", "C3", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible", "Status")
            };

            // The sale type hint is used only when masterType equals MasterConstants.ST_MAST. Any
            // other value that reaches here, including the purchase type case, gets the purchase
            // hint.
            string placeholder = masterType == MasterConstants.ST_MAST ? "Search Sale Type..." : "Search Purchase Type...";
            return new Mast_ListingConfig
            {
                SearchPlaceholder = placeholder,
                StatusTabs = new List<string> { "All", "Active", "Inactive" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Material centre listing with name, alias, under-group and status, all visible, and three
        /// status tabs. Its search hint is the fixed text below.
        /// </summary>
        private static Mast_ListingConfig getMaterialCentreMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(parentGroup.Caption, parentGroup.Width, parentGroup.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(status.Caption, status.Width, status.Alignment, "String", "C4", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible", "Status")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Warehouse...",
                StatusTabs = new List<string> { "All", "Active", "Inactive" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Tax category listing with a single name column at the shared name width of 250, whereas
        /// getSimpleShortMasterConfig uses 300.
        /// </summary>
        private static Mast_ListingConfig getTaxCategoryMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Tax Category...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Broker listing with name, alias, mobile, Whatsapp, email and status, all visible, and
        /// three status tabs.
        /// </summary>
        private static Mast_ListingConfig getBrokerMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(mobile.Caption, mobile.Width, mobile.Alignment, "String", "C3", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(whatsapp.Caption, whatsapp.Width, whatsapp.Alignment, "String", "C4", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(email.Caption, email.Width, email.Alignment, "String", "C5", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(status.Caption, status.Width, status.Alignment, "String", "C6", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible", "Status")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Salesman...",
                StatusTabs = new List<string> { "All", "Active", "Inactive" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Country listing: the name column always, plus the country code column only on one
        /// setting.
        /// </summary>
        private static Mast_ListingConfig getCountryMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(countryNameCol.Caption, countryNameCol.Width, countryNameCol.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            // The country code column is added only when CompSettings.EInvoiceReq holds. It then
            // takes DisplayOrder 1 after the name at 0; otherwise the listing has a single column.
            if (CompSettings.EInvoiceReq)
            {
                cols.Add(col(countryCodeCol.Caption, countryCodeCol.Width, countryCodeCol.Alignment, "String", "C2", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"));
            }

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Country...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// State listing with name and state code, both visible and both in dark text, and only the
        /// "All" tab.
        /// </summary>
        private static Mast_ListingConfig getStateMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(stateNameCol.Caption, stateNameCol.Width, stateNameCol.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(stateCodeCol.Caption, stateCodeCol.Width, stateCodeCol.Alignment, "String", "C2", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search State...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// TDS listing with the same shape as the state layout: a 300-wide name column and a
        /// 100-wide section code column.
        /// </summary>
        private static Mast_ListingConfig getTdsMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(tdsNameCol.Caption, tdsNameCol.Width, tdsNameCol.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(sectionCodeCol.Caption, sectionCodeCol.Width, sectionCodeCol.Alignment, "String", "C2", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search TDS...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Builds a one-column layout for masters listed by name only. It uses the shared name
        /// caption but a fixed width of 300 instead of the name ColumnDef's 250. The caller
        /// supplies only the search hint; the tabs are always just "All".
        /// </summary>
        private static Mast_ListingConfig getSimpleShortMasterConfig(string searchPlaceholder)
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, 300, "Left", "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = searchPlaceholder,
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// This and the next three wrappers differ only in the hint they pass to
        /// getSimpleShortMasterConfig.
        /// </summary>
        private static Mast_ListingConfig getAccCategoryMasterConfig()
        {
            return getSimpleShortMasterConfig("Search Account Category...");
        }

        private static Mast_ListingConfig getItemCategoryMasterConfig()
        {
            return getSimpleShortMasterConfig("Search Item Category...");
        }

        private static Mast_ListingConfig getReferenceGroupMasterConfig()
        {
            return getSimpleShortMasterConfig("Search Reference Group...");
        }

        private static Mast_ListingConfig getMasterSeriesGroupMasterConfig()
        {
            return getSimpleShortMasterConfig("Search Master Series Group...");
        }

        /// <summary>
        /// Discount structure listing with a single name column at the shared 250 width and only
        /// the "All" tab.
        /// </summary>
        private static Mast_ListingConfig getDiscountMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Discount Structure...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Markup structure listing, built the same way as the discount listing apart from its
        /// search hint.
        /// </summary>
        private static Mast_ListingConfig getMarkupMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Markup Structure...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Price category listing with name and alias columns and only the "All" tab.
        /// </summary>
        private static Mast_ListingConfig getPriceCategoryMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Price Category...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }

        /// <summary>
        /// Scheme listing with name and alias columns and only the "All" tab.
        /// </summary>
        private static Mast_ListingConfig getSchemeMasterConfig()
        {
            int orderIndex = 0;
            var cols = new List<ReportHeaderDTO>
            {
                col(name.Caption, name.Width, name.Alignment, "String", "C1", ref orderIndex, "DarkTextCellStyle", "SortableHeaderStyle", true, "Visible"),
                col(alias.Caption, alias.Width, alias.Alignment, "String", "C2", ref orderIndex, "GrayTextCellStyle", "SortableHeaderStyle", true, "Visible")
            };

            return new Mast_ListingConfig
            {
                SearchPlaceholder = "Search Scheme...",
                StatusTabs = new List<string> { "All" },
                ColumnHeaders = cols
            };
        }
        #endregion

        #region Properties
        /// <summary>
        /// Defaults to true. None of the builders here assign it, so each config returned by
        /// getConfig carries true unless the caller changes it.
        /// </summary>
        public bool PresetsIsNotVisible { get; set; } = true;
        #endregion

        #region Column Definitions
        /// <summary>
        /// Shared caption, width and alignment triples, which the builders read through Caption,
        /// Width and Alignment. As static readonly fields they are set during the type's static
        /// initialization before any static method here runs, so declaring them below the builders
        /// is fine. They are shared by every call, and col assigns their values to the properties
        /// of each new ReportHeaderDTO.
        /// </summary>
        private static readonly ColumnDef name = new ColumnDef("Name", 250, "Left");
        private static readonly ColumnDef alias = new ColumnDef("Alias", 150, "Left");
        private static readonly ColumnDef type = new ColumnDef("Type", 120, "Left");
        private static readonly ColumnDef group = new ColumnDef("Group", 150, "Left");
        private static readonly ColumnDef gstin = new ColumnDef("GSTIN", 130, "Center");
        private static readonly ColumnDef opBal = new ColumnDef("Op. Balance", 120, "Right");
        /// <summary>
        /// Used by every status column; those columns also pass "Status" as the column type instead
        /// of the default "Text".
        /// </summary>
        private static readonly ColumnDef status = new ColumnDef("Status", 90, "Center");
        private static readonly ColumnDef itemName = new ColumnDef("Item Name", 250, "Left");
        private static readonly ColumnDef unit = new ColumnDef("Main Unit", 100, "Center");
        private static readonly ColumnDef salePrice = new ColumnDef("Sale Price", 120, "Right");
        private static readonly ColumnDef stock = new ColumnDef("Main Qty", 100, "Right");
        /// <summary>
        /// Same caption, width and alignment as name, but kept as its own field for the group
        /// listing.
        /// </summary>
        private static readonly ColumnDef groupName = new ColumnDef("Name", 250, "Left");
        private static readonly ColumnDef parentGroup = new ColumnDef("Under Group", 200, "Left");
        private static readonly ColumnDef primaryGroup = new ColumnDef("Primary", 100, "Center");
        private static readonly ColumnDef printName = new ColumnDef("Print Name", 200, "Left");
        private static readonly ColumnDef opBalDr = new ColumnDef("Op. Bal.(Dr)", 100, "Right");
        private static readonly ColumnDef opBalCr = new ColumnDef("Op. Bal.(Cr)", 100, "Right");
        private static readonly ColumnDef taxRegion = new ColumnDef("Inter-State/Local", 200, "Left");
        private static readonly ColumnDef mobile = new ColumnDef("Mobile", 150, "Left");
        private static readonly ColumnDef whatsapp = new ColumnDef("Whatsapp", 150, "Left");
        private static readonly ColumnDef email = new ColumnDef("Email", 250, "Left");
        /// <summary>
        /// The country, state and TDS name columns use a width of 300, wider than the shared name
        /// column's 250.
        /// </summary>
        private static readonly ColumnDef countryNameCol = new ColumnDef("Name", 300, "Left");
        private static readonly ColumnDef countryCodeCol = new ColumnDef("Country Code", 100, "Left");
        private static readonly ColumnDef stateNameCol = new ColumnDef("Name", 300, "Left");
        private static readonly ColumnDef stateCodeCol = new ColumnDef("State Code", 100, "Left");
        private static readonly ColumnDef tdsNameCol = new ColumnDef("Name", 300, "Left");
        private static readonly ColumnDef sectionCodeCol = new ColumnDef("Section Code", 100, "Left");
        #endregion
    }
}
