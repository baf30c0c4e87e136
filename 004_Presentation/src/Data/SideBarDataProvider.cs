/*
 * Builds the side-bar menu model for the WPF shell in one of two forms: a short fixed menu for
 * before login, and a large menu for after login that depends on permissions and settings.
 * GetSideBarData picks the form. Each builder creates a new SideBarViewModel, reloads the shared
 * chevron and plus bitmaps into instance fields, then adds top-level items and their nested
 * children in call order. Each returned item is kept in a local so it can be the parent of the
 * next level. After login, each node's visibility is worked out once, at build time, from
 * MenuService.showNode, FeatureGate flags, the create-permission policies and company settings in
 * Controller.Constants, so the tree shows the state at the moment of the call. The post-login tree
 * then goes through menu-rights JSON generation and HideEmptyParents before it is returned.
 */
using System;
using System.Windows.Media.Imaging;
using Controller;
using Controller.Constants;
using Controller.Services;
using Domain.Enums;
using Domain.Users.Policies;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Authorization;
using Controller.Interfaces;
using Controller.Registry;
using Constants = Controller.Constants;

namespace Presentation.Data
{
    /// <summary>
    /// The only state kept between calls is the four shared icon bitmaps, and each build overwrites
    /// them. Everything else comes from static settings, policies and services read during the
    /// build. Two calls can therefore return different trees if any of those sources change in
    /// between.
    /// </summary>
    public class SideBarDataProvider
    {
        /// <summary>
        /// Chevron for the collapsed state, passed to every expandable node. Both builders reassign
        /// it before adding items. If LoadImage fails it is null, and the nodes simply get a null
        /// arrow image.
        /// </summary>
        private BitmapImage arrowRight = null;
        /// <summary>
        /// Chevron for the expanded state, paired with arrowRight in every call that makes a node
        /// expandable. It follows the same reload-per-build lifecycle and may also be null after a
        /// failed load.
        /// </summary>
        private BitmapImage arrowDown = null;
        /// <summary>
        /// Plus image for items that offer an add action. It is passed together with plusIconHover
        /// in the two slots that plain leaves fill with null.
        /// </summary>
        private BitmapImage plusIcon = null;
        /// <summary>
        /// Hover counterpart of plusIcon. Both builders load it from the same asset path as
        /// plusIcon, so it is a separate BitmapImage object holding the same picture.
        /// </summary>
        private BitmapImage plusIconHover = null;

        private const int DEFAULT_RECORDTYPE = 00;
        private const int DEFAULT_ENTITYTYPE = 00;

        /// <summary>
        /// Entry point. True builds the post-login tree and false builds the pre-login one. Every
        /// call returns a newly created SideBarViewModel, so no earlier result is reused or
        /// changed.
        /// </summary>
        public SideBarViewModel GetSideBarData(bool postLoginSideBar)
        {
            if (postLoginSideBar)
            {
                var sideBarVM = getSideBarContentPostLogin();
                // This runs on the finished post-login tree after getSideBarContentPostLogin has
                // already called GenerateMenuRightsJson and HideEmptyParents itself, so it sees
                // the tree after empty-parent hiding. The pre-login path never reaches this call.
                MenuService.GenerateMenuRightsJson(sideBarVM);
                return sideBarVM;
            }
            // The pre-login tree is returned as built. It skips menu-rights generation and
            // HideEmptyParents, and every node in it is enabled and visible through literal true
            // arguments instead of showNode queries.
            return GetSideBarViewModelPreLogin();
        }

        /// <summary>
        /// Builds the fixed pre-login menu: a header item, a spacer, four top-level entries and the
        /// license-management children. Only the license serial number changes its shape. No
        /// MenuService, policy or feature-gate check is consulted here.
        /// </summary>
        private SideBarViewModel GetSideBarViewModelPreLogin()
        {
            var sideBarVM = new SideBarViewModel();
            // Marks the model as the limited variant before any item is added. The post-login
            // builder sets the same flag to true.
            sideBarVM.IsPostLogin = false;
            // Initialize shared bitmaps
            arrowRight = LoadImage("Assets/Icons/Black_Color_Icons/chevron-right.png");
            arrowDown = LoadImage("Assets/Icons/Black_Color_Icons/chevron-down.png");
            plusIcon = LoadImage("Assets/Icons/Blue_Color_Icons/plus.png");
            // The hover icon is loaded from the same file as the normal plus icon. Loading it
            // again still gives a distinct object.
            plusIconHover = LoadImage("Assets/Icons/Blue_Color_Icons/plus.png");

            // The header item gets a caption string, a flag and two lightbulb images of different
            // colours. The returned item is kept so the next statement can replace its IconSource
            // with a logo. That choice reads ThemeManager.IsDarkMode only once, when the menu is
            // built.
            var appNameItem = sideBarVM.AddAppNameItem("Busy", true, LoadImage("Assets/Icons/Grey_Color_Icons/lightbulb.png"), LoadImage("Assets/Icons/Blue_Color_Icons/lightbulb.png"));
            // Set initial icon based on theme
            appNameItem.IconSource = LoadImage(ThemeManager.IsDarkMode ? "Assets/Icons/dark-logo.png" : "Assets/Icons/logo.png");

            // Vertical gap of 10 between the header and the first entry. The post-login menu uses
            // 12 instead.
            sideBarVM.AddSpacer(10);

            // The Company entry is the only pre-login item with plus icons and a true value in the
            // slot after the caption. IconPath is set on the returned item using WPF path markup
            // (M moves, H and V draw lines, a and A draw arcs, Z closes), with coordinates kept
            // between 2 and 22. The positional true after the named isNodeEnabled argument
            // compiles because that named argument is in its own position.
            sideBarVM.AddMenuItem("P02", "Company", true, null, null, null, null, plusIcon, plusIconHover, isNodeEnabled: true, true, EntityType.NULL).IconPath =
                    "M16,20 V14 H8 V20 M2,7 H22 V20 a2,2 0 0 1 -2,2 H4 a2,2 0 0 1 -2,-2 V7 Z M16,7 V5 a2,2 0 0 0 -2,-2 H10 a2,2 0 0 0 -2,2 V7";

            // A plain leaf with no arrow or plus images, so nothing can be expanded or added from
            // it. Enabled and visible are both literal true.
            sideBarVM.AddMenuItem("P03", "Data", false, null, null, null, null, null, null, isNodeEnabled: true, true, EntityType.NULL).IconPath =
                    "M12,2 C8.13,2 5,3.34 5,5 V19 C5,20.66 8.13,22 12,22 S19,20.66 19,19 V5 C19,3.34 15.87,2 12,2 Z M19,5 C19,6.66 15.87,8 12,8 S5,6.66 5,5 M19,12 C19,13.66 15.87,15 12,15 S5,13.66 5,12";

            // Passing both chevrons makes this entry expandable. The item is kept in licMgmtItem
            // so the four children below can be attached to it.
            var licMgmtItem = sideBarVM.AddMenuItem("P04", "License Management", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: true, true, EntityType.NULL);
            licMgmtItem.IconPath = "M12,22 S4,17 4,10.5 V5 L12,2 L20,5 V10.5 C20,17 12,22 12,22 Z M9,12 L11,14 L15,10";

            // Children of the license node carry EntityType.ExtraFunctions and a recordType
            // number. Their visibility is a literal true, so the only thing that decides whether a
            // child appears is whether the call runs at all.
            sideBarVM.AddChildMenuItem(licMgmtItem, "P04-01", "Activation & Updates", false, null, null, null, null, true, EntityType.ExtraFunctions, recordType: 165);
            // Null-conditional access turns a missing LicenseInfo into a null serial. For example,
            // LicenseInfo null gives SerialNo null, IsNullOrWhiteSpace returns true, and both
            // listing items are skipped. A serial of spaces behaves the same way. Only a serial
            // with a visible character adds the User Listing and Company Listing children.
            if (!string.IsNullOrWhiteSpace(Constants.GlobalVars.LicenseInfo?.SerialNo))
            {
                sideBarVM.AddChildMenuItem(licMgmtItem, "P04-02", "User Listing", false, null, null, null, null, true, EntityType.ExtraFunctions, recordType: 166);
                sideBarVM.AddChildMenuItem(licMgmtItem, "P04-07", "Company Listing", false, null, null, null, null, true, EntityType.ExtraFunctions, recordType: 207);
            }
            // Added after the conditional block, so in the child list it comes after the two
            // listing items when they exist and directly after Activation & Updates when they do
            // not.
            sideBarVM.AddChildMenuItem(licMgmtItem, "P04-03", "Help & Legal", false, null, null, null, null, true, EntityType.ExtraFunctions, recordType: 167);

            // Last pre-login entry. Like Data, it has no icons and is always visible.
            sideBarVM.AddMenuItem("P05", "Check for Updates", false, null, null, null, null, null, null, isNodeEnabled: true, true, EntityType.NULL).IconPath =
                    "M12,3 V15 M8,11 L12,15 L16,11 M20,16.5 A4,4 0 0 0 17,9.5 A6,6 0 0 0 5.5,10 A4,4 0 0 0 6,18 H18 Z";

            return sideBarVM;
        }


        /// <summary>
        /// Builds the whole post-login tree in one long pass. One MenuService answers every
        /// showNode query, permission delegates from VoucherPolicy, MasterPolicy and MenuPolicy are
        /// invoked on the spot, and company settings are read from Constants.CompSettings. Each
        /// group node is kept in a local that later calls use as the parent, so a child can only be
        /// added once its parent local exists above it. Nothing is cached, so each call re-queries
        /// every source.
        /// </summary>
        private SideBarViewModel getSideBarContentPostLogin()
        {
            // One MenuService instance serves the whole build. Group nodes ask it with the id-only
            // overload of showNode. Leaves use the overload that takes the id, an EntityType and a
            // number, and that type and number are then passed again as the item's own type and
            // record.
            var ms = new MenuService();
            var sideBarVM = new SideBarViewModel();
            // Marks the model as the full variant before any item is added.
            sideBarVM.IsPostLogin = true;

            // Initialize shared bitmaps
            arrowRight = LoadImage("Assets/Icons/Black_Color_Icons/chevron-right.png");
            arrowDown = LoadImage("Assets/Icons/Black_Color_Icons/chevron-down.png");
            plusIcon = LoadImage("Assets/Icons/Blue_Color_Icons/plus.png");
            plusIconHover = LoadImage("Assets/Icons/Blue_Color_Icons/plus.png");

            // Vertical gap of 12 at the top of the post-login menu, added before any top-level
            // group.
            var initialSpacer = sideBarVM.AddSpacer(12);

            // Every top-level group in this builder passes isNodeEnabled: false and takes its
            // visibility from the id-only showNode query. The chevrons in the arrow slots make it
            // expandable. The group itself carries EntityType.NULL and no record number.
            var quickCreate = sideBarVM.AddMenuItem("M01", "Quick Create", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, ms.showNode("M01"), EntityType.NULL);
            quickCreate.IconPath = "M13,2 L3,14 L12,14 L11,22 L21,10 L12,10 Z";

            // The returned child is changed in the same statement to show the AI marker. The
            // EntityType.Voucher and number given to showNode are repeated as the item's own type
            // and record, and the two must stay in step when either is edited.
            sideBarVM.AddChildMenuItem(quickCreate, "M01-01", "Invoice", false, null, null, null, null, ms.showNode("M01-01", EntityType.Voucher, 9), EntityType.Voucher, 9).ShowAiIcon = true;

            sideBarVM.AddChildMenuItem(quickCreate, "M01-02", "Purchase", false, null, null, null, null, ms.showNode("M01-02", EntityType.Voucher, 2), EntityType.Voucher, 2).ShowAiIcon = true;

            // Party and Item shortcuts leave ShowAiIcon unset. Only the invoice, purchase and
            // receipt shortcuts in this group set it.
            sideBarVM.AddChildMenuItem(quickCreate, "M01-03", "Party", false, null, null, null, null, ms.showNode("M01-03", EntityType.Master1, 2), EntityType.Master1, 2);

            sideBarVM.AddChildMenuItem(quickCreate, "M01-04", "Item", false, null, null, null, null, ms.showNode("M01-04", EntityType.Master1, 6), EntityType.Master1, 6);

            sideBarVM.AddChildMenuItem(quickCreate, "M01-05", "Receipt", false, null, null, null, null, ms.showNode("M01-05", EntityType.Voucher, 14), EntityType.Voucher, 14).ShowAiIcon = true;

            // Sales uses a text glyph in IconText where other groups use an IconPath geometry. It
            // also marks the whole group with the AI icon, as Purchase and Payments & Banking do
            // further down.
            var salesMenu = sideBarVM.AddMenuItem("M02", "Sales", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M02"), EntityType.NULL);
            salesMenu.IconText = "₹";
            salesMenu.ShowAiIcon = true;

            // VoucherPolicy.canCreate returns a delegate, and Invoke runs it right away. The
            // permission is therefore fixed when the menu is built and is not checked again later.
            // The result goes into the slot after the caption, together with the plus icons, which
            // every create-capable leaf in the later groups also follows.
            sideBarVM.AddChildMenuItem(salesMenu, "M02-01", "Invoice", VoucherPolicy.canCreate(9).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M02-01", EntityType.Voucher, 9), EntityType.Voucher, 9).ShowAiIcon = true;

            sideBarVM.AddChildMenuItem(salesMenu, "M02-02", "Return/Cr. Note", VoucherPolicy.canCreate(3).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M02-02", EntityType.Voucher, 3), EntityType.Voucher, 3).ShowAiIcon = true;

            sideBarVM.AddChildMenuItem(salesMenu, "M02-03", "Quotation", VoucherPolicy.canCreate(26).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M02-03", EntityType.Voucher, 26), EntityType.Voucher, 26);

            sideBarVM.AddChildMenuItem(salesMenu, "M02-04", "Order", VoucherPolicy.canCreate(12).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M02-04", EntityType.Voucher, 12), EntityType.Voucher, 12);

            sideBarVM.AddChildMenuItem(salesMenu, "M02-05", "Delivery Challan", VoucherPolicy.canCreate(11).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M02-05", EntityType.Voucher, 11), EntityType.Voucher, 11);

            // Utilities sub-group: chevrons instead of plus icons, and the id-only showNode query
            // with no entity type or record. Its children are attached through salesUtilitiesMenu.
            var salesUtilitiesMenu = sideBarVM.AddChildMenuItem(salesMenu, "M02-06", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M02-06"));

            // Utility ids skip numbers such as -02-03, -02-05 and -02-06. Each id is its own key
            // for showNode, so a gap does not affect its neighbours.
            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-01", "Update Billing/Shipping", false, null, null, null, null, ms.showNode("M02-06-02-01", EntityType.ExtraFunctions, 130), EntityType.ExtraFunctions, 130);

            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-02", "Update Transport", false, null, null, null, null, ms.showNode("M02-06-02-02", EntityType.ExtraFunctions, 131), EntityType.ExtraFunctions, 131);

            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-04", "Update Optional Fields", false, null, null, null, null, ms.showNode("M02-06-02-04", EntityType.ExtraFunctions, 133), EntityType.ExtraFunctions, 133);

            // The Op entries reuse voucher numbers already used by the primary Sales items (26,
            // 12, 9 and 3). Because the id is passed to showNode as well, the two items can still
            // differ in visibility even when their number is the same.
            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-07", "Op Sales Quotations", false, null, null, null, null, ms.showNode("M02-06-02-07", EntityType.Voucher, 26), EntityType.Voucher, 26);

            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-08", "Op Sales Orders", false, null, null, null, null, ms.showNode("M02-06-02-08", EntityType.Voucher, 12), EntityType.Voucher, 12);

            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-09", "Op Sales Challan", false, null, null, null, null, ms.showNode("M02-06-02-09", EntityType.Voucher, 9), EntityType.Voucher, 9);

            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-02-10", "Op Sales Return Challan", false, null, null, null, null, ms.showNode("M02-06-02-10", EntityType.Voucher, 3), EntityType.Voucher, 3);

            // Upload entry for sales vouchers. The parallel entries under Purchase, Payments &
            // Banking and Inventory each use their own ExtraFunctions record number.
            sideBarVM.AddChildMenuItem(salesUtilitiesMenu, "M02-06-04", "Google Drive Upload", false, null, null, null, null, ms.showNode("M02-06-04", EntityType.ExtraFunctions, 136), EntityType.ExtraFunctions, 136);

            // Mirrors the Sales group with its own ids, a path icon in place of the glyph, and the
            // AI marker on the group.
            var purcMenu = sideBarVM.AddMenuItem("M03", "Purchase", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M03"), EntityType.NULL);
            purcMenu.IconPath = "M6,2 L3,6 V20 a2,2 0 0 0 2,2 H19 a2,2 0 0 0 2,-2 V6 Z M3,6 H21 M16,10 a4,4 0 0 1 -8,0";
            purcMenu.ShowAiIcon = true;

            // The create flag comes from VoucherPolicy.canCreate(2), the same number that the
            // Quick Create Purchase shortcut passes to showNode. The two items still have separate
            // ids.
            sideBarVM.AddChildMenuItem(purcMenu, "M03-01", "Purchase", VoucherPolicy.canCreate(2).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M03-01", EntityType.Voucher, 2), EntityType.Voucher, 2).ShowAiIcon = true;

            sideBarVM.AddChildMenuItem(purcMenu, "M03-02", "Return/Dr. Note", VoucherPolicy.canCreate(10).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M03-02", EntityType.Voucher, 10), EntityType.Voucher, 10).ShowAiIcon = true;

            sideBarVM.AddChildMenuItem(purcMenu, "M03-03", "Quotation", VoucherPolicy.canCreate(27).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M03-03", EntityType.Voucher, 27), EntityType.Voucher, 27);

            sideBarVM.AddChildMenuItem(purcMenu, "M03-04", "Order", VoucherPolicy.canCreate(13).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M03-04", EntityType.Voucher, 13), EntityType.Voucher, 13);

            sideBarVM.AddChildMenuItem(purcMenu, "M03-05", "Goods Receipt Note (GRN)", VoucherPolicy.canCreate(4).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M03-05", EntityType.Voucher, 4), EntityType.Voucher, 4);

            // Purchase utilities follow the Sales layout: the group is built with the id-only
            // query, and the leaves use ExtraFunctions or Voucher records.
            var purcUtilitiesMenu = sideBarVM.AddChildMenuItem(purcMenu, "M03-06", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M03-06"));

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-01", "Update Purchase Bill No./Date", false, null, null, null, null, ms.showNode("M03-06-02-01", EntityType.ExtraFunctions, 137), EntityType.ExtraFunctions, 137);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-02", "Update Billing/Shipping", false, null, null, null, null, ms.showNode("M03-06-02-02", EntityType.ExtraFunctions, 138), EntityType.ExtraFunctions, 138);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-03", "Update Transport", false, null, null, null, null, ms.showNode("M03-06-02-03", EntityType.ExtraFunctions, 139), EntityType.ExtraFunctions, 139);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-05", "Update Optional Fields", false, null, null, null, null, ms.showNode("M03-06-02-05", EntityType.ExtraFunctions, 141), EntityType.ExtraFunctions, 141);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-07", "Op Purchase Quotations", false, null, null, null, null, ms.showNode("M03-06-02-07", EntityType.Voucher, 27), EntityType.Voucher, 27);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-08", "Op Purchase Orders", false, null, null, null, null, ms.showNode("M03-06-02-08", EntityType.Voucher, 13), EntityType.Voucher, 13);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-09", "Op Purchase Challan", false, null, null, null, null, ms.showNode("M03-06-02-09", EntityType.Voucher, 2), EntityType.Voucher, 2);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-02-10", "Op Purchase Return Challan", false, null, null, null, null, ms.showNode("M03-06-02-10", EntityType.Voucher, 10), EntityType.Voucher, 10);

            sideBarVM.AddChildMenuItem(purcUtilitiesMenu, "M03-06-04", "Google Drive Upload", false, null, null, null, null, ms.showNode("M03-06-04", EntityType.ExtraFunctions, 143), EntityType.ExtraFunctions, 143);

            // The Party group has a path icon but no AI marker. Its children's create flags come
            // from MasterPolicy instead of VoucherPolicy.
            var partyMenu = sideBarVM.AddMenuItem("M04", "Party", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M04"), EntityType.NULL);
            partyMenu.IconPath = "M16,21 V19 a4,4 0 0 0 -4,-4 H6 a4,4 0 0 0 -4,4 V21 M5,7 a4,4 0 1 0 8,0 a4,4 0 1 0 -8,0 M22,21 V19 a4,4 0 0 0 -3,-3.87 M16,3.13 a4,4 0 0 1 0,7.75";

            // MasterPolicy.canCreate(2) supplies the create flag, invoked immediately like the
            // voucher policies.
            sideBarVM.AddChildMenuItem(partyMenu, "M04-01", "Customers", MasterPolicy.canCreate(2).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M04-01", EntityType.Master1, 2), EntityType.Master1, 2);

            // Suppliers takes its create flag from MenuPolicy.isNodeEnabled with the id M04-02-01,
            // which is different from the item's own id. Its visibility still comes from showNode
            // with M04-02 and the same master number as Customers.
            sideBarVM.AddChildMenuItem(partyMenu, "M04-02", "Suppliers", MenuPolicy.isNodeEnabled("M04-02-01").Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M04-02", EntityType.Master1, 2), EntityType.Master1, 2);

            // Party utilities group, built with the id-only query. Its children combine showNode
            // with feature gates.
            var partyUtilitiesMenu = sideBarVM.AddChildMenuItem(partyMenu, "M04-03", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M04-03"));


            // && short-circuits, so FeatureGate.IsEnabled is only asked when showNode returns
            // true. The item is visible only when both are true, and the same pattern is used on
            // every gated leaf below.
            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-01-01", "Create Multiple (GSTIN)", false, null, null, null, null, ms.showNode("M04-03-01-01", EntityType.Master1, 2) && FeatureGate.IsEnabled("BMG_CREATE_MULTIPLE_PARTIES_GSTIN"), EntityType.Master1, 2);

            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-01-02", "Create Multiple (Excel)", false, null, null, null, null, ms.showNode("M04-03-01-02", EntityType.ExtraFunctions, 144), EntityType.ExtraFunctions, 144);

            // A Voucher-typed leaf inside an otherwise master-oriented utilities group. Visibility
            // is decided by the voucher number passed here.
            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-02-01", "Op Bill References", false, null, null, null, null, ms.showNode("M04-03-02-01", EntityType.Voucher, 1), EntityType.Voucher, 1);

            // Deactivate Masters under Party needs a feature gate. The Items and More versions of
            // the same caption have their own ids and records, and only this one checks a gate.
            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-02-04", "Deactivate Masters", false, null, null, null, null, ms.showNode("M04-03-02-04", EntityType.ExtraFunctions, 145) && FeatureGate.IsEnabled("BMG_DE_ACTIVATE_MASTERS"), EntityType.ExtraFunctions, 145);

            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-03", "Validate GSTIN online", false, null, null, null, null, ms.showNode("M04-03-03", EntityType.ExtraFunctions, 146) && FeatureGate.IsEnabled("BMG_GSTIN_VALIDATION_SEARCH"), EntityType.ExtraFunctions, 146);

            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-04", "Check Return Filing Status", false, null, null, null, null, ms.showNode("M04-03-04", EntityType.ExtraFunctions, 147) && FeatureGate.IsEnabled("BMG_CHECK_PARTY_RETURN_STATUS"), EntityType.ExtraFunctions, 147);

            // The gate key checked here is also checked by Query on HSN/SAC Code under Items and
            // under GST Utilities, so switching it affects all three items.
            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-05", "Query on GSTIN", false, null, null, null, null, ms.showNode("M04-03-05", EntityType.ExtraFunctions, 148) && FeatureGate.IsEnabled("BMG_QUERY_GSTIN_HSN_SAC"), EntityType.ExtraFunctions, 148);

            // Transporter GSTIN uses the Party master record (Master1, 2) rather than an
            // ExtraFunctions record.
            sideBarVM.AddChildMenuItem(partyUtilitiesMenu, "M04-03-06", "Transporter GSTIN / ID", false, null, null, null, null, ms.showNode("M04-03-06", EntityType.Master1, 2), EntityType.Master1, 2);

            // Items group with a path icon and no AI marker. There is no M05-02 item, so utilities
            // follow directly as M05-03.
            var itemsMenu = sideBarVM.AddMenuItem("M05", "Items", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M05"), EntityType.NULL);
            itemsMenu.IconPath = "M11,21.73 a2,2 0 0 0 2,0 L20,17.73 A2,2 0 0 0 21,16 V8 A2,2 0 0 0 20,6.27 L13,2.27 a2,2 0 0 0 -2,0 L4,6.27 A2,2 0 0 0 3,8 V16 A2,2 0 0 0 4,17.73 Z M12,22 V12 M3.3,7 L11,11.73 a2,2 0 0 0 2,0 L20.7,7 M7.5,4.27 L16.5,9.42";

            // Create flag from MasterPolicy.canCreate(6). The Quick Create Item shortcut uses the
            // same number for its visibility.
            sideBarVM.AddChildMenuItem(itemsMenu, "M05-01", "Item (Goods/Services)", MasterPolicy.canCreate(6).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M05-01", EntityType.Master1, 6), EntityType.Master1, 6);


            // Item utilities group. Its leaves mix ExtraFunctions records with one Master1 record
            // at the end.
            var itemUtilitiesMenu = sideBarVM.AddChildMenuItem(itemsMenu, "M05-03", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M05-03"));

            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-01-01", "Create Multiple (Excel)", false, null, null, null, null, ms.showNode("M05-03-01-01", EntityType.ExtraFunctions, 151), EntityType.ExtraFunctions, 151);

            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-01-04", "Op Parameter (Excel)", false, null, null, null, null, ms.showNode("M05-03-01-04", EntityType.ExtraFunctions, 153), EntityType.ExtraFunctions, 153);

            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-01-05", "Op Batch (Excel)", false, null, null, null, null, ms.showNode("M05-03-01-05", EntityType.ExtraFunctions, 154), EntityType.ExtraFunctions, 154);

            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-02-02", "Deactivate Masters", false, null, null, null, null, ms.showNode("M05-03-02-02", EntityType.ExtraFunctions, 158), EntityType.ExtraFunctions, 158);

            // Validate HSN is gated here and also under GST Utilities by the same gate key, but
            // each entry has its own id and record.
            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-03", "Validate HSN online", false, null, null, null, null, ms.showNode("M05-03-03", EntityType.ExtraFunctions, 159) && FeatureGate.IsEnabled("BMG_HSN_VALIDATION_SEARCH"), EntityType.ExtraFunctions, 159);

            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-04", "Search HSN/SAC Code", false, null, null, null, null, ms.showNode("M05-03-04", EntityType.ExtraFunctions, 160), EntityType.ExtraFunctions, 160);

            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-05", "Query on HSN/SAC Code", false, null, null, null, null, ms.showNode("M05-03-05", EntityType.ExtraFunctions, 161) && FeatureGate.IsEnabled("BMG_QUERY_GSTIN_HSN_SAC"), EntityType.ExtraFunctions, 161);

            // Visibility uses the Item master record (Master1, 6), like the Item entry itself,
            // rather than an ExtraFunctions number.
            sideBarVM.AddChildMenuItem(itemUtilitiesMenu, "M05-03-06", "Update Item Tax Category/HSN Code", false, null, null, null, null, ms.showNode("M05-03-06", EntityType.Master1, 6), EntityType.Master1, 6);

            // Payments & Banking group with the AI marker, like Sales and Purchase.
            var paymentsBankingMenu = sideBarVM.AddMenuItem("M06", "Payments & Banking", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M06"), EntityType.NULL);
            paymentsBankingMenu.IconPath = "M4,5 H20 a2,2 0 0 1 2,2 V17 a2,2 0 0 1 -2,2 H4 a2,2 0 0 1 -2,-2 V7 a2,2 0 0 1 2,-2 Z M2,10 H22";
            paymentsBankingMenu.ShowAiIcon = true;

            // Receipt voucher 14 is the same number the Quick Create Receipt shortcut uses. Here
            // it also supplies the create flag.
            sideBarVM.AddChildMenuItem(paymentsBankingMenu, "M06-02", "Payment In (Receipt)", VoucherPolicy.canCreate(14).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M06-02", EntityType.Voucher, 14), EntityType.Voucher, 14).ShowAiIcon = true;

            sideBarVM.AddChildMenuItem(paymentsBankingMenu, "M06-03", "Payment Out (Payment)", VoucherPolicy.canCreate(19).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M06-03", EntityType.Voucher, 19), EntityType.Voucher, 19).ShowAiIcon = true;

            // The reconciliation sub-group passes isParent: false by name, yet it gets chevrons
            // and three child branches below. Its visibility uses the id-only query.
            var paymentsBankingReconciliationMenu = sideBarVM.AddChildMenuItem(paymentsBankingMenu, "M06-05", "Smart Bank Reconciliation", isParent: false, arrowRight, arrowDown, null, null, ms.showNode("M06-05"));

            // The nested Import & Setup node needs both its own showNode result and a feature
            // gate. Its single leaf below also checks showNode with its own id.
            var smartBankSwitchMenu = sideBarVM.AddChildMenuItem(paymentsBankingReconciliationMenu, "M06-05-01", "Import & Setup", isParent: false, arrowRight, arrowDown, null, null, ms.showNode("M06-05-01") && FeatureGate.IsEnabled("BMG_AUTO_BANK_RECON_IMPORT"));

            sideBarVM.AddChildMenuItem(smartBankSwitchMenu, "M06-05-01-01", "Import Bank Statement", false, null, null, null, null, ms.showNode("M06-05-01-01", EntityType.ExtraFunctions, 164), EntityType.ExtraFunctions, 164);

            // M06-05-03 is added before M06-05-02, so the ids are not added in numeric order under
            // this parent.
            sideBarVM.AddChildMenuItem(paymentsBankingReconciliationMenu, "M06-05-03", "Smart Bank Reco", isParent: false, null, null, null, null, ms.showNode("M06-05-03"));

            // Bank Reconciliation is kept as bankReconMenu so the two shortened calls below can
            // attach to it.
            var bankReconMenu = sideBarVM.AddChildMenuItem(paymentsBankingReconciliationMenu, "M06-05-02", "Bank Reconciliation", isParent: false, arrowRight, arrowDown, null, null, ms.showNode("M06-05-02"));

            // This shortened overload gives only parent, id and caption. Icons, visibility and
            // entity type come from the method's defaults, so these two leaves are not filtered by
            // showNode here.
            sideBarVM.AddChildMenuItem(bankReconMenu, "M06-05-02-01", "Bank Entries");
            sideBarVM.AddChildMenuItem(bankReconMenu, "M06-05-02-02", "Statement");

            // Payments utilities group. Its leaves all use ExtraFunctions records.
            var paymentsBankingUtilitiesMenu = sideBarVM.AddChildMenuItem(paymentsBankingMenu, "M06-06", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M06-06"));

            sideBarVM.AddChildMenuItem(paymentsBankingUtilitiesMenu, "M06-06-02-01", "Clear Bill Ref", false, null, null, null, null, ms.showNode("M06-06-02-01", EntityType.ExtraFunctions, 106), EntityType.ExtraFunctions, 106);

            sideBarVM.AddChildMenuItem(paymentsBankingUtilitiesMenu, "M06-06-02-02", "Auto Adjust Bill Ref", false, null, null, null, null, ms.showNode("M06-06-02-02", EntityType.ExtraFunctions, 107), EntityType.ExtraFunctions, 107);

            sideBarVM.AddChildMenuItem(paymentsBankingUtilitiesMenu, "M06-06-02-04", "Optional Fields", false, null, null, null, null, ms.showNode("M06-06-02-04", EntityType.ExtraFunctions, 109), EntityType.ExtraFunctions, 109);

            sideBarVM.AddChildMenuItem(paymentsBankingUtilitiesMenu, "M06-06-04", "Google Drive Upload", false, null, null, null, null, ms.showNode("M06-06-04", EntityType.ExtraFunctions, 110), EntityType.ExtraFunctions, 110);

            // GST group. Much of its content depends on the company's dealer type and GST settings
            // rather than on showNode alone.
            var gstMenu = sideBarVM.AddMenuItem("M07", "GST", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M07"), EntityType.NULL);
            gstMenu.IconPath = "M4,2 V22 L6,21 L8,22 L10,21 L12,22 L14,21 L16,22 L18,21 L20,22 V2 L18,3 L16,2 L14,3 L12,2 L10,3 L8,2 L6,3 Z M14,8 H8 M16,12 H8 M13,16 H8";
            // Both flags need India GST to apply and a dealer type other than 1. E-Way Bill also
            // needs EWayBillReqd, and E-Invoice needs EInvoiceReq. For example, GST applicable,
            // EWayBillReqd true, EInvoiceReq false and dealer type 0 gives showEWayBill true and
            // showEInvoice false.
            var showEWayBill = Constants.CompSettings.ApplicableGSTIndia && Constants.CompSettings.EWayBillReqd && Constants.CompSettings.TypeOfDealer != 1;
            var showEInvoice = Constants.CompSettings.ApplicableGSTIndia && Constants.CompSettings.EInvoiceReq && Constants.CompSettings.TypeOfDealer != 1;

            // When both flags are false, no M07-01 node is created at all, and none of its
            // children exist in the tree.
            if (showEWayBill || showEInvoice)
            {
                // Caption choice: both flags true gives the combined caption, otherwise the single
                // applicable one. With the example above (E-Way Bill only), the caption is E-Way
                // Bill, and the children added are M07-01-01, -04, -06, -07, -08 and -09.
                var ewayBillEInvoice = sideBarVM.AddChildMenuItem(gstMenu, "M07-01", showEWayBill && showEInvoice ? "E-Way Bill & E-Invoice" : (showEWayBill ? "E-Way Bill" : "E-Invoice"), false, null, null, plusIcon, plusIconHover, ms.showNode("M07-01"));
                if (showEWayBill)
                {
                    // Several E-Way Bill and E-Invoice leaves share ExtraFunctions record 184.
                    // They differ only by the id passed to showNode and by the extra service or
                    // gate checks on some of them.
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-01", "Generate/Print E-Way Bill", false, null, null, null, null, ms.showNode("M07-01-01", EntityType.ExtraFunctions, 184), EntityType.ExtraFunctions, 184);
                }
                if (showEInvoice)
                {
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-02", "Generate/Print E-Invoice", false, null, null, null, null, ms.showNode("M07-01-02", EntityType.ExtraFunctions, 184), EntityType.ExtraFunctions, 184);
                }
                if (showEWayBill && showEInvoice)
                {
                    // Added only when both flags are true. With just one document type enabled,
                    // the combined generate entry is left out.
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-03", "Generate/Print E-Invoice & E-Way Bill", false, null, null, null, null, ms.showNode("M07-01-03", EntityType.ExtraFunctions, 184), EntityType.ExtraFunctions, 184);
                }
                if (showEWayBill)
                {
                    // The audit report leaves are Reports-typed (3763 and 4035 below) rather than
                    // ExtraFunctions. Both also need the same audit feature gate.
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-04", "E-Way Bill Audit Report", false, null, null, null, null, ms.showNode("M07-01-04", EntityType.Reports, 3763) && FeatureGate.IsEnabled("BMG_EWAY_BILL_EINVOICE_AUDIT"), EntityType.Reports, 3763);
                }
                if (showEInvoice)
                {
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-05", "E-Invoice Audit Report", false, null, null, null, null, ms.showNode("M07-01-05", EntityType.Reports, 4035) && FeatureGate.IsEnabled("BMG_EWAY_BILL_EINVOICE_AUDIT"), EntityType.Reports, 4035);
                }

                if (showEWayBill)
                {
                    // The two E-Way Bill detail leaves share one reports gate, so that gate hides
                    // or shows them together.
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-06", "E-Way Bill Details (Generated by Self)", false, null, null, null, null, ms.showNode("M07-01-06", EntityType.ExtraFunctions, 184) && FeatureGate.IsEnabled("BMG_EWAY_BILL_REPORTS"), EntityType.ExtraFunctions, 184);

                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-07", "E-Way Bill Details (Generated by Others)", false, null, null, null, null, ms.showNode("M07-01-07", EntityType.ExtraFunctions, 184) && FeatureGate.IsEnabled("BMG_EWAY_BILL_REPORTS"), EntityType.ExtraFunctions, 184);

                    // Cancel asks EWayBillCancelService.isFeatureAvailable, while the
                    // cancelled-list entry below asks isFeatureEnabledForCompany. These are two
                    // separate checks, so either entry can appear without the other.
                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-08", "Cancel E-Way Bill", false, null, null, null, null, ms.showNode("M07-01-08", EntityType.ExtraFunctions, 184) && EWayBillCancelService.isFeatureAvailable(), EntityType.ExtraFunctions, 184);

                    sideBarVM.AddChildMenuItem(ewayBillEInvoice, "M07-01-09", "Cancelled E-Way Bills", false, null, null, null, null, ms.showNode("M07-01-09", EntityType.ExtraFunctions, 184) && EWayBillCancelService.isFeatureEnabledForCompany(), EntityType.ExtraFunctions, 184);
                }
            }


            // The Return node is gated by its own showNode result and a filing feature gate. Its
            // children are chosen by dealer type next.
            var GSTR = sideBarVM.AddChildMenuItem(gstMenu, "M07-02", "Return", false, null, null, plusIcon, plusIconHover, ms.showNode("M07-02") && FeatureGate.IsEnabled("BMG_GSTR_FILING"));

            // A dealer type other than 1 gets the full return list. Type 1 gets only Form CMP-08.
            // The branches are exclusive, so the id M07-02-13 is used for Refund Statement eReturn
            // in one and for CMP-08 in the other without appearing twice in one tree.
            if (Constants.CompSettings.TypeOfDealer != 1)
            {
                sideBarVM.AddChildMenuItem(GSTR, "M07-02-01", "IFF (Invoice Furnishing Facility)", false, null, null, null, null, ms.showNode("M07-02-01", EntityType.Reports, 4031), EntityType.Reports, 4031);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-02", "GSTR-1", false, null, null, null, null, ms.showNode("M07-02-02", EntityType.Reports, 4018), EntityType.Reports, 4018);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-04", "GSTR-3B", false, null, null, null, null, ms.showNode("M07-02-04", EntityType.Reports, 4048), EntityType.Reports, 4048);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-06", "GSTR 6", false, null, null, null, null, ms.showNode("M07-02-06", EntityType.Reports, 3769), EntityType.Reports, 3769);

                // The Refund Statement group's visibility is a literal true. Each of its four
                // children is still filtered by its own showNode query.
                var refundStatement = sideBarVM.AddChildMenuItem(GSTR, "M07-02-08", "Refund Statement", isParent: false, null, null, plusIcon, plusIconHover, true);

                sideBarVM.AddChildMenuItem(refundStatement, "M07-02-08-01", "S01A", false, null, null, null, null, ms.showNode("M07-02-08-01", EntityType.Reports, 3784), EntityType.Reports, 3784);

                sideBarVM.AddChildMenuItem(refundStatement, "M07-02-08-02", "S04", false, null, null, null, null, ms.showNode("M07-02-08-02", EntityType.Reports, 3889), EntityType.Reports, 3889);

                sideBarVM.AddChildMenuItem(refundStatement, "M07-02-08-03", "S05", false, null, null, null, null, ms.showNode("M07-02-08-03", EntityType.Reports, 3884), EntityType.Reports, 3884);

                sideBarVM.AddChildMenuItem(refundStatement, "M07-02-08-04", "05B", false, null, null, null, null, ms.showNode("M07-02-08-04", EntityType.Reports, 3886), EntityType.Reports, 3886);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-16", "Purchase Register (For Offline Reconciliation)", false, null, null, null, null, ms.showNode("M07-02-16", EntityType.Reports, 3870), EntityType.Reports, 3870);

                // The IFF eReturn entry is added only when ReturnFillingMode is not 1. The other
                // eReturn entries do not check this setting.
                if (Constants.CompSettings.ReturnFillingMode != 1)
                {
                    sideBarVM.AddChildMenuItem(GSTR, "M07-02-11", "IFF (Invoice Furnishing Facility) eReturn", false, null, null, null, null, true);
                }

                // GSTR-1 and GSTR-3B eReturn pass a literal true and no entity type. Once this
                // branch runs they do not depend on showNode.
                sideBarVM.AddChildMenuItem(GSTR, "M07-02-10", "GSTR-1 eReturn", false, null, null, null, null, true);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-09", "GSTR-3B eReturn", false, null, null, null, null, true);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-12", "GSTR-6 eReturn", false, null, null, null, null, ms.showNode("M07-02-12", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

                // This node has chevrons and plus icons at the same time, and also an
                // ExtraFunctions type and record. That makes it a group that also carries a record
                // of its own.
                var refundStatementEReturn = sideBarVM.AddChildMenuItem(GSTR, "M07-02-13", "Refund Statement eReturn", isParent: false, arrowRight, arrowDown, plusIcon, plusIconHover, ms.showNode("M07-02-13", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

                sideBarVM.AddChildMenuItem(refundStatementEReturn, "M07-02-13-01", "S01A eReturn", false, null, null, null, null, ms.showNode("M07-02-13-01", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

                sideBarVM.AddChildMenuItem(refundStatementEReturn, "M07-02-13-02", "S04 eReturn", false, null, null, null, null, ms.showNode("M07-02-13-02", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

                sideBarVM.AddChildMenuItem(refundStatementEReturn, "M07-02-13-03", "S05 eReturn", false, null, null, null, null, ms.showNode("M07-02-13-03", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

                sideBarVM.AddChildMenuItem(refundStatementEReturn, "M07-02-13-04", "05B eReturn", false, null, null, null, null, ms.showNode("M07-02-13-04", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

                sideBarVM.AddChildMenuItem(GSTR, "M07-02-15", "Purchase Register eReturn", false, null, null, null, null, ms.showNode("M07-02-15", EntityType.ExtraFunctions, 185), EntityType.ExtraFunctions, 185);

            }
            else
            {
                // Composition-dealer branch: a single Reports leaf under Return.
                sideBarVM.AddChildMenuItem(GSTR, "M07-02-13", "Form CMP-08", false, null, null, null, null, ms.showNode("M07-02-13", EntityType.Reports, 3798), EntityType.Reports, 3798);
            }


            // GST Summaries is gated by showNode and a summary feature gate. Each of its leaves
            // adds its own showNode check.
            var GSTSummaries = sideBarVM.AddChildMenuItem(gstMenu, "M07-04", "GST Summaries", false, arrowRight, arrowDown, null, null, ms.showNode("M07-04") && FeatureGate.IsEnabled("BMG_GST_SUMMARY"));

            sideBarVM.AddChildMenuItem(GSTSummaries, "M07-04-01", "GST Summary", false, null, null, null, null, ms.showNode("M07-04-01", EntityType.Reports, 3701), EntityType.Reports, 3701);

            // Sale Type and Purchase Type summaries share report 3858 and are told apart only by
            // id.
            sideBarVM.AddChildMenuItem(GSTSummaries, "M07-04-04", "Sale Type Summary", false, null, null, null, null, ms.showNode("M07-04-04", EntityType.Reports, 3858), EntityType.Reports, 3858);

            sideBarVM.AddChildMenuItem(GSTSummaries, "M07-04-05", "Purchase Type Summary", false, null, null, null, null, ms.showNode("M07-04-05", EntityType.Reports, 3858), EntityType.Reports, 3858);

            // GSTR1 Dashboard is attached directly to gstMenu even though its id looks like a
            // child of M07-04. Once dealer type and gate allow it, visibility is a literal true.
            if (Constants.CompSettings.TypeOfDealer != 1 && FeatureGate.IsEnabled("BMG_GSTR1_IFF_DASHBOARD"))
            {
                sideBarVM.AddChildMenuItem(gstMenu, "M07-04-02", "GSTR1 Dashboard", false, null, null, null, null, true);
            }


            // The download group uses plus icons rather than chevrons. All of its leaves share
            // ExtraFunctions record 187.
            var downloadGSTRJSONData = sideBarVM.AddChildMenuItem(gstMenu, "M07-05", "Download GSTR JSON Data", false, null, null, plusIcon, plusIconHover, ms.showNode("M07-05"));

            // Dealer type 1 changes this caption to the GSTR-4A download. The id and record stay
            // the same.
            string gstr1Caption = (Constants.CompSettings.TypeOfDealer != 1) ? "Download GSTR-1" : "Download GSTR-4A";
            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-01", gstr1Caption, false, null, null, null, null, ms.showNode("M07-05-01", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);

            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-02", "Download GSTR-1A", false, null, null, null, null, ms.showNode("M07-05-02", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);

            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-03", "Download GSTR-2A", false, null, null, null, null, ms.showNode("M07-05-03", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);

            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-04", "Download GSTR-2B", false, null, null, null, null, ms.showNode("M07-05-04", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);

            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-05", "Download GSTR-3B", false, null, null, null, null, ms.showNode("M07-05-05", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);

            // Only Download All GST Returns adds a feature gate on top of showNode within this
            // group.
            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-06", "Download All GST Returns", false, null, null, null, null, ms.showNode("M07-05-06", EntityType.ExtraFunctions, 187) && FeatureGate.IsEnabled("BMG_DOWNLOAD_ALL_GST_RETURNS"), EntityType.ExtraFunctions, 187);

            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-07", "Download IMS Data", false, null, null, null, null, ms.showNode("M07-05-07", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);

            sideBarVM.AddChildMenuItem(downloadGSTRJSONData, "M07-05-09", "Download TDS & TCS Credit Received", false, null, null, null, null, ms.showNode("M07-05-09", EntityType.ExtraFunctions, 187), EntityType.ExtraFunctions, 187);


            // Register group. Its leaves are all Reports-typed with distinct numbers.
            var GSTRegister = sideBarVM.AddChildMenuItem(gstMenu, "M07-06", "Register", false, arrowRight, arrowDown, null, null, ms.showNode("M07-06"));

            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-05", "Sales Register", false, null, null, null, null, ms.showNode("M07-06-05", EntityType.Reports, 3801), EntityType.Reports, 3801);

            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-06", "Purchase Register", false, null, null, null, null, ms.showNode("M07-06-06", EntityType.Reports, 3870), EntityType.Reports, 3870);

            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-07", "Supply Outward Register", false, null, null, null, null, ms.showNode("M07-06-07", EntityType.Reports, 3747), EntityType.Reports, 3747);

            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-08", "Supply Inward Register", false, null, null, null, null, ms.showNode("M07-06-08", EntityType.Reports, 3746), EntityType.Reports, 3746);

            // Unlike the checks against 1 around it, this tests for 0, so every dealer type other
            // than 0 gets the GSTR-4A caption.
            string gstr2AGSTR4ALabel = (Constants.CompSettings.TypeOfDealer == 0) ? "GSTR-2A Register" : "GSTR-4A Register";
            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-09", gstr2AGSTR4ALabel, false, null, null, null, null, ms.showNode("M07-06-09", EntityType.Reports, 3998), EntityType.Reports, 3998);

            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-10", "GSTR-2B Register", false, null, null, null, null, ms.showNode("M07-06-10", EntityType.Reports, 4030), EntityType.Reports, 4030);

            sideBarVM.AddChildMenuItem(GSTRegister, "M07-06-19", "TDS & TCS Credit Received", false, null, null, null, null, ms.showNode("M07-06-19", EntityType.Reports, 4092), EntityType.Reports, 4092);


            // Audit Reports group. Only its first leaf adds a feature gate.
            var auditReports = sideBarVM.AddChildMenuItem(gstMenu, "M07-08", "Audit Reports", false, arrowRight, arrowDown, null, null, ms.showNode("M07-08"));
            sideBarVM.AddChildMenuItem(auditReports, "M07-08-04", "Tax Audit Report - Clause 44", false, null, null, null, null, ms.showNode("M07-08-04", EntityType.Reports, 4046) && FeatureGate.IsEnabled("BMG_TAX_AUDIT_REPORT_CLAUSE44"), EntityType.Reports, 4046);

            sideBarVM.AddChildMenuItem(auditReports, "M07-08-05", "Common Mistakes", false, null, null, null, null, ms.showNode("M07-08-05", EntityType.Reports, 3862), EntityType.Reports, 3862);

            sideBarVM.AddChildMenuItem(auditReports, "M07-08-06", "Parties with Invalid GSTIN", false, null, null, null, null, ms.showNode("M07-08-06", EntityType.Reports, 1470), EntityType.Reports, 1470);

            sideBarVM.AddChildMenuItem(auditReports, "M07-08-07", "Invalid Tax Rate in Vouchers", false, null, null, null, null, ms.showNode("M07-08-07", EntityType.Reports, 1480), EntityType.Reports, 1480);

            sideBarVM.AddChildMenuItem(auditReports, "M07-08-08", "Reconcile Accounts & GST", false, null, null, null, null, ms.showNode("M07-08-08", EntityType.Reports, 3759), EntityType.Reports, 3759);

            sideBarVM.AddChildMenuItem(auditReports, "M07-08-09", "Change in Item Tax Rates", false, null, null, null, null, ms.showNode("M07-08-09", EntityType.Reports, 1475), EntityType.Reports, 1475);

            // A third-level group for the expense audit reports, built with the id-only query.
            var gstExpenseAudit = sideBarVM.AddChildMenuItem(auditReports, "M07-08-10", "GST Expense Audit", false, arrowRight, arrowDown, null, null, ms.showNode("M07-08-10"));

            sideBarVM.AddChildMenuItem(gstExpenseAudit, "M07-08-10-01", "Expense - GST Nature-wise", false, null, null, null, null, ms.showNode("M07-08-10-01", EntityType.Reports, 3856), EntityType.Reports, 3856);

            sideBarVM.AddChildMenuItem(gstExpenseAudit, "M07-08-10-02", "GST Nature - Expense-wise", false, null, null, null, null, ms.showNode("M07-08-10-02", EntityType.Reports, 3857), EntityType.Reports, 3857);



            // The reconciliation group needs a reconciliation feature gate. Which of its children
            // exist depends on isDealerTypeComp below.
            var reconcileAccountsGST = sideBarVM.AddChildMenuItem(gstMenu, "M07-11", "Reconcile Books vs GST Portal Data", false, arrowRight, arrowDown, null, null, ms.showNode("M07-11") && FeatureGate.IsEnabled("BMG_GST_RECONCILIATION"));
            // Caches the dealer-type-1 test so the three blocks below and the M07-12 visibility
            // all read the same value.
            bool isDealerTypeComp = Constants.CompSettings.TypeOfDealer == 1;
            if (!isDealerTypeComp)
            {
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-01", "Reconcile GSTR-1", false, null, null, null, null, ms.showNode("M07-11-01", EntityType.Reports, 3778), EntityType.Reports, 3778);
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-02", "Reconcile GSTR-3B", false, null, null, null, null, ms.showNode("M07-11-02", EntityType.Reports, 3994), EntityType.Reports, 3994);
            }
            // Party-wise and voucher-wise reconcile captions switch between 2A and 4A by dealer
            // type. Their ids and records stay fixed.
            string gstr2AGSTR4ALabel2 = (isDealerTypeComp) ? "Reconcile GSTR-4A (Party Wise)" : "Reconcile GSTR-2A (Party Wise)";
            sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-03", gstr2AGSTR4ALabel2, false, null, null, null, null, ms.showNode("M07-11-03", EntityType.Reports, 3765), EntityType.Reports, 3765);
            string gstr2AGSTR4ALabel3 = (isDealerTypeComp) ? "Reconcile GSTR-4A (Vch. wise)" : "Reconcile GSTR-2A (Vch. wise)";
            sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-04", gstr2AGSTR4ALabel3, false, null, null, null, null, ms.showNode("M07-11-04", EntityType.Reports, 3743), EntityType.Reports, 3743);
            if (!isDealerTypeComp)
            {
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-05", "Reconcile GSTR-2A (IMPG/SEZ)", false, null, null, null, null, ms.showNode("M07-11-05", EntityType.Reports, 4038), EntityType.Reports, 4038);
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-06", "Reconcile GSTR-2B (Party Wise)", false, null, null, null, null, ms.showNode("M07-11-06", EntityType.Reports, 4022), EntityType.Reports, 4022);
                // The 2B voucher-wise reconcile reuses report 3743 from the 2A or 4A voucher-wise
                // entry at M07-11-04.
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-07", "Reconcile GSTR-2B (Vch. wise)", false, null, null, null, null, ms.showNode("M07-11-07", EntityType.Reports, 3743), EntityType.Reports, 3743);
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-08", "Reconcile GSTR-2B (IMPG/SEZ)", false, null, null, null, null, ms.showNode("M07-11-08", EntityType.Reports, 4038), EntityType.Reports, 4038);
            }


            // Dealer type 1 gets none of the three comparison reports. Each of them also needs its
            // own feature gate.
            if (!isDealerTypeComp)
            {
                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-11", "Compare Sales, GSTR-1 & GSTR-3B", false, null, null, null, null, ms.showNode("M07-11-11", EntityType.Reports, 3992) && FeatureGate.IsEnabled("BMG_COMPARE_SALES_GSTR1_GSTR3B"), EntityType.Reports, 3992);

                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-12", "Compare Purchase, GSTR-3B and GSTR-2A", false, null, null, null, null, ms.showNode("M07-11-12", EntityType.Reports, 4083) && FeatureGate.IsEnabled("BMG_COMPARE_PUR_GSTR3B_GSTR2A"), EntityType.Reports, 4083);

                sideBarVM.AddChildMenuItem(reconcileAccountsGST, "M07-11-13", "Compare Purchase, GSTR-3B and GSTR-2B", false, null, null, null, null, ms.showNode("M07-11-13", EntityType.Reports, 4084) && FeatureGate.IsEnabled("BMG_COMPARE_PUR_GSTR3B_GSTR2B"), EntityType.Reports, 4084);

            }


            // !isDealerTypeComp is tested first, so for dealer type 1 showNode and the gate are
            // never asked. The four children are still added under the node in that case.
            var reconcileGSTPortalData = sideBarVM.AddChildMenuItem(gstMenu, "M07-12", "Reconcile GST Portal Data", false, arrowRight, arrowDown, null, null, !isDealerTypeComp && ms.showNode("M07-12") && FeatureGate.IsEnabled("BMG_GST_RECONCILIATION"));
            sideBarVM.AddChildMenuItem(reconcileGSTPortalData, "M07-12-01", "Reconcile GSTR-2A vs GSTR-2B (Party Wise)", false, null, null, null, null, ms.showNode("M07-12-01", EntityType.Reports, 4055), EntityType.Reports, 4055);

            sideBarVM.AddChildMenuItem(reconcileGSTPortalData, "M07-12-02", "Reconcile GSTR-2A vs GSTR-2B (Vch. Wise)", false, null, null, null, null, ms.showNode("M07-12-02", EntityType.Reports, 4057), EntityType.Reports, 4057);

            sideBarVM.AddChildMenuItem(reconcileGSTPortalData, "M07-12-03", "Reconcile GSTR-3B vs GSTR-2A", false, null, null, null, null, ms.showNode("M07-12-03", EntityType.Reports, 4080), EntityType.Reports, 4080);

            sideBarVM.AddChildMenuItem(reconcileGSTPortalData, "M07-12-04", "Reconcile GSTR-3B vs GSTR-2B", false, null, null, null, null, ms.showNode("M07-12-04", EntityType.Reports, 4081), EntityType.Reports, 4081);

            // The other-reconciliation group reuses the reconciliation gate from M07-11. Only its
            // first child adds a further gate.
            var otherReconciliation = sideBarVM.AddChildMenuItem(gstMenu, "M07-13", "Other Reconciliation", false, arrowRight, arrowDown, null, null, ms.showNode("M07-13") && FeatureGate.IsEnabled("BMG_GST_RECONCILIATION"));
            sideBarVM.AddChildMenuItem(otherReconciliation, "M07-13-01", "RCM Paid vs RCM ITC Claimed", false, null, null, null, null, ms.showNode("M07-13-01", EntityType.Reports, 4082) && FeatureGate.IsEnabled("BMG_RCM_PAID_VS_RCM_ITC_RECON"), EntityType.Reports, 4082);

            sideBarVM.AddChildMenuItem(otherReconciliation, "M07-13-02", "ITC Claimed vs ITC Utilization", false, null, null, null, null, ms.showNode("M07-13-02", EntityType.Reports, 4079), EntityType.Reports, 4079);

            // All four GST ledger leaves share ExtraFunctions record 194, and each needs its own
            // feature gate.
            var GSTLedgers = sideBarVM.AddChildMenuItem(gstMenu, "M07-14", "GST Ledgers", false, arrowRight, arrowDown, null, null, ms.showNode("M07-14"));
            sideBarVM.AddChildMenuItem(GSTLedgers, "M07-14-01", "Cash/Credit Ledger Live Balances", false, null, null, null, null, ms.showNode("M07-14-01", EntityType.ExtraFunctions, 194) && FeatureGate.IsEnabled("BMG_LIVE_BALANCE_CASH_CREDIT"), EntityType.ExtraFunctions, 194);

            sideBarVM.AddChildMenuItem(GSTLedgers, "M07-14-02", "Electronic Cash/Credit Ledger", false, null, null, null, null, ms.showNode("M07-14-02", EntityType.ExtraFunctions, 194) && FeatureGate.IsEnabled("BMG_CHECK_ELECTRONIC_CASH_CREDIT"), EntityType.ExtraFunctions, 194);

            sideBarVM.AddChildMenuItem(GSTLedgers, "M07-14-03", "Electronic Liability Register", false, null, null, null, null, ms.showNode("M07-14-03", EntityType.ExtraFunctions, 194) && FeatureGate.IsEnabled("BMG_ELECTRONIC_LIABILITY_REGISTER"), EntityType.ExtraFunctions, 194);

            sideBarVM.AddChildMenuItem(GSTLedgers, "M07-14-04", "Electronic Credit Reversal & Reclaim Statement", false, null, null, null, null, ms.showNode("M07-14-04", EntityType.ExtraFunctions, 194) && FeatureGate.IsEnabled("BMG_ELECTRONIC_CREDIT_REVERSAL_RECLAIM"), EntityType.ExtraFunctions, 194);

            // ITC group. The two monthly tagging leaves below share one feature gate.
            var itcMenu = sideBarVM.AddChildMenuItem(gstMenu, "M07-15", "Input Tax Credit (ITC)", false, arrowRight, arrowDown, null, null, ms.showNode("M07-15"));
            sideBarVM.AddChildMenuItem(itcMenu, "M07-15-01", "Invoice Management System (IMS)", false, null, null, null, null, ms.showNode("M07-15-01", EntityType.ExtraFunctions, 195) && FeatureGate.IsEnabled("BMG_INVOICE_MGMT_SYSTEM"), EntityType.ExtraFunctions, 195);

            sideBarVM.AddChildMenuItem(itcMenu, "M07-15-02", "Monthly ITC Tagging (2A)", false, null, null, null, null, ms.showNode("M07-15-02", EntityType.Reports, 3996) && FeatureGate.IsEnabled("BMG_MONTHLY_ITC_TAGGING"), EntityType.Reports, 3996);

            sideBarVM.AddChildMenuItem(itcMenu, "M07-15-03", "Monthly ITC Tagging (2B)", false, null, null, null, null, ms.showNode("M07-15-03", EntityType.Reports, 4025) && FeatureGate.IsEnabled("BMG_MONTHLY_ITC_TAGGING"), EntityType.Reports, 4025);

            sideBarVM.AddChildMenuItem(itcMenu, "M07-15-04", "ITC Claimed Summary", false, null, null, null, null, ms.showNode("M07-15-04", EntityType.Reports, 4042), EntityType.Reports, 4042);

            sideBarVM.AddChildMenuItem(itcMenu, "M07-15-05", "ITC Claimed Register", false, null, null, null, null, ms.showNode("M07-15-05", EntityType.Reports, 4007), EntityType.Reports, 4007);


            // The RCM & Advance Tax group has its own gate. The two advance-tax leaves share
            // ExtraFunctions record 196.
            var RCMAdvanceTax = sideBarVM.AddChildMenuItem(gstMenu, "M07-16", "RCM & Advance Tax", false, arrowRight, arrowDown, null, null, ms.showNode("M07-16") && FeatureGate.IsEnabled("BMG_RCM_ADVANCE_RECEIPT_AUTO"));
            sideBarVM.AddChildMenuItem(RCMAdvanceTax, "M07-16-01", "Check/Post Consolidated RCM Payable", false, null, null, null, null, ms.showNode("M07-16-01", EntityType.Reports, 3855), EntityType.Reports, 3855);

            sideBarVM.AddChildMenuItem(RCMAdvanceTax, "M07-16-02", "Check/Post Tax on Advance Receipt", false, null, null, null, null, ms.showNode("M07-16-02", EntityType.ExtraFunctions, 196), EntityType.ExtraFunctions, 196);

            sideBarVM.AddChildMenuItem(RCMAdvanceTax, "M07-16-03", "Check/Post Tax Adjustable against Advance", false, null, null, null, null, ms.showNode("M07-16-03", EntityType.ExtraFunctions, 196), EntityType.ExtraFunctions, 196);

            // The GST Utilities group keeps the local name as written, and all its leaves share
            // ExtraFunctions record 197.
            var RegistrationEnablement_Changes = sideBarVM.AddChildMenuItem(gstMenu, "M07-17", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M07-17"));
            sideBarVM.AddChildMenuItem(RegistrationEnablement_Changes, "M07-17-02", "Port Address Details", false, null, null, null, null, ms.showNode("M07-17-02", EntityType.ExtraFunctions, 197), EntityType.ExtraFunctions, 197);

            sideBarVM.AddChildMenuItem(RegistrationEnablement_Changes, "M07-17-03", "Validate HSN", false, null, null, null, null, ms.showNode("M07-17-03", EntityType.ExtraFunctions, 197) && FeatureGate.IsEnabled("BMG_HSN_VALIDATION_SEARCH"), EntityType.ExtraFunctions, 197);

            sideBarVM.AddChildMenuItem(RegistrationEnablement_Changes, "M07-17-04", "Search HSN/SAC Code", false, null, null, null, null, ms.showNode("M07-17-04", EntityType.ExtraFunctions, 197), EntityType.ExtraFunctions, 197);

            sideBarVM.AddChildMenuItem(RegistrationEnablement_Changes, "M07-17-05", "Query on HSN/SAC Code", false, null, null, null, null, ms.showNode("M07-17-05", EntityType.ExtraFunctions, 197) && FeatureGate.IsEnabled("BMG_QUERY_GSTIN_HSN_SAC"), EntityType.ExtraFunctions, 197);



            // Inventory group. Its create-capable leaves use VoucherPolicy just as Sales and
            // Purchase do.
            var inventoryMenu = sideBarVM.AddMenuItem("M08", "Inventory", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M08"), EntityType.NULL);
            inventoryMenu.IconPath = "M12.83,2.18 a2,2 0 0 0 -1.66,0 L2.6,6.08 a1,1 0 0 0 0,1.83 L11.17,11.82 a2,2 0 0 0 1.66,0 L21.4,7.91 a1,1 0 0 0 0,-1.83 Z M22,17.65 L12.83,21.81 a2,2 0 0 1 -1.66,0 L2,17.65 M22,12.65 L12.83,16.81 a2,2 0 0 1 -1.66,0 L2,12.65";

            // Voucher 11 here is the same number as Delivery Challan under Sales, and voucher 4
            // below matches GRN under Purchase. Create flag and visibility follow that number
            // together with each item's own id.
            sideBarVM.AddChildMenuItem(inventoryMenu, "M08-01", "Material Out (Issue)", VoucherPolicy.canCreate(11).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M08-01", EntityType.Voucher, 11), EntityType.Voucher, 11);

            sideBarVM.AddChildMenuItem(inventoryMenu, "M08-02", "Material In (Receipt)", VoucherPolicy.canCreate(4).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M08-02", EntityType.Voucher, 4), EntityType.Voucher, 4);

            sideBarVM.AddChildMenuItem(inventoryMenu, "M08-03", "Stock Transfer", VoucherPolicy.canCreate(5).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M08-03", EntityType.Voucher, 5), EntityType.Voucher, 5);

            // Stock Journal also needs a feature gate on top of showNode.
            sideBarVM.AddChildMenuItem(inventoryMenu, "M08-10", "Stock Journal", VoucherPolicy.canCreate(8).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M08-10", EntityType.Voucher, 8) && FeatureGate.IsEnabled("BMG_STOCK_JOURNAL"), EntityType.Voucher, 8);

            // The utilities id M08-09 comes after M08-10 in the ids while being added earlier.
            var inventoryUtilitiesMenu = sideBarVM.AddChildMenuItem(inventoryMenu, "M08-09", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M08-09"));


            sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-03-01", "Update Billing/Shipping", false, null, null, null, null, ms.showNode("M08-09-03-01", EntityType.ExtraFunctions, 111), EntityType.ExtraFunctions, 111);

            sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-03-02", "Update Transport", false, null, null, null, null, ms.showNode("M08-09-03-02", EntityType.ExtraFunctions, 112), EntityType.ExtraFunctions, 112);

            sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-03-03", "Update Optional Fields", false, null, null, null, null, ms.showNode("M08-09-03-03", EntityType.ExtraFunctions, 113), EntityType.ExtraFunctions, 113);

            sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-03-06", "Op Material Receivable", false, null, null, null, null, ms.showNode("M08-09-03-06", EntityType.ExtraFunctions, 116), EntityType.ExtraFunctions, 116);

            sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-03-07", "Op Material Returnable", false, null, null, null, null, ms.showNode("M08-09-03-07", EntityType.ExtraFunctions, 117), EntityType.ExtraFunctions, 117);

            sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-05", "Google Drive Upload", false, null, null, null, null, ms.showNode("M08-09-05", EntityType.ExtraFunctions, 118), EntityType.ExtraFunctions, 118);

            // Reference Management uses plus icons rather than chevrons, yet it holds four
            // clear-reference leaves.
            var referenceManagement = sideBarVM.AddChildMenuItem(inventoryUtilitiesMenu, "M08-09-01", "Reference Management", false, null, null, plusIcon, plusIconHover, ms.showNode("M08-09-01"));

            sideBarVM.AddChildMenuItem(referenceManagement, "M08-09-01-01", "Clear Batch Ref", false, null, null, null, null, ms.showNode("M08-09-01-01", EntityType.ExtraFunctions, 119), EntityType.ExtraFunctions, 119);

            sideBarVM.AddChildMenuItem(referenceManagement, "M08-09-01-02", "Clear Order Ref", false, null, null, null, null, ms.showNode("M08-09-01-02", EntityType.ExtraFunctions, 120), EntityType.ExtraFunctions, 120);

            sideBarVM.AddChildMenuItem(referenceManagement, "M08-09-01-03", "Clear Quotation Ref", false, null, null, null, null, ms.showNode("M08-09-01-03", EntityType.ExtraFunctions, 121), EntityType.ExtraFunctions, 121);

            sideBarVM.AddChildMenuItem(referenceManagement, "M08-09-01-04", "Clear Challan Ref", false, null, null, null, null, ms.showNode("M08-09-01-04", EntityType.ExtraFunctions, 122), EntityType.ExtraFunctions, 122);

            // Reports group. It holds most of the Reports-typed leaves, and several sub-groups
            // depend on company settings.
            var reportsMenu = sideBarVM.AddMenuItem("M09", "Reports", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M09"), EntityType.NULL);

            reportsMenu.IconPath = "M3,3 V21 H21 M19,9 L14,14 L10,10 L7,13";
            // default(EntityType) is the enum's zero value and record 0 is passed explicitly.
            // Visibility needs showNode and a dashboard feature gate.
            sideBarVM.AddChildMenuItem(reportsMenu, "M09-00", "Dashboard", false, null, null, null, null, ms.showNode("M09-00") && FeatureGate.IsEnabled("BMG_DASHBOARD"), default(EntityType), 0);

            var finalResults = sideBarVM.AddChildMenuItem(reportsMenu, "M09-01", "Final Results", false, arrowRight, arrowDown, null, null, ms.showNode("M09-01"), default(EntityType), 0);

            // Balance Sheet and Profit & Loss each need a feature gate. Trial Balance and the
            // others below rely on showNode alone.
            sideBarVM.AddChildMenuItem(finalResults, "M09-01-01", "Balance Sheet", false, null, null, null, null, ms.showNode("M09-01-01", EntityType.Reports, 0) && FeatureGate.IsEnabled("BMG_BALANCE_SHEET"), EntityType.Reports, 0);

            sideBarVM.AddChildMenuItem(finalResults, "M09-01-02", "Profit & Loss A/C", false, null, null, null, null, ms.showNode("M09-01-02", EntityType.Reports, 1) && FeatureGate.IsEnabled("BMG_P_AND_L"), EntityType.Reports, 1);

            sideBarVM.AddChildMenuItem(finalResults, "M09-01-03", "Trial Balance", false, null, null, null, null, ms.showNode("M09-01-03", EntityType.Reports, 2), EntityType.Reports, 2);

            sideBarVM.AddChildMenuItem(finalResults, "M09-01-04", "Payment & Receipt A/C", false, null, null, null, null, ms.showNode("M09-01-04", EntityType.Reports, 1802), EntityType.Reports, 1802);

            sideBarVM.AddChildMenuItem(finalResults, "M09-01-05", "Income & Expenditure A/C", false, null, null, null, null, ms.showNode("M09-01-05", EntityType.Reports, 46), EntityType.Reports, 46);

            // Compares the year of CurFY with 2025. For example, year 2024 gives false, which
            // selects the Schedule III captions and report numbers 654 and 666. Year 2025 or later
            // gives true, which selects the Non Corporates captions and 655 and 667.
            bool isYearGreaterThan2024 = Constants.CompSettings.CurFY.Year >= 2025;
            string bsCaption = isYearGreaterThan2024 ? "Balance Sheet For Non Corporates" : "Balance Sheet as per Schedule III";
            string plCaption = isYearGreaterThan2024 ? "Profit & Loss For Non Corporates" : "Profit & Loss as per Schedule III";
            int bsReportType = isYearGreaterThan2024 ? 655 : 654;
            int plReportType = isYearGreaterThan2024 ? 667 : 666;

            // Both the caption and the report number come from the branch above, so the showNode
            // query and the item always agree on which report variant is used.
            sideBarVM.AddChildMenuItem(finalResults, "M09-01-06", bsCaption, false, null, null, null, null, ms.showNode("M09-01-06", EntityType.Reports, bsReportType), EntityType.Reports, bsReportType);

            sideBarVM.AddChildMenuItem(finalResults, "M09-01-07", plCaption, false, null, null, null, null, ms.showNode("M09-01-07", EntityType.Reports, plReportType), EntityType.Reports, plReportType);


            // Account Books group. Many registers below share report 21 and are told apart only by
            // id.
            var accountBooks = sideBarVM.AddChildMenuItem(reportsMenu, "M09-02", "Account Books", false, arrowRight, arrowDown, null, null, ms.showNode("M09-02"));

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-01", "Day Book", false, null, null, null, null, ms.showNode("M09-02-01", EntityType.Reports, 18), EntityType.Reports, 18);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-02", "Ledger", false, null, null, null, null, ms.showNode("M09-02-02", EntityType.Reports, 19), EntityType.Reports, 19);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-03", "Sub Ledger", false, null, null, null, null, ms.showNode("M09-02-03", EntityType.Reports, 24), EntityType.Reports, 24);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-04", "Cash/Bank Book", false, null, null, null, null, ms.showNode("M09-02-04", EntityType.Reports, 20), EntityType.Reports, 20);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-05", "Sales Register", false, null, null, null, null, ms.showNode("M09-02-05", EntityType.Reports, 21), EntityType.Reports, 21);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-06", "Purchase Register", false, null, null, null, null, ms.showNode("M09-02-06", EntityType.Reports, 21), EntityType.Reports, 21);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-07", "Sales Return Register", false, null, null, null, null, ms.showNode("M09-02-07", EntityType.Reports, 21), EntityType.Reports, 21);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-08", "Purchase Return Register", false, null, null, null, null, ms.showNode("M09-02-08", EntityType.Reports, 21), EntityType.Reports, 21);

            // Payment and Receipt registers share report 17 rather than 21.
            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-09", "Payment Register", false, null, null, null, null, ms.showNode("M09-02-09", EntityType.Reports, 17), EntityType.Reports, 17);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-10", "Receipt Register", false, null, null, null, null, ms.showNode("M09-02-10", EntityType.Reports, 17), EntityType.Reports, 17);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-11", "Journal Register", false, null, null, null, null, ms.showNode("M09-02-11", EntityType.Reports, 21), EntityType.Reports, 21);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-12", "Contra Register", false, null, null, null, null, ms.showNode("M09-02-12", EntityType.Reports, 21), EntityType.Reports, 21);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-13", "Debit Note Register", false, null, null, null, null, ms.showNode("M09-02-13", EntityType.Reports, 21), EntityType.Reports, 21);

            sideBarVM.AddChildMenuItem(accountBooks, "M09-02-14", "Credit Note Register", false, null, null, null, null, ms.showNode("M09-02-14", EntityType.Reports, 21), EntityType.Reports, 21);

            // The columnar group needs a multi-year columnar feature gate. Its ten children use
            // the id-only showNode query and pass no entity type or record.
            var accountBookColumnar = sideBarVM.AddChildMenuItem(accountBooks, "M09-02-15", "Columnar", false, arrowRight, arrowDown, null, null, ms.showNode("M09-02-15") && FeatureGate.IsEnabled("BMG_COLUMNAR_REGISTERS_MULTI_YEAR"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-01", "Sales Register", false, null, null, null, null, ms.showNode("M09-02-15-01"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-02", "Purchase Register", false, null, null, null, null, ms.showNode("M09-02-15-02"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-03", "Sales Return Register", false, null, null, null, null, ms.showNode("M09-02-15-03"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-04", "Purchase Return Register", false, null, null, null, null, ms.showNode("M09-02-15-04"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-05", "Payment Register", false, null, null, null, null, ms.showNode("M09-02-15-05"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-06", "Receipt Register", false, null, null, null, null, ms.showNode("M09-02-15-06"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-07", "Journal Register", false, null, null, null, null, ms.showNode("M09-02-15-07"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-08", "Contra Register", false, null, null, null, null, ms.showNode("M09-02-15-08"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-09", "Debit Note Register", false, null, null, null, null, ms.showNode("M09-02-15-09"));

            sideBarVM.AddChildMenuItem(accountBookColumnar, "M09-02-15-10", "Credit Note Register", false, null, null, null, null, ms.showNode("M09-02-15-10"));

            // Falls back to Salesman only when the setting is null or empty. A value made only of
            // spaces is kept as it is. For example, a setting of Agent produces the captions
            // Agent-Wise Receivable and Agent-Wise Payable below.
            string BrokerRepStr = !string.IsNullOrEmpty(Constants.CompSettings.BrokerRepStr) ? Constants.CompSettings.BrokerRepStr : "Salesman";

            // The Outstanding group lists receivable entries first and then the payable ones.
            var outstanding = sideBarVM.AddChildMenuItem(reportsMenu, "M09-03", "Outstanding", false, arrowRight, arrowDown, null, null, ms.showNode("M09-03"), default(EntityType), 0);

            // Receivable and payable leaves share report numbers in pairs (200, 201, 213, 216,
            // 205, 66, 210). Only the id separates each pair in the showNode query.
            sideBarVM.AddChildMenuItem(outstanding, "M09-03-01", "Amount Receivable", false, null, null, null, null, ms.showNode("M09-03-01", EntityType.Reports, 200), EntityType.Reports, 200);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-02", "Bills Receivable", false, null, null, null, null, ms.showNode("M09-03-02", EntityType.Reports, 201) && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 201);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-03", "Bills Receivable (FIFO)", false, null, null, null, null, ms.showNode("M09-03-03", EntityType.Reports, 213), EntityType.Reports, 213);

            // Three conditions must all hold: showNode, the Udyam feature gate, and the bill-wise
            // outstanding gate. Short-circuiting stops at the first false one.
            sideBarVM.AddChildMenuItem(outstanding, "M09-03-04", "Udyam No.-wise Receivable", false, null, null, null, null, ms.showNode("M09-03-04", EntityType.Reports, 216) && FeatureGate.IsEnabled("BMG_UDYAM_WISE_RECEIVABLE_PAYABLE") && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 216);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-05", "Ageing Receivables", false, null, null, null, null, ms.showNode("M09-03-05", EntityType.Reports, 205) && FeatureGate.IsEnabled("BMG_RECEIVABLES_PAYABLES_AGEING") && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 205);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-06", "Ageing Receivables (FIFO Basis)", false, null, null, null, null, ms.showNode("M09-03-06", EntityType.Reports, 66), EntityType.Reports, 66);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-07", $"{BrokerRepStr}-Wise Receivable", false, null, null, null, null, ms.showNode("M09-03-07", EntityType.Reports, 210) && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 210);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-08", "Amount Payable", false, null, null, null, null, ms.showNode("M09-03-08", EntityType.Reports, 200), EntityType.Reports, 200);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-09", "Bills Payable", false, null, null, null, null, ms.showNode("M09-03-09", EntityType.Reports, 201) && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 201);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-10", "Bills Payable (FIFO)", false, null, null, null, null, ms.showNode("M09-03-10", EntityType.Reports, 213), EntityType.Reports, 213);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-11", "Udyam No.-wise Payable", false, null, null, null, null, ms.showNode("M09-03-11", EntityType.Reports, 216) && FeatureGate.IsEnabled("BMG_UDYAM_WISE_RECEIVABLE_PAYABLE") && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 216);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-12", "Ageing Payables", false, null, null, null, null, ms.showNode("M09-03-12", EntityType.Reports, 205) && FeatureGate.IsEnabled("BMG_RECEIVABLES_PAYABLES_AGEING") && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 205);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-13", "Ageing Payables (FIFO Basis)", false, null, null, null, null, ms.showNode("M09-03-13", EntityType.Reports, 66), EntityType.Reports, 66);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-14", $"{BrokerRepStr}-Wise Payable", false, null, null, null, null, ms.showNode("M09-03-14", EntityType.Reports, 210) && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 210);

            sideBarVM.AddChildMenuItem(outstanding, "M09-03-15", "On Account Entries", false, null, null, null, null, ms.showNode("M09-03-15", EntityType.Reports, 206) && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 206);

            // MSME Audit Info needs its own gate plus the same bill-wise outstanding gate that
            // most entries in this group check.
            sideBarVM.AddChildMenuItem(outstanding, "M09-03-16", "MSME Audit Info", false, null, null, null, null, ms.showNode("M09-03-16", EntityType.Reports, 141) && FeatureGate.IsEnabled("BMG_MSME_AUDIT_REPORT") && FeatureGate.IsEnabled("BMG_BILL_WISE_OUTSTANDING_REPORTS"), EntityType.Reports, 141);


            // Account Summary group. All its leaves are Reports-typed and need no feature gate.
            var accountSummary = sideBarVM.AddChildMenuItem(reportsMenu, "M09-04", "Account Summary", false, arrowRight, arrowDown, null, null, ms.showNode("M09-04"));
            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-01", "Monthly Summary", false, null, null, null, null, ms.showNode("M09-04-01", EntityType.Reports, 55), EntityType.Reports, 55);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-02", "Transaction Summary", false, null, null, null, null, ms.showNode("M09-04-02", EntityType.Reports, 54), EntityType.Reports, 54);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-03", "PDC Details", false, null, null, null, null, ms.showNode("M09-04-03", EntityType.Reports, 64), EntityType.Reports, 64);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-04", "Settlement Summary", false, null, null, null, null, ms.showNode("M09-04-04", EntityType.Reports, 81), EntityType.Reports, 81);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-05", "Settlement Details", false, null, null, null, null, ms.showNode("M09-04-05", EntityType.Reports, 80), EntityType.Reports, 80);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-06", "Parties with Invalid PAN", false, null, null, null, null, ms.showNode("M09-04-06", EntityType.Reports, 73), EntityType.Reports, 73);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-07", "Party Turnover Details", false, null, null, null, null, ms.showNode("M09-04-07", EntityType.Reports, 74), EntityType.Reports, 74);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-08", "Daily Summary", false, null, null, null, null, ms.showNode("M09-04-08", EntityType.Reports, 52), EntityType.Reports, 52);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-09", "Party Cash Summary", false, null, null, null, null, ms.showNode("M09-04-09", EntityType.Reports, 76), EntityType.Reports, 76);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-10", "UnBilled Parties", false, null, null, null, null, ms.showNode("M09-04-10", EntityType.Reports, 48), EntityType.Reports, 48);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-11", "Cash Against Invoices", false, null, null, null, null, ms.showNode("M09-04-11", EntityType.Reports, 77), EntityType.Reports, 77);

            sideBarVM.AddChildMenuItem(accountSummary, "M09-04-12", "Cash/Credit Summary", false, null, null, null, null, ms.showNode("M09-04-12", EntityType.Reports, 75), EntityType.Reports, 75);

            // Interest Calculation group, with an explicit default entity type and record 0 like
            // several other report groups.
            var interestCalculation = sideBarVM.AddChildMenuItem(reportsMenu, "M09-13", "Interest Calculation", false, arrowRight, arrowDown, null, null, ms.showNode("M09-13"), default(EntityType), 0);

            sideBarVM.AddChildMenuItem(interestCalculation, "M09-13-01", "Product Basis", false, null, null, null, null, ms.showNode("M09-13-01", EntityType.Reports, 250), EntityType.Reports, 250);

            // The bill-wise interest entries need the company's BillByBill setting after showNode.
            // Receivable and payable share report 251.
            sideBarVM.AddChildMenuItem(interestCalculation, "M09-13-02", "Bills Receivable", false, null, null, null, null, ms.showNode("M09-13-02", EntityType.Reports, 251) && Constants.CompSettings.BillByBill, EntityType.Reports, 251);

            sideBarVM.AddChildMenuItem(interestCalculation, "M09-13-03", "Bills Payable", false, null, null, null, null, ms.showNode("M09-13-03", EntityType.Reports, 251) && Constants.CompSettings.BillByBill, EntityType.Reports, 251);

            // Commission and Depreciation are leaves attached directly to reportsMenu rather than
            // to a sub-group.
            sideBarVM.AddChildMenuItem(reportsMenu, "M09-05", "Commission", false, null, null, null, null, ms.showNode("M09-05", EntityType.Reports, 321), EntityType.Reports, 321);

            sideBarVM.AddChildMenuItem(reportsMenu, "M09-06", "Depreciation", false, null, null, null, null, ms.showNode("M09-06", EntityType.Reports, 354), EntityType.Reports, 354);

            // The whole Cost Centre branch is added only when the CostCentres setting is on.
            // Without it the tree has no M09-16 node.
            if (Constants.CompSettings.CostCentres)
            {
                var costCentre = sideBarVM.AddChildMenuItem(reportsMenu, "M09-16", "Cost Centre", false, arrowRight, arrowDown, null, null, ms.showNode("M09-16"));

                sideBarVM.AddChildMenuItem(costCentre, "M09-16-01", "Cost Centre Trial", false, null, null, null, null, ms.showNode("M09-16-01", EntityType.Reports, 151), EntityType.Reports, 151);

                sideBarVM.AddChildMenuItem(costCentre, "M09-16-02", "Cost Centre Ledger", false, null, null, null, null, ms.showNode("M09-16-02", EntityType.Reports, 150), EntityType.Reports, 150);

                sideBarVM.AddChildMenuItem(costCentre, "M09-16-03", "Cost Centre Monthly Summary", false, null, null, null, null, ms.showNode("M09-16-03", EntityType.Reports, 152), EntityType.Reports, 152);

                sideBarVM.AddChildMenuItem(costCentre, "M09-16-04", "Cost Centre Account Summary", false, null, null, null, null, ms.showNode("M09-16-04", EntityType.Reports, 156), EntityType.Reports, 156);

                sideBarVM.AddChildMenuItem(costCentre, "M09-16-05", "Cost Centre Voucher Type Summary", false, null, null, null, null, ms.showNode("M09-16-05", EntityType.Reports, 158), EntityType.Reports, 158);
            }


            // Inventory Status
            var stockStatusMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-07", "Stock Status", false, arrowRight, arrowDown, null, null, ms.showNode("M09-07"));

            // The first child repeats the group caption Stock Status under its own id and report.
            sideBarVM.AddChildMenuItem(stockStatusMenu, "M09-07-01", "Stock Status", false, null, null, null, null, ms.showNode("M09-07-01", EntityType.Reports, 502), EntityType.Reports, 502);

            sideBarVM.AddChildMenuItem(stockStatusMenu, "M09-07-02", "Stock Status (HSN Code Wise)", false, null, null, null, null, ms.showNode("M09-07-02", EntityType.Reports, 3404), EntityType.Reports, 3404);
            sideBarVM.AddChildMenuItem(stockStatusMenu, "M09-07-03", "Stock Status (Tax Rate Wise)", false, null, null, null, null, ms.showNode("M09-07-03", EntityType.Reports, 3749), EntityType.Reports, 3749);


            // Stock Book
            var inventoryBooksMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-08", "Inventory Books", false, arrowRight, arrowDown, null, null, ms.showNode("M09-08"), default(EntityType), 0);
            // Three Inventory Books leaves added before the standard and columnar register
            // sub-groups.
            sideBarVM.AddChildMenuItem(inventoryBooksMenu, "M09-08-01", "Stock Ledger", false, null, null, null, null, ms.showNode("M09-08-01", EntityType.Reports, 1002), EntityType.Reports, 1002);
            sideBarVM.AddChildMenuItem(inventoryBooksMenu, "M09-08-02", "Item Warehouse Ledger", false, null, null, null, null, ms.showNode("M09-08-02", EntityType.Reports, 1003), EntityType.Reports, 1003);
            sideBarVM.AddChildMenuItem(inventoryBooksMenu, "M09-08-03", "Warehouse Register", false, null, null, null, null, ms.showNode("M09-08-03", EntityType.Reports, 1005), EntityType.Reports, 1005);

            // The standard registers all share report 1004. Id and company settings decide which
            // of them appear.
            var inventoryStandardMenu = sideBarVM.AddChildMenuItem(inventoryBooksMenu, "M09-08-07", "Inventory Registers Standard", false, arrowRight, arrowDown, null, null, ms.showNode("M09-08-07"), default(EntityType), 0);

            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-01", "Sales Register", false, null, null, null, null, ms.showNode("M09-08-07-01", EntityType.Reports, 1004), EntityType.Reports, 1004);

            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-02", "Purchase Register", false, null, null, null, null, ms.showNode("M09-08-07-02", EntityType.Reports, 1004), EntityType.Reports, 1004);

            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-03", "Sales Return Register", false, null, null, null, null, ms.showNode("M09-08-07-03", EntityType.Reports, 1004), EntityType.Reports, 1004);

            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-04", "Purchase Return Register", false, null, null, null, null, ms.showNode("M09-08-07-04", EntityType.Reports, 1004), EntityType.Reports, 1004);

            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-05", "Material Issue Register", false, null, null, null, null, ms.showNode("M09-08-07-05", EntityType.Reports, 1004), EntityType.Reports, 1004);

            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-06", "Material Receipt Register", false, null, null, null, null, ms.showNode("M09-08-07-06", EntityType.Reports, 1004), EntityType.Reports, 1004);

            // The Stock Transfer register exists only with MultiGodown. The same setting gates its
            // columnar counterpart below.
            if (Constants.CompSettings.MultiGodown)
            {
                sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-07", "Stock Transfer Register", false, null, null, null, null, ms.showNode("M09-08-07-07", EntityType.Reports, 1004), EntityType.Reports, 1004);
            }
            // Stock Journal Register is added without any setting check. Only showNode filters it.
            sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-10", "Stock Journal Register", false, null, null, null, null, ms.showNode("M09-08-07-10", EntityType.Reports, 1004), EntityType.Reports, 1004);

            // The order registers need OrderProcessing, and the quotation registers below need the
            // matching quotation settings.
            if (Constants.CompSettings.OrderProcessing)
            {
                sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-11", "Sale Order Register", false, null, null, null, null, ms.showNode("M09-08-07-11", EntityType.Reports, 1004), EntityType.Reports, 1004);

                sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-12", "Purchase Order Register", false, null, null, null, null, ms.showNode("M09-08-07-12", EntityType.Reports, 1004), EntityType.Reports, 1004);
            }

            if (Constants.CompSettings.EnableSaleQuotation)
            {
                sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-13", "Sale Quotation Register", false, null, null, null, null, ms.showNode("M09-08-07-13", EntityType.Reports, 1004), EntityType.Reports, 1004);
            }
            if (Constants.CompSettings.EnablePurchaseQuotation)
            {
                sideBarVM.AddChildMenuItem(inventoryStandardMenu, "M09-08-07-14", "Purchase Quotation Register", false, null, null, null, null, ms.showNode("M09-08-07-14", EntityType.Reports, 1004), EntityType.Reports, 1004);
            }

            // The columnar sub-group shares the multi-year columnar gate with the account-book
            // columnar group. Its leaves use report 1010.
            var inventoryColumnarMenu = sideBarVM.AddChildMenuItem(inventoryBooksMenu, "M09-08-08", "Inventory Registers Columnar", false, arrowRight, arrowDown, null, null, ms.showNode("M09-08-08") && FeatureGate.IsEnabled("BMG_COLUMNAR_REGISTERS_MULTI_YEAR"), default(EntityType), 0);

            sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-01", "Sales Register", false, null, null, null, null, ms.showNode("M09-08-08-01", EntityType.Reports, 1010), EntityType.Reports, 1010);

            sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-02", "Purchase Register", false, null, null, null, null, ms.showNode("M09-08-08-02", EntityType.Reports, 1010), EntityType.Reports, 1010);

            sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-03", "Sales Return Register", false, null, null, null, null, ms.showNode("M09-08-08-03", EntityType.Reports, 1010), EntityType.Reports, 1010);

            sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-04", "Purchase Return Register", false, null, null, null, null, ms.showNode("M09-08-08-04", EntityType.Reports, 1010), EntityType.Reports, 1010);

            sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-05", "Material Issue Register", false, null, null, null, null, ms.showNode("M09-08-08-05", EntityType.Reports, 1010), EntityType.Reports, 1010);

            sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-06", "Material Receipt Register", false, null, null, null, null, ms.showNode("M09-08-08-06", EntityType.Reports, 1010), EntityType.Reports, 1010);

            // These setting checks repeat the ones in the standard list, so the standard and
            // columnar lists offer the same optional registers.
            if (Constants.CompSettings.MultiGodown)
            {
                sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-07", "Stock Transfer Register", false, null, null, null, null, ms.showNode("M09-08-08-07", EntityType.Reports, 1010), EntityType.Reports, 1010);
            }

            if (Constants.CompSettings.OrderProcessing)
            {
                sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-08", "Sale Order Register", false, null, null, null, null, ms.showNode("M09-08-08-08", EntityType.Reports, 1010), EntityType.Reports, 1010);

                sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-09", "Purchase Order Register", false, null, null, null, null, ms.showNode("M09-08-08-09", EntityType.Reports, 1010), EntityType.Reports, 1010);
            }
            if (Constants.CompSettings.EnableSaleQuotation)
            {
                sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-10", "Sale Quotation Register", false, null, null, null, null, ms.showNode("M09-08-08-10", EntityType.Reports, 1010), EntityType.Reports, 1010);
            }

            if (Constants.CompSettings.EnablePurchaseQuotation)
            {
                sideBarVM.AddChildMenuItem(inventoryColumnarMenu, "M09-08-08-11", "Purchase Quotation Register", false, null, null, null, null, ms.showNode("M09-08-08-11", EntityType.Reports, 1010), EntityType.Reports, 1010);
            }

            // Bill Sundry Ledger is added after both register sub-groups, so it is the last child
            // of Inventory Books.
            sideBarVM.AddChildMenuItem(inventoryBooksMenu, "M09-08-09", "Bill Sundry Ledger", false, null, null, null, null, ms.showNode("M09-08-09", EntityType.Reports, 1006), EntityType.Reports, 1006);


            // Stock Reports
            var inventorysummaryMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-14", "Inventory Summary", false, arrowRight, arrowDown, null, null, ms.showNode("M09-14"), default(EntityType), 0);

            // Monthly Summary under Inventory Summary, the first of five leaves attached to
            // inventorysummaryMenu.
            sideBarVM.AddChildMenuItem(inventorysummaryMenu, "M09-14-01", "Monthly Summary", false, null, null, null, null, ms.showNode("M09-14-01", EntityType.Reports, 1056), EntityType.Reports, 1056);

            // The following three leaves carry M09-08 ids yet are attached to the M09-14 Inventory
            // Summary group.
            sideBarVM.AddChildMenuItem(inventorysummaryMenu, "M09-08-05", "Unmoved Items", false, null, null, null, null, ms.showNode("M09-08-05", EntityType.Reports, 1061), EntityType.Reports, 1061);

            sideBarVM.AddChildMenuItem(inventorysummaryMenu, "M09-08-04", "Item Critical Level", false, null, null, null, null, ms.showNode("M09-08-04", EntityType.Reports, 1065) && FeatureGate.IsEnabled("BMG_STOCK_REORDER_LEVELS"), EntityType.Reports, 1065);

            sideBarVM.AddChildMenuItem(inventorysummaryMenu, "M09-08-06", "Stock Ageing FIFO Basis", false, null, null, null, null, ms.showNode("M09-08-06", EntityType.Reports, 1064), EntityType.Reports, 1064);

            // Scheme Report needs the EnableScheme setting after showNode.
            sideBarVM.AddChildMenuItem(inventorysummaryMenu, "M09-14-02", "Scheme Report", false, null, null, null, null, ms.showNode("M09-14-02", EntityType.Reports, 1251) && Constants.CompSettings.EnableScheme, EntityType.Reports, 1251);


            // Advance Inventory
            var advanceInventoryMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-09", "Advanced Inventory", false, arrowRight, arrowDown, null, null, ms.showNode("M09-09"));


            // Batch-wise Stock and Expiring Batches share report 1101 and differ only by id.
            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-01", "Batch-wise Stock", false, null, null, null, null, ms.showNode("M09-09-01", EntityType.Reports, 1101), EntityType.Reports, 1101);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-02", "Expiring Batches", false, null, null, null, null, ms.showNode("M09-09-02", EntityType.Reports, 1101), EntityType.Reports, 1101);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-09", "Batch - On Account", false, null, null, null, null, ms.showNode("M09-09-09", EntityType.Reports, 1104), EntityType.Reports, 1104);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-03", "MRP-wise Stock", false, null, null, null, null, ms.showNode("M09-09-03", EntityType.Reports, 1107), EntityType.Reports, 1107);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-04", "MRP-wise Stock Ledger", false, null, null, null, null, ms.showNode("M09-09-04", EntityType.Reports, 1137), EntityType.Reports, 1137);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-05", "Parameterized Stock", false, null, null, null, null, ms.showNode("M09-09-05", EntityType.Reports, 1114), EntityType.Reports, 1114);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-06", "Parameterized Orders", false, null, null, null, null, ms.showNode("M09-09-06", EntityType.Reports, 1623), EntityType.Reports, 1623);

            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-07", "BCN-wise Stock", false, null, null, null, null, ms.showNode("M09-09-07", EntityType.Reports, 1140), EntityType.Reports, 1140);



            sideBarVM.AddChildMenuItem(advanceInventoryMenu, "M09-09-08", "Serial No.-wise Stock", false, null, null, null, null, ms.showNode("M09-09-08", EntityType.Reports, 1109), EntityType.Reports, 1109);

            // The Quotation / Order / Challan Processing group lists pending reports first, then
            // statements whose ids run in reverse order.
            var orderProcessing = sideBarVM.AddChildMenuItem(reportsMenu, "M09-10", "Quotation / Order / Challan Processing", false, arrowRight, arrowDown, null, null, ms.showNode("M09-10"), default(EntityType), 0);

            sideBarVM.AddChildMenuItem(orderProcessing, "M09-10-01", "Pending Quotation", false, null, null, null, null, ms.showNode("M09-10-01", EntityType.Reports, 1614), EntityType.Reports, 1614);

            sideBarVM.AddChildMenuItem(orderProcessing, "M09-10-02", "Pending Order", false, null, null, null, null, ms.showNode("M09-10-02", EntityType.Reports, 1602), EntityType.Reports, 1602);

            sideBarVM.AddChildMenuItem(orderProcessing, "M09-10-03", "Pending Challan", false, null, null, null, null, ms.showNode("M09-10-03", EntityType.Reports, 1607), EntityType.Reports, 1607);

            sideBarVM.AddChildMenuItem(orderProcessing, "M09-10-06", "Quotation wise Statement", false, null, null, null, null, ms.showNode("M09-10-06", EntityType.Reports, 1612), EntityType.Reports, 1612);

            sideBarVM.AddChildMenuItem(orderProcessing, "M09-10-05", "Order wise Statement", false, null, null, null, null, ms.showNode("M09-10-05", EntityType.Reports, 1609), EntityType.Reports, 1609);

            sideBarVM.AddChildMenuItem(orderProcessing, "M09-10-04", "Challan wise Statement", false, null, null, null, null, ms.showNode("M09-10-04", EntityType.Reports, 1610), EntityType.Reports, 1610);

            // TDSReports is tested before showNode, so the menu service is not asked when the
            // setting is off.
            var TDSMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-11", "TDS", false, arrowRight, arrowDown, null, null, Constants.CompSettings.TDSReports && ms.showNode("M09-11"));


            // The caption depends on CurFY's year. For example, 2025 gives Form 26Q and 2026 gives
            // Form 140. The same string also builds the annexure caption.
            string form26Q = Constants.CompSettings.CurFY.Year >= 2026 ? "Form 140" : "Form 26Q";
            sideBarVM.AddChildMenuItem(TDSMenu, "M09-11-01", form26Q, false, null, null, null, null, ms.showNode("M09-11-01", EntityType.Reports, 1159), EntityType.Reports, 1159);

            sideBarVM.AddChildMenuItem(TDSMenu, "M09-11-02", $"{form26Q} Annexure", false, null, null, null, null, ms.showNode("M09-11-02", EntityType.Reports, 1160), EntityType.Reports, 1160);

            sideBarVM.AddChildMenuItem(TDSMenu, "M09-11-03", "TDS Deduction Details (Non-Salary)", false, null, null, null, null, ms.showNode("M09-11-03", EntityType.Reports, 1156), EntityType.Reports, 1156);

            sideBarVM.AddChildMenuItem(TDSMenu, "M09-11-04", "Audit Report", false, null, null, null, null, ms.showNode("M09-11-04", EntityType.Reports, 1157), EntityType.Reports, 1157);

            sideBarVM.AddChildMenuItem(TDSMenu, "M09-11-05", "Payments eligible for TDS", false, null, null, null, null, ms.showNode("M09-11-05", EntityType.Reports, 3659), EntityType.Reports, 3659);

            sideBarVM.AddChildMenuItem(TDSMenu, "M09-11-06", "Purchases eligible for TDS", false, null, null, null, null, ms.showNode("M09-11-06", EntityType.Reports, 3661), EntityType.Reports, 3661);



            // MIS
            var MISMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-15", "MIS", false, arrowRight, arrowDown, null, null, ms.showNode("M09-15"), default(EntityType), 0);

            // Cash Flow and Fund Flow sit directly under MIS. Profitability reports form a nested
            // group below them.
            sideBarVM.AddChildMenuItem(MISMenu, "M09-15-01", "Cash Flow", false, null, null, null, null, ms.showNode("M09-15-01", EntityType.Reports, 1801), EntityType.Reports, 1801);

            sideBarVM.AddChildMenuItem(MISMenu, "M09-15-02", "Fund Flow", false, null, null, null, null, ms.showNode("M09-15-02", EntityType.Reports, 1805), EntityType.Reports, 1805);

            // Profitability sub-group with three Reports-typed leaves for bill-wise, party-wise
            // and item-wise views.
            var profitabilityMISMenu = sideBarVM.AddChildMenuItem(MISMenu, "M09-15-03", "Profitability Reports", false, arrowRight, arrowDown, null, null, ms.showNode("M09-15-03"), default(EntityType), 0);

            sideBarVM.AddChildMenuItem(profitabilityMISMenu, "M09-15-03-01", "Bill-wise", false, null, null, null, null, ms.showNode("M09-15-03-01", EntityType.Reports, 1826), EntityType.Reports, 1826);
            sideBarVM.AddChildMenuItem(profitabilityMISMenu, "M09-15-03-02", "Party-wise", false, null, null, null, null, ms.showNode("M09-15-03-02", EntityType.Reports, 1827), EntityType.Reports, 1827);
            sideBarVM.AddChildMenuItem(profitabilityMISMenu, "M09-15-03-03", "Item-wise", false, null, null, null, null, ms.showNode("M09-15-03-03", EntityType.Reports, 1837), EntityType.Reports, 1837);
            // CreditLimits is tested before showNode.
            sideBarVM.AddChildMenuItem(MISMenu, "M09-15-04", "Credit Limit Variance", false, null, null, null, null, Constants.CompSettings.CreditLimits && ms.showNode("M09-15-04", EntityType.Reports, 1810), EntityType.Reports, 1810);

            var checkList = sideBarVM.AddChildMenuItem(reportsMenu, "M09-12", "Check List", false, arrowRight, arrowDown, null, null, ms.showNode("M09-12"));

            sideBarVM.AddChildMenuItem(checkList, "M09-12-01", "Master Statistics", false, null, null, null, null, ms.showNode("M09-12-01", EntityType.Reports, 122), EntityType.Reports, 122);

            sideBarVM.AddChildMenuItem(checkList, "M09-12-02", "Voucher Statistics", false, null, null, null, null, ms.showNode("M09-12-02", EntityType.Reports, 121), EntityType.Reports, 121);

            // The audit trail appears when either check-list setting is on and showNode allows it.
            // The parentheses make the OR happen before the AND.
            sideBarVM.AddChildMenuItem(checkList, "M09-12-03", "Audit Trail", false, null, null, null, null, (Constants.CompSettings.MaintainCheckList || Constants.CompSettings.MaintainDetailedCheckList) && ms.showNode("M09-12-03", EntityType.Reports, 142), EntityType.Reports, 142);

            // The approval report needs EnableAuthorisation. The Approve Vouchers/Masters entry
            // under More checks the same setting.
            sideBarVM.AddChildMenuItem(checkList, "M09-12-04", "Approval Report", false, null, null, null, null, Constants.CompSettings.EnableAuthorisation && ms.showNode("M09-12-04", EntityType.Reports, 120), EntityType.Reports, 120);


            // The query system group's two leaves use the id-only query.
            var querySystemMenu = sideBarVM.AddChildMenuItem(reportsMenu, "M09-17", "Query System", false, arrowRight, arrowDown, null, null, ms.showNode("M09-17"));

            sideBarVM.AddChildMenuItem(querySystemMenu, "M09-17-01", "Search Party", false, null, null, null, null, ms.showNode("M09-17-01"));

            sideBarVM.AddChildMenuItem(querySystemMenu, "M09-17-02", "Query on Masters", false, null, null, null, null, ms.showNode("M09-17-02"));



            // More group: vouchers without items, data exchange, misc entry, utilities and
            // masters.
            var moreMenu = sideBarVM.AddMenuItem("M10", "More", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M10"), EntityType.NULL);
            moreMenu.IconPath = "M4,3 H9 a1,1 0 0 1 1,1 V9 a1,1 0 0 1 -1,1 H4 a1,1 0 0 1 -1,-1 V4 a1,1 0 0 1 1,-1 Z M15,3 H20 a1,1 0 0 1 1,1 V9 a1,1 0 0 1 -1,1 H15 a1,1 0 0 1 -1,-1 V4 a1,1 0 0 1 1,-1 Z M15,14 H20 a1,1 0 0 1 1,1 V20 a1,1 0 0 1 -1,1 H15 a1,1 0 0 1 -1,-1 V15 a1,1 0 0 1 1,-1 Z M4,14 H9 a1,1 0 0 1 1,1 V20 a1,1 0 0 1 -1,1 H4 a1,1 0 0 1 -1,-1 V15 a1,1 0 0 1 1,-1 Z";


            // Journal, Contra and the note vouchers take their create flags from VoucherPolicy,
            // like the Sales entries.
            sideBarVM.AddChildMenuItem(moreMenu, "M10-01", "Journal", VoucherPolicy.canCreate(16).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-01", EntityType.Voucher, 16), EntityType.Voucher, 16);

            sideBarVM.AddChildMenuItem(moreMenu, "M10-02", "Contra", VoucherPolicy.canCreate(15).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-02", EntityType.Voucher, 15), EntityType.Voucher, 15);

            sideBarVM.AddChildMenuItem(moreMenu, "M10-03", "Debit Note w/o Item", VoucherPolicy.canCreate(17).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-03", EntityType.Voucher, 17), EntityType.Voucher, 17);

            sideBarVM.AddChildMenuItem(moreMenu, "M10-04", "Credit Note w/o Item", VoucherPolicy.canCreate(18).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-04", EntityType.Voucher, 18), EntityType.Voucher, 18);


            // The data-exchange group passes isParent: false by name while getting chevrons and
            // many children. Several extra children are attached near the end of the method.
            var dataExchange = sideBarVM.AddChildMenuItem(moreMenu, "M10-11", "Data Export Import", isParent: false, arrowRight, arrowDown, null, null, ms.showNode("M10-11"));

            // The import sub-group needs an import feature gate and uses plus icons.
            var masterImport = sideBarVM.AddChildMenuItem(dataExchange, "M10-11-01", "Via Excel/Google Sheet", isParent: false, null, null, plusIcon, plusIconHover, ms.showNode("M10-11-01") && FeatureGate.IsEnabled("BMG_IMPORT_MASTERS_VOUCHERS_EXCEL"));

            sideBarVM.AddChildMenuItem(masterImport, "M10-11-01-01", "Items", false, null, null, null, null, ms.showNode("M10-11-01-01", EntityType.Master1, 6), EntityType.Master1, 6);

            sideBarVM.AddChildMenuItem(masterImport, "M10-11-01-02", "Accounts", false, null, null, null, null, ms.showNode("M10-11-01-02", EntityType.Master1, 2), EntityType.Master1, 2);

            // The Vouchers import leaf uses the id-only query and no entity type, unlike the Items
            // and Accounts leaves above it.
            sideBarVM.AddChildMenuItem(masterImport, "M10-11-01-04", "Vouchers", false, null, null, null, null, ms.showNode("M10-11-01-04"));


            // Opening-reference import group. Each leaf has a distinct ExtraFunctions record from
            // 168 to 173.
            var OpeningRefExcel = sideBarVM.AddChildMenuItem(dataExchange, "M10-11-02", "Import Op Ref from Excel", false, null, null, plusIcon, plusIconHover, ms.showNode("M10-11-02"));

            sideBarVM.AddChildMenuItem(OpeningRefExcel, "M10-11-02-01", "Bill References", false, null, null, null, null, ms.showNode("M10-11-02-01", EntityType.ExtraFunctions, 168), EntityType.ExtraFunctions, 168);

            sideBarVM.AddChildMenuItem(OpeningRefExcel, "M10-11-02-02", "Serial No.", false, null, null, null, null, ms.showNode("M10-11-02-02", EntityType.ExtraFunctions, 169), EntityType.ExtraFunctions, 169);

            sideBarVM.AddChildMenuItem(OpeningRefExcel, "M10-11-02-03", "Parameter", false, null, null, null, null, ms.showNode("M10-11-02-03", EntityType.ExtraFunctions, 170), EntityType.ExtraFunctions, 170);

            sideBarVM.AddChildMenuItem(OpeningRefExcel, "M10-11-02-04", "Batch", false, null, null, null, null, ms.showNode("M10-11-02-04", EntityType.ExtraFunctions, 171), EntityType.ExtraFunctions, 171);

            sideBarVM.AddChildMenuItem(OpeningRefExcel, "M10-11-02-05", "WH-wise Stock", false, null, null, null, null, ms.showNode("M10-11-02-05", EntityType.ExtraFunctions, 172), EntityType.ExtraFunctions, 172);

            sideBarVM.AddChildMenuItem(OpeningRefExcel, "M10-11-02-06", "MRP-wise Stock", false, null, null, null, null, ms.showNode("M10-11-02-06", EntityType.ExtraFunctions, 173), EntityType.ExtraFunctions, 173);



            // The XML exchange group contains an Export Data sub-group and a plain Import Data
            // leaf.
            var dataExchangeXML = sideBarVM.AddChildMenuItem(dataExchange, "M10-11-03", "Data Export/Import (XML)", false, null, null, plusIcon, plusIconHover, ms.showNode("M10-11-03"));

            var exportDataMenu = sideBarVM.AddChildMenuItem(dataExchangeXML, "M10-11-03-01", "Export Data", isParent: false, null, null, plusIcon, plusIconHover, ms.showNode("M10-11-03-01"));

            sideBarVM.AddChildMenuItem(exportDataMenu, "M10-11-03-01-01", "Masters", false, null, null, null, null, ms.showNode("M10-11-03-01-01", EntityType.ExtraFunctions, 283), EntityType.ExtraFunctions, 283);

            sideBarVM.AddChildMenuItem(exportDataMenu, "M10-11-03-01-02", "Transactions", false, null, null, null, null, ms.showNode("M10-11-03-01-02", EntityType.ExtraFunctions, 284), EntityType.ExtraFunctions, 284);

            sideBarVM.AddChildMenuItem(dataExchangeXML, "M10-11-03-02", "Import Data", false, null, null, null, null, ms.showNode("M10-11-03-02", EntityType.ExtraFunctions, 285), EntityType.ExtraFunctions, 285);


            // The branch and head office exchange entries all use the id-only query with no
            // record.
            sideBarVM.AddChildMenuItem(dataExchange, "M10-11-04", "Receive Data From BO", false, null, null, null, null, ms.showNode("M10-11-04"));

            sideBarVM.AddChildMenuItem(dataExchange, "M10-11-05", "Exchange Data With HO", false, null, null, null, null, ms.showNode("M10-11-05"));

            sideBarVM.AddChildMenuItem(dataExchange, "M10-11-07", "Data Sync Explorer", false, null, null, null, null, ms.showNode("M10-11-07"));

            sideBarVM.AddChildMenuItem(dataExchange, "M10-11-08", "BO Sync Timing Details", false, null, null, null, null, ms.showNode("M10-11-08"));

            // EnableDataSyncToBO switches the caption between the BO and HO forms. The id and
            // children do not change.
            string boOrHo = Constants.CompSettings.EnableDataSyncToBO ? "Bulk Data Updation To BO" : "Bulk Data Updation To HO";
            var bulkDataUpdation = sideBarVM.AddChildMenuItem(dataExchange, "M10-11-06", boOrHo, false, null, null, plusIcon, plusIconHover, ms.showNode("M10-11-06"));

            sideBarVM.AddChildMenuItem(bulkDataUpdation, "M10-11-06-01", "Masters", false, null, null, null, null, ms.showNode("M10-11-06-01"));

            sideBarVM.AddChildMenuItem(bulkDataUpdation, "M10-11-06-02", "Transactions", false, null, null, null, null, ms.showNode("M10-11-06-02"));



            // The misc data entry group uses plus icons. It contains both leaves and the nested
            // Opening Information group.
            var MiscDataEntryMenu = sideBarVM.AddChildMenuItem(moreMenu, "M10-12", "Misc. Data Entry", false, null, null, plusIcon, plusIconHover, ms.showNode("M10-12"));

            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-01", "Transport Details", false, null, null, null, null, ms.showNode("M10-12-01", EntityType.ExtraFunctions, 175), EntityType.ExtraFunctions, 175);

            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-02", "Purchase Bill No./Date", false, null, null, null, null, ms.showNode("M10-12-02", EntityType.ExtraFunctions, 176), EntityType.ExtraFunctions, 176);

            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-04", "Billing/Shipping Details", false, null, null, null, null, ms.showNode("M10-12-04", EntityType.ExtraFunctions, 178), EntityType.ExtraFunctions, 178);

            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-07", "Voucher Optional Fields", false, null, null, null, null, ms.showNode("M10-12-07", EntityType.ExtraFunctions, 181), EntityType.ExtraFunctions, 181);

            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-08", "Transporter's GSTIN / ID", false, null, null, null, null, ms.showNode("M10-12-08", EntityType.ExtraFunctions, 182), EntityType.ExtraFunctions, 182);

            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-09", "Port Address", false, null, null, null, null, ms.showNode("M10-12-09", EntityType.ExtraFunctions, 183), EntityType.ExtraFunctions, 183);

            // The opening information leaves reuse the voucher numbers of the Sales, Purchase and
            // Inventory entries, each with its own id.
            var OpeningInfoMenu = sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-10", "Opening Information", false, null, null, plusIcon, plusIconHover, ms.showNode("M10-12-10"));

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-01", "Material Receivable", false, null, null, null, null, ms.showNode("M10-12-10-01", EntityType.Voucher, 4), EntityType.Voucher, 4);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-02", "Material Returnable", false, null, null, null, null, ms.showNode("M10-12-10-02", EntityType.Voucher, 11), EntityType.Voucher, 11);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-03", "Sales Quotations", false, null, null, null, null, ms.showNode("M10-12-10-03", EntityType.Voucher, 26), EntityType.Voucher, 26);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-04", "Purchase Quotations", false, null, null, null, null, ms.showNode("M10-12-10-04", EntityType.Voucher, 27), EntityType.Voucher, 27);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-05", "Sales Orders", false, null, null, null, null, ms.showNode("M10-12-10-05", EntityType.Voucher, 12), EntityType.Voucher, 12);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-06", "Purchase Orders", false, null, null, null, null, ms.showNode("M10-12-10-06", EntityType.Voucher, 13), EntityType.Voucher, 13);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-07", "Sales Challan", false, null, null, null, null, ms.showNode("M10-12-10-07", EntityType.Voucher, 9), EntityType.Voucher, 9);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-08", "Sales Return Challan", false, null, null, null, null, ms.showNode("M10-12-10-08", EntityType.Voucher, 3), EntityType.Voucher, 3);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-09", "Purchase Challan", false, null, null, null, null, ms.showNode("M10-12-10-09", EntityType.Voucher, 2), EntityType.Voucher, 2);

            sideBarVM.AddChildMenuItem(OpeningInfoMenu, "M10-12-10-10", "Purchase Return Challan", false, null, null, null, null, ms.showNode("M10-12-10-10", EntityType.Voucher, 10), EntityType.Voucher, 10);

            // HSN/SAC Description uses ExtraFunctions record 199, the same record as Barcode
            // Printing further down.
            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-12", "HSN/SAC Description", false, null, null, null, null, ms.showNode("M10-12-12", EntityType.ExtraFunctions, 199), EntityType.ExtraFunctions, 199);

            // Visibility is a literal true, with no entity type or showNode check.
            sideBarVM.AddChildMenuItem(MiscDataEntryMenu, "M10-12-11", "Update Balance Sheet Stock", false, null, null, null, null, true);

            // More-menu utilities group. The local name is kept as spelled.
            var utiliiesMenu = sideBarVM.AddChildMenuItem(moreMenu, "M10-14", "Utilities", false, arrowRight, arrowDown, null, null, ms.showNode("M10-14"));

            sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-05", "Deactivate Masters", false, null, null, null, null, ms.showNode("M10-14-05", EntityType.ExtraFunctions, 198), EntityType.ExtraFunctions, 198);

            // An M10-12 id placed under the M10-14 utilities group.
            sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-12-03", "Regularize PDC", false, null, null, null, null, ms.showNode("M10-12-03", EntityType.ExtraFunctions, 177), EntityType.ExtraFunctions, 177);

            // Auto Adjust References is always visible. Its leaves depend on company settings, and
            // only the order-wise leaf also asks showNode.
            var autoRef = sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-06", "Auto Adjust References", false, arrowRight, arrowDown, null, null, true);

            // Bill-wise references show only with BillByBill and batch-wise only with
            // BatchByBatch. showNode is not consulted for either.
            sideBarVM.AddChildMenuItem(autoRef, "M10-14-06-01", "Bill-wise References", false, null, null, null, null, Constants.CompSettings.BillByBill);

            sideBarVM.AddChildMenuItem(autoRef, "M10-14-06-02", "Batch-wise References", false, null, null, null, null, Constants.CompSettings.BatchByBatch);

            sideBarVM.AddChildMenuItem(autoRef, "M10-14-06-03", "Order-wise References", false, null, null, null, null, ms.showNode("M10-14-06-03"));

            // Clear References follows the same pattern, with an extra quotation and challan leaf.
            // Their ids are added out of numeric order.
            var clearRef = sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-07", "Clear References", false, arrowRight, arrowDown, null, null, true);

            sideBarVM.AddChildMenuItem(clearRef, "M10-14-07-01", "Bill-wise References", false, null, null, null, null, Constants.CompSettings.BillByBill);

            sideBarVM.AddChildMenuItem(clearRef, "M10-14-07-02", "Batch-wise References", false, null, null, null, null, Constants.CompSettings.BatchByBatch);

            sideBarVM.AddChildMenuItem(clearRef, "M10-14-07-04", "Quotation-wise References", false, null, null, null, null, ms.showNode("M10-14-07-04"));

            sideBarVM.AddChildMenuItem(clearRef, "M10-14-07-03", "Order-wise References", false, null, null, null, null, ms.showNode("M10-14-07-03"));

            sideBarVM.AddChildMenuItem(clearRef, "M10-14-07-05", "Challan-wise References", false, null, null, null, null, ms.showNode("M10-14-07-05"));


            // Data Freezing depends only on a feature gate, with no showNode query.
            sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-08", "Data Freezing", false, null, null, null, null, FeatureGate.IsEnabled("BMG_TRANSACTION_LOCKING"));

            // Mapping of Masters is always visible.
            sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-11", "Mapping of Masters", false, null, null, null, null, true);

            // True whenever GlobalVars.provider is not 1. Both image entries below need it.
            bool is64bit = Constants.GlobalVars.provider != 1;
            // Master Images needs that flag and either the item-master or account-master image
            // setting. For example, provider 2 with only EnableAccMastImageSaving on gives true.
            sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-09", "Master Images", false, null, null, null, null, is64bit && (Constants.CompSettings.EnableItemMastImageSaving || Constants.CompSettings.EnableAccMastImageSaving));

            sideBarVM.AddChildMenuItem(utiliiesMenu, "M10-14-10", "Voucher Images", false, null, null, null, null, is64bit && (Constants.CompSettings.EnableInvVchImageSaving || Constants.CompSettings.EnableAccVchImageSaving));

            // Masters group. Each leaf takes its create flag from MasterPolicy.canCreate with the
            // same number it passes to showNode.
            var MastersMenu = sideBarVM.AddChildMenuItem(moreMenu, "M10-15", "Masters", false, arrowRight, arrowDown, null, null, ms.showNode("M10-15"));

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-01", "Account", MasterPolicy.canCreate(2).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-01", EntityType.Master1, 2), EntityType.Master1, 2);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-02", "Account Group", MasterPolicy.canCreate(1).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-02", EntityType.Master1, 1), EntityType.Master1, 1);

            // Uses the company's custom caption unless it is null, empty or whitespace. This is
            // stricter than the salesman caption above, which only checks for null or empty.
            var account_Category = string.IsNullOrWhiteSpace(Constants.CompSettings.AccCategoryCaption) ? "Account Category" : Constants.CompSettings.AccCategoryCaption;
            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-30", account_Category, MasterPolicy.canCreate(70).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-30", EntityType.Master1, 70), EntityType.Master1, 70);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-04", "Bill Sundry", MasterPolicy.canCreate(9).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-04", EntityType.Master1, 9), EntityType.Master1, 9);

            // Cost Centre and Cost Centre Group masters need the CostCentres setting before
            // showNode is asked.
            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-06", "Cost Centre", MasterPolicy.canCreate(4).Invoke(), null, null, plusIcon, plusIconHover, Constants.CompSettings.CostCentres && ms.showNode("M10-15-06", EntityType.Master1, 4), EntityType.Master1, 4);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-07", "Cost Centre Group", MasterPolicy.canCreate(3).Invoke(), null, null, plusIcon, plusIconHover, Constants.CompSettings.CostCentres && ms.showNode("M10-15-07", EntityType.Master1, 3), EntityType.Master1, 3);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-08", "Country", MasterPolicy.canCreate(55).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-08", EntityType.Master1, 55), EntityType.Master1, 55);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-14", "Item Group", MasterPolicy.canCreate(5).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-14", EntityType.Master1, 5), EntityType.Master1, 5);

            if (Constants.CompSettings.MaintainItemCategory)
            {
                var item_Category = string.IsNullOrWhiteSpace(Constants.CompSettings.ItemCategoryCaption) ? "Item Category" : Constants.CompSettings.ItemCategoryCaption;
                // Added only with MaintainItemCategory. It passes true for the create slot, a
                // literal true for visibility and EntityType.NULL, so no policy or showNode check
                // applies.
                sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-31", item_Category, true, null, null, plusIcon, plusIconHover, true, EntityType.NULL);
            }
            // Master Series Group needs EnableMasterSeriesGroup, and Reference Group below needs
            // BillByBillRefGroup.
            if (Constants.CompSettings.EnableMasterSeriesGroup)
            {
                sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-15", "Master Series Group", MasterPolicy.canCreate(26).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-15", EntityType.Master1, 26), EntityType.Master1, 26);
            }

            if (Constants.CompSettings.BillByBillRefGroup)
            {
                sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-32", "Reference Group", MasterPolicy.canCreate(52).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-32", EntityType.Master1, 52), EntityType.Master1, 52);
            }

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-16", "Warehouse", MasterPolicy.canCreate(11).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-16", EntityType.Master1, 11), EntityType.Master1, 11);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-17", "Warehouse Group", MasterPolicy.canCreate(10).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-17", EntityType.Master1, 10), EntityType.Master1, 10);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-18", "Purchase Type", MasterPolicy.canCreate(14).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-18", EntityType.Master1, 14), EntityType.Master1, 14);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-19", "Sale Type", MasterPolicy.canCreate(13).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-19", EntityType.Master1, 13), EntityType.Master1, 13);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-20", "Salesman", MasterPolicy.canCreate(19).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-20", EntityType.Master1, 19), EntityType.Master1, 19);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-22", "Scheme", MasterPolicy.canCreate(32).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-22", EntityType.Master1, 32), EntityType.Master1, 32);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-23", "State", MasterPolicy.canCreate(56).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-23", EntityType.Master1, 56), EntityType.Master1, 56);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-25", "Tax Category", MasterPolicy.canCreate(25).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-25", EntityType.Master1, 25), EntityType.Master1, 25);

            // C# concatenation treats a null caption as empty, so a missing TDSCaption yields the
            // caption " Category" with a leading space.
            var TDSC = Constants.CompSettings.TDSCaption;
            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-26", TDSC + " Category", MasterPolicy.canCreate(22).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-26", EntityType.Master1, 22), EntityType.Master1, 22);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-27", "Unit", MasterPolicy.canCreate(8).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-27", EntityType.Master1, 8), EntityType.Master1, 8);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-33", "Discount Structure", MasterPolicy.canCreate(30).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-33", EntityType.Master1, 30), EntityType.Master1, 30);

            sideBarVM.AddChildMenuItem(MastersMenu, "M10-15-34", "Markup Structure", MasterPolicy.canCreate(31).Invoke(), null, null, plusIcon, plusIconHover, ms.showNode("M10-15-34", EntityType.Master1, 31), EntityType.Master1, 31);

            // Barcode Printing is attached to moreMenu with plus icons. It needs showNode for
            // record 199 and a barcode feature gate.
            sideBarVM.AddChildMenuItem(moreMenu, "M10-16", "Barcode Printing", false, null, null, plusIcon, plusIconHover, ms.showNode("M10-16", EntityType.ExtraFunctions, 199) && FeatureGate.IsEnabled("BMG_ITEM_BARCODE_DESIGN_PRINT"), EntityType.ExtraFunctions, 199);

            // Starts false, so the Access import entry stays visible unless the lookup below
            // succeeds and reports IsAccess.
            bool supressAutoSyncMenu = false;
            // Any exception from resolving the provider is swallowed and leaves the flag false. A
            // null provider also leaves it false. Only a resolved provider with IsAccess true sets
            // it.
            try { var cs = ServiceRegistry.Resolve<IConnectionInfoProvider>(); supressAutoSyncMenu = cs != null && cs.IsAccess; } catch { }
            // Extra data-exchange leaves are attached here, after the Masters group, so they
            // follow the earlier data-exchange children. This one carries an M01 id and is always
            // visible.
            sideBarVM.AddChildMenuItem(dataExchange, "M01-08", "Import Data from SQL", false, null, null, null, null, true);

            sideBarVM.AddChildMenuItem(dataExchange, "M10-11-09", "Tally2Busy", false, null, null, null, null, true);

            sideBarVM.AddChildMenuItem(dataExchange, "M10-11-10", "Marg2Busy", false, null, null, null, null, true);

            // AI Scan is always visible and is attached directly to moreMenu.
            sideBarVM.AddChildMenuItem(moreMenu, "M10-90", "AI Scan", false, null, null, null, null, true);

            // Visible only when the suppress flag is false. For example, when the connection
            // provider reports IsAccess true, the Access import entry is hidden.
            sideBarVM.AddChildMenuItem(dataExchange, "M10-30", "Import Data from Access", false, null, null, null, null, !supressAutoSyncMenu);

            // Approve Vouchers/Masters needs EnableAuthorisation before showNode is asked.
            sideBarVM.AddChildMenuItem(moreMenu, "M10-31", "Approve Vouchers/Masters", false, null, null, null, null, Constants.CompSettings.EnableAuthorisation && ms.showNode("M10-31"));

            // Settings group: mobile app, feature options, series, printing, messaging, document
            // design, report design and pricing structures.
            var settingsMenu = sideBarVM.AddMenuItem("M11", "Settings", false, null, null, arrowRight, arrowDown, null, null, isNodeEnabled: false, isNodeVisible: ms.showNode("M11"), EntityType.NULL);
            settingsMenu.IconPath = "M12.22,2 H11.78 a2,2 0 0 0 -2,2 V4.18 a2,2 0 0 1 -1,1.73 L8.35,6.16 a2,2 0 0 1 -2,0 L6.2,6.08 a2,2 0 0 0 -2.73,0.73 L3.25,7.19 a2,2 0 0 0 0.73,2.73 L4.13,10.02 a2,2 0 0 1 1,1.72 V12.26 a2,2 0 0 1 -1,1.74 L3.98,14.08 a2,2 0 0 0 -0.73,2.73 L3.47,17.19 a2,2 0 0 0 2.73,0.73 L6.35,17.84 a2,2 0 0 1 2,0 L8.78,18.09 a2,2 0 0 1 1,1.73 V20 a2,2 0 0 0 2,2 H12.22 a2,2 0 0 0 2,-2 V19.82 a2,2 0 0 1 1,-1.73 L15.65,17.84 a2,2 0 0 1 2,0 L17.8,17.92 a2,2 0 0 0 2.73,-0.73 L20.75,16.8 a2,2 0 0 0 -0.73,-2.73 L19.87,13.99 a2,2 0 0 1 -1,-1.74 V11.75 a2,2 0 0 1 1,-1.74 L20.02,9.92 a2,2 0 0 0 0.73,-2.73 L20.53,6.81 a2,2 0 0 0 -2.73,-0.73 L17.65,6.16 a2,2 0 0 1 -2,0 L15.22,5.91 a2,2 0 0 1 -1,-1.73 V4 a2,2 0 0 0 -2,-2 Z M9,12 a3,3 0 1 0 6,0 a3,3 0 0 0 -6,0";

            // The mobile app sub-group's leaves use small ExtraFunctions records (11, 12 and 13).
            var MobileAppMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M11-01", "Mobile App", false, arrowRight, arrowDown, null, null, ms.showNode("M11-01"));

            sideBarVM.AddChildMenuItem(MobileAppMenu, "M11-01-01", "Configuration & Data Sync", false, null, null, null, null, ms.showNode("M11-01-01", EntityType.ExtraFunctions, 11), EntityType.ExtraFunctions, 11);

            sideBarVM.AddChildMenuItem(MobileAppMenu, "M11-01-03", "Temporary Voucher Details", false, null, null, null, null, ms.showNode("M11-01-03", EntityType.ExtraFunctions, 13), EntityType.ExtraFunctions, 13);

            // The audit log needs showNode, India GST, and either E-Way Bill or E-Invoice being
            // required. The parentheses group the OR before the ANDs.
            sideBarVM.AddChildMenuItem(MobileAppMenu, "M11-01-02", "E-Way Bill/E-Invoice Audit Log", false, null, null, null, null, ms.showNode("M11-01-02", EntityType.ExtraFunctions, 12) && Constants.CompSettings.ApplicableGSTIndia && (Constants.CompSettings.EWayBillReqd || Constants.CompSettings.EInvoiceReq), EntityType.ExtraFunctions, 12);


            // Feature / Option group. Two leaves also need feature gates.
            var featureOptionMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M11-02", "Feature / Option", false, arrowRight, arrowDown, null, null, ms.showNode("M11-02"));

            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-01", "Regional Settings", false, null, null, null, null, ms.showNode("M11-02-01", EntityType.ExtraFunctions, 21) && FeatureGate.IsEnabled("BMG_REGIONAL_SETTINGS"), EntityType.ExtraFunctions, 21);

            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-02", "General", false, null, null, null, null, ms.showNode("M11-02-02", EntityType.ExtraFunctions, 22), EntityType.ExtraFunctions, 22);

            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-03", "Accounts", false, null, null, null, null, ms.showNode("M11-02-03", EntityType.ExtraFunctions, 23), EntityType.ExtraFunctions, 23);

            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-04", "Inventory", false, null, null, null, null, ms.showNode("M11-02-04", EntityType.ExtraFunctions, 24), EntityType.ExtraFunctions, 24);

            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-05", "GST / VAT", false, null, null, null, null, ms.showNode("M11-02-05", EntityType.ExtraFunctions, 25), EntityType.ExtraFunctions, 25);

            // Reads TDSCaption again and uses it directly as a caption, with no suffix added this
            // time.
            var tdsc = Constants.CompSettings.TDSCaption;
            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-06", tdsc, false, null, null, null, null, ms.showNode("M11-02-06", EntityType.ExtraFunctions, 26) && FeatureGate.IsEnabled("BMG_TDS_TCS_SUMMARY"), EntityType.ExtraFunctions, 26);

            sideBarVM.AddChildMenuItem(featureOptionMenu, "M11-02-07", "Enterprise", false, null, null, null, null, ms.showNode("M11-02-07", EntityType.ExtraFunctions, 27) && FeatureGate.IsEnabled("BMG_SALES_APPROVALS"), EntityType.ExtraFunctions, 27);


            // Series configuration group with four ExtraFunctions leaves numbered 31 to 34.
            var seriesConfig = sideBarVM.AddChildMenuItem(settingsMenu, "M11-03", "Series Configuration", false, arrowRight, arrowDown, null, null, ms.showNode("M11-03"));

            sideBarVM.AddChildMenuItem(seriesConfig, "M11-03-01", "Vch Series Configuration", false, null, null, null, null, ms.showNode("M11-03-01", EntityType.ExtraFunctions, 31), EntityType.ExtraFunctions, 31);

            sideBarVM.AddChildMenuItem(seriesConfig, "M11-03-02", "Multiple Series Creation", false, null, null, null, null, ms.showNode("M11-03-02", EntityType.ExtraFunctions, 32), EntityType.ExtraFunctions, 32);

            sideBarVM.AddChildMenuItem(seriesConfig, "M11-03-03", "Vch Series Group Management", false, null, null, null, null, ms.showNode("M11-03-03", EntityType.ExtraFunctions, 33), EntityType.ExtraFunctions, 33);

            sideBarVM.AddChildMenuItem(seriesConfig, "M11-03-04", "Bulk Voucher Numbering", false, null, null, null, null, ms.showNode("M11-03-04", EntityType.ExtraFunctions, 34), EntityType.ExtraFunctions, 34);

            // Master, Printer, Email, WA/SMS and Warning configuration are leaves directly under
            // Settings.
            sideBarVM.AddChildMenuItem(settingsMenu, "M11-04", "Master Configuration", false, null, null, null, null, ms.showNode("M11-04", EntityType.ExtraFunctions, 40), EntityType.ExtraFunctions, 40);

            sideBarVM.AddChildMenuItem(settingsMenu, "M11-05", "Printer Configuration", false, null, null, null, null, ms.showNode("M11-05", EntityType.ExtraFunctions, 41), EntityType.ExtraFunctions, 41);

            // Email and WA/SMS configuration share one messaging feature gate.
            sideBarVM.AddChildMenuItem(settingsMenu, "M11-06", "Email Configuration", false, null, null, null, null, ms.showNode("M11-06", EntityType.ExtraFunctions, 42) && FeatureGate.IsEnabled("BMG_EMAIL_SMS_WHATSAPP_BUSY"), EntityType.ExtraFunctions, 42);

            sideBarVM.AddChildMenuItem(settingsMenu, "M11-07", "WA / SMS Configuration", false, null, null, null, null, ms.showNode("M11-07", EntityType.ExtraFunctions, 43) && FeatureGate.IsEnabled("BMG_EMAIL_SMS_WHATSAPP_BUSY"), EntityType.ExtraFunctions, 43);

            sideBarVM.AddChildMenuItem(settingsMenu, "M11-09", "Warning Configuration", false, null, null, null, null, ms.showNode("M11-09", EntityType.ExtraFunctions, 45) && FeatureGate.IsEnabled("BMG_WARNING_ALARMS"), EntityType.ExtraFunctions, 45);
           

            // Document design group. Its Reference Detail Printing sub-group is filtered by
            // company settings.
            var DocConfigMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M11-10", "Document Design Configuration", false, arrowRight, arrowDown, null, null, ms.showNode("M11-10"));

            sideBarVM.AddChildMenuItem(DocConfigMenu, "M11-10-01", "Invoice Printing - Standard", false, null, null, null, null, ms.showNode("M11-10-01", EntityType.ExtraFunctions, 51), EntityType.ExtraFunctions, 51);

            sideBarVM.AddChildMenuItem(DocConfigMenu, "M11-10-04", "Copy Title Configuration", false, null, null, null, null, ms.showNode("M11-10-04", EntityType.ExtraFunctions, 54), EntityType.ExtraFunctions, 54);

            sideBarVM.AddChildMenuItem(DocConfigMenu, "M11-10-05", "Accounting Voucher Printing - Standard", false, null, null, null, null, ms.showNode("M11-10-05", EntityType.ExtraFunctions, 55), EntityType.ExtraFunctions, 55);

            // Each reference-printing leaf uses the id-only query and then checks the company
            // setting for that reference kind.
            var RefDetailPrintingMenu = sideBarVM.AddChildMenuItem(DocConfigMenu, "M11-10-10", "Reference Detail Printing", false, arrowRight, arrowDown, null, null, ms.showNode("M11-10-10"));

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-01", "Bill Reference", false, null, null, null, null, ms.showNode("M11-10-10-01") && Constants.CompSettings.BillByBill);

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-02", "Serial No.", false, null, null, null, null, ms.showNode("M11-10-10-02") && Constants.CompSettings.EnableSerialNoTracking);

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-03", "Batch", false, null, null, null, null, ms.showNode("M11-10-10-03") && Constants.CompSettings.BatchByBatch);

            // The quotation entry appears when either sales or purchase quotations are enabled.
            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-07", "Quotation", false, null, null, null, null, ms.showNode("M11-10-10-07") && (Constants.CompSettings.EnableSaleQuotation || Constants.CompSettings.EnablePurchaseQuotation));

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-08", "Order", false, null, null, null, null, ms.showNode("M11-10-10-08") && Constants.CompSettings.OrderProcessing);

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-09", "Challan", false, null, null, null, null, ms.showNode("M11-10-10-09") && Constants.CompSettings.EnableChallan);

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-04", "Parameter", false, null, null, null, null, ms.showNode("M11-10-10-04") && Constants.CompSettings.EnableMultiParamStock);

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-05", "Cost Centre", false, null, null, null, null, ms.showNode("M11-10-10-05") && Constants.CompSettings.CostCentres);

            sideBarVM.AddChildMenuItem(RefDetailPrintingMenu, "M11-10-10-06", "Sub Ledger", false, null, null, null, null, ms.showNode("M11-10-10-06") && Constants.CompSettings.MaintainSubLedger);

            // Reports Design group with a columnar sub-group and two ageing-slab leaves.
            var ReportsDesignMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M11-11", "Reports Design", false, arrowRight, arrowDown, null, null, ms.showNode("M11-11"));

            // The columnar sub-group has no chevrons yet has two children. It uses the multi-year
            // columnar gate like the other columnar menus.
            var ColumnarReportsMenu = sideBarVM.AddChildMenuItem(ReportsDesignMenu, "M11-11-01", "Columnar Reports", false, null, null, null, null, ms.showNode("M11-11-01") && FeatureGate.IsEnabled("BMG_COLUMNAR_REGISTERS_MULTI_YEAR"));

            sideBarVM.AddChildMenuItem(ColumnarReportsMenu, "M11-11-01-01", "Account Registers", false, null, null, null, null, ms.showNode("M11-11-01-01"));

            sideBarVM.AddChildMenuItem(ColumnarReportsMenu, "M11-11-01-02", "Inventory Registers", false, null, null, null, null, ms.showNode("M11-11-01-02"));

            sideBarVM.AddChildMenuItem(ReportsDesignMenu, "M11-11-03", "Ageing Analysis Slab - Accounts", false, null, null, null, null, ms.showNode("M11-11-03", EntityType.ExtraFunctions, 73), EntityType.ExtraFunctions, 73);

            sideBarVM.AddChildMenuItem(ReportsDesignMenu, "M11-11-04", "Ageing Analysis Slab - Inventory", false, null, null, null, null, ms.showNode("M11-11-04", EntityType.ExtraFunctions, 74), EntityType.ExtraFunctions, 74);

            // Other Configuration group. The pricing structure groups after it are attached to
            // settingsMenu rather than to this group.
            var OtherConfigurationMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M11-12", "Other Configuration", false, arrowRight, arrowDown, null, null, ms.showNode("M11-12"));

            sideBarVM.AddChildMenuItem(OtherConfigurationMenu, "M11-12-01", "Maximum Entries in Voucher", false, null, null, null, null, ms.showNode("M11-12-01", EntityType.ExtraFunctions, 81), EntityType.ExtraFunctions, 81);

            // Each flag needs the matching pricing mode to equal 2, and showNode is only asked
            // after that test. Each flag is computed once and used for both the parent's and the
            // child's visibility.
            bool isSalesMatrixEnabled = Constants.CompSettings.PricingMode == 2 && ms.showNode("M11-12-12", EntityType.ExtraFunctions, 92);
            bool isPurcMatrixEnabled = Constants.CompSettings.PricingModeForPurc == 2 && ms.showNode("M11-12-13", EntityType.ExtraFunctions, 93);
            // The parent is visible when either flag is true. For example, PricingMode 2 with
            // PricingModeForPurc 1 and showNode true shows the parent with only the Sales child
            // visible.
            var pIStrucMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M11-12-18", "Party-Item Price Structure", false, arrowRight, arrowDown, null, null, isSalesMatrixEnabled || isPurcMatrixEnabled);

            sideBarVM.AddChildMenuItem(pIStrucMenu, "M11-12-12", "Sales", false, null, null, null, null, isSalesMatrixEnabled, EntityType.ExtraFunctions, 92);

            sideBarVM.AddChildMenuItem(pIStrucMenu, "M11-12-13", "Purchase", false, null, null, null, null, isPurcMatrixEnabled, EntityType.ExtraFunctions, 93);

            // Same scheme with pricing mode 3 and M10-21 ids. For example, both modes set to 3 and
            // showNode true for both gives a visible parent with both children.
            bool isSalesQRTMatrixEnabled = Constants.CompSettings.PricingMode == 3 && ms.showNode("M10-21-01", EntityType.ExtraFunctions, 90);
            bool isPurcQRTMatrixEnabled = Constants.CompSettings.PricingModeForPurc == 3 && ms.showNode("M10-21-02", EntityType.ExtraFunctions, 91);
            // The quantity discount group carries an M10-21 id but is attached to settingsMenu.
            var IQtyDiscMenu = sideBarVM.AddChildMenuItem(settingsMenu, "M10-21", "Item Qty Discount Structure", false, arrowRight, arrowDown, null, null, isSalesQRTMatrixEnabled || isPurcQRTMatrixEnabled);

            sideBarVM.AddChildMenuItem(IQtyDiscMenu, "M10-21-01", "Sales", false, null, null, null, null, isSalesQRTMatrixEnabled, EntityType.ExtraFunctions, 90);

            sideBarVM.AddChildMenuItem(IQtyDiscMenu, "M10-21-02", "Purchase", false, null, null, null, null, isPurcQRTMatrixEnabled, EntityType.ExtraFunctions, 91);

            // The footer separator is added after the last Settings item, so it closes the item
            // list.
            sideBarVM.AddFooterSeparator();
            // Builds the rights JSON once every item exists and before empty-parent hiding runs.
            // GetSideBarData calls it again after this builder returns.
            MenuService.GenerateMenuRightsJson(sideBarVM);
            // Runs last, once on the complete tree. Any item added after this call would not be
            // part of that pass.
            sideBarVM.HideEmptyParents();
            return sideBarVM;
        }

        /// <summary>
        /// Turns a relative asset path into a WPF pack URI for an application resource. It returns
        /// null instead of throwing, so a missing or unreadable image leaves the caller with a null
        /// icon.
        /// </summary>
        private BitmapImage LoadImage(string path)
        {
            try
            {
                return new BitmapImage(new Uri("pack://application:,,,/" + path));
            }
            catch
            {
                // Every exception is caught, not just a missing resource, so callers cannot tell
                // why an image is null.
                return null;
            }
        }
    }
}
