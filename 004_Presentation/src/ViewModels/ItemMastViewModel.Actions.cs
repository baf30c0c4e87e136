/*
 * Provides the item master page's actions: confirmed create or modify saves with an optional
 * modification narration, field resets, and conversions between display strings and stored integer
 * codes. It also handles HSN search and portal validation, critical-level editing, and the serial
 * and batch numbering popups. Every popup goes through one shared overlay: a page is assigned to
 * CurrentPopupPage and IsPopupOverlayOpen is set. ClosePopup clears both, and while a validation
 * queue is being worked through it also dequeues and shows the next queued popup. Multi-step
 * popups are chained through callbacks that run only when a step is confirmed, so cancelling any
 * step ends the chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Presentation.Services;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, Presentation.Services.IKeyHandler
    {
        /// <summary>
        /// Saves the item only after the user confirms, running the create or modify service call
        /// and then choosing a follow-up: a cloud-sync return, navigating back, a created-callback,
        /// or clearing the form for another entry.
        /// </summary>
        private void SaveRec(ItemDTO dto, object obj)
        {
            // If the user answers No, nothing at all happens: no narration, no price adjustment
            // and no service call.
            if (Presentation.Services.PopupService.Instance.AskYesNo("Do you want to save?", "Confirm Save"))
                        {
                            // A narration is requested only in modify mode (_mode 2) and only when
                            // the company keeps a detailed checklist; creates skip straight to the
                            // save.
                            if (_mode == 2 && CompSettings.MaintainDetailedCheckList)
                            {
                                // Show modification narration popup
                                var narrationPopup = new frmGetText(GetTextFormType.ModificationNarration, true);
                                // If the popup has no view model, the narration step is skipped
                                // silently and the save still goes ahead.
                                var getTextVM = narrationPopup.ViewModel;
                                if (getTextVM != null)
                                {
                                    // Pre-fill with existing ModifyRemarks if available
                                    getTextVM.cancellationNarration = dto.ModifyRemarks ?? "";
                                    
                                    // These locals are captured by the close handler below and
                                    // read by the wait loop that follows, so they carry the
                                    // popup's outcome back into this method.
                                    bool isComplete = false;
                                    string narrationResult = null;
                                    
                                    // Subscribe to close event to handle narration result
                                    getTextVM.RequestClose += (s, success) =>
                                    {
                                        if (success)
                                        {
                                            // The entered text is read only on a successful close;
                                            // a cancel leaves narrationResult null, so the
                                            // existing ModifyRemarks are kept.
                                            narrationResult = getTextVM.GetResultValue();
                                        }
                                        // ClosePopup runs before isComplete is set, so the overlay
                                        // is already gone when the waiting loop exits.
                                        ClosePopup();
                                        isComplete = true;
                                    };
                                    
                                    // Reset popup close flag before showing
                                    PopupForceClosed = false;
                                    
                                    // The page is assigned before the overlay opens; the loop
                                    // below then pumps pending dispatcher work until the handler
                                    // sets isComplete or ForceClosePopup sets PopupForceClosed.
                                    CurrentPopupPage = narrationPopup;
                                    IsPopupOverlayOpen = true;
                                    
                                    // Wait for modification narration entry to complete with proper waiting
                                    while (!isComplete && !PopupForceClosed)
                                    {
                                        // Process pending UI events to keep popup responsive
                                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                                    }
                                    
                                    // Save narration to ModifyRemarks if available
                                    if (!string.IsNullOrEmpty(narrationResult))
                                    {
                                        // Only a non-empty result replaces the remarks, so
                                        // submitting an empty narration keeps the prefilled value.
                                        dto.ModifyRemarks = narrationResult;
                                    }
                                }
                            }
                            // This runs after the narration is stored and before the service call,
                            // so whatever it changes on the DTO is part of what is saved.
                            ManipulatePricesBranchWiseForSaving(dto);
                            // The service fills this by reference, and its text is appended to the
                            // failure message further down.
                            string retMessage = "";

                            // The wait cursor covers only the service call and is reset once the
                            // call returns.
                            Mouse.OverrideCursor = Cursors.Wait;
                            
                            bool result;

                            if (_mode == 2) // Modify
                            {
                                // In modify mode the service receives _oldAccName together with
                                // the DTO; every other mode is treated as a create.
                                result = _itemService.modifyItem(_oldAccName, dto, ref retMessage);
                            }
                            else
                            {
                                result = _itemService.createItem(dto, ref retMessage);
                            }

                            Mouse.OverrideCursor = null;

                            if (result == true)
                            {
                                // Empties the validation queue first, so the ClosePopup calls that
                                // follow cannot bring up any leftover validation popup after a
                                // successful save.
                                tearDownValidationPopupsAfterSave();
                                // Cloud-sync flow: notify Backup tab, then close page & return
                                if (_isCloudSyncReview)
                                {
                                    // Passes the three cloud-sync identifiers back to the
                                    // subscriber before the success message, so the subscriber is
                                    // notified even while the message is still open.
                                    OnCloudSyncMasterSaved?.Invoke(_cloudSyncAutoCode, _cloudSyncMasterCode, _cloudSyncSelectedIndex);
                                    
                                    // Set flag to prevent validation warnings from showing after popup closes
                                    _isShowingMessage = true;
                                    
                                    // The page closes only from the success popup's callback, and
                                    // that callback also clears _isShowingMessage.
                                    PopupService.Instance.ShowSuccess("Success", $"Item '{Name}' saved successfully from Cloud Sync!", () =>
                                    {
                                        _isShowingMessage = false;
                                        RequestClose?.Invoke(this, EventArgs.Empty);
                                    });
                                    return;
                                }

                                // Reached only for ordinary saves, because the cloud-sync branch
                                // has already returned.
                                runSaveTimeImageDbPromptSync();

                                // When another message is already showing, no success handling or
                                // navigation happens at all.
                                if (!_isShowingMessage)
                                {
                                    _isShowingMessage = true;
                                if (_mode == 2)
                                {
                                    // After modify, suppress validation popups and then go to previous page
                                    _suppressValidation = true;
                                    // After a modify, the page returns to the previous page only
                                    // once the user dismisses the success popup;
                                    // _suppressValidation is set beforehand so no validation
                                    // popups come up on the way out.
                                    PopupService.Instance.ShowSuccess("Success", $"Item '{Name}' modified successfully!", () =>
                                    {
                                        _isShowingMessage = false;
                                        NavigationService.Instance.GoBack();
                                    });
                                    return;
                                }
                                else
                                {
                                    // After create, fire save event - page will handle clearing or preventing close
                                    _isShowingMessage = false;
                                    // When the created-callback reports that it handled the new
                                    // name, the page navigates back without a success popup;
                                    // otherwise it stays open for the next entry.
                                    if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, Name))
                                    {
                                        _suppressValidation = true;
                                        NavigationService.Instance.GoBack();
                                        return;
                                    }
                                    else
                                    {
                                        // The fields are cleared and SaveCompleted is raised only
                                        // after the user dismisses the message, so the saved
                                        // values stay visible until then.
                                        PopupService.Instance.ShowSuccess("Success", $"Item '{Name}' saved successfully!", () =>
                                        {
                                            clearFields();
                                            SaveCompleted?.Invoke(this, EventArgs.Empty);
                                        });
                                        return; // Return here to prevent further processing after create
                                    }
                                    }
                                }
                                // If popup is showing, don't proceed - wait for user to close it
                            }
                            else
                            {
                                // Save failed - show error only if no popup is currently showing
                                if (!_isShowingMessage)
                                {
                                    // The flag is set only for the duration of the ShowError call
                                    // and then cleared again.
                                    _isShowingMessage = true;
                                    PopupService.Instance.ShowError("Error", "Failed to save item. " + retMessage, null);
                                    _isShowingMessage  = false;
                                }
                                // If popup is showing, don't proceed - wait for user to close it
                            }
                        }
        }
        /// <summary>
        /// Resets every field to the state of a new blank item, including the private serial,
        /// batch, price and address state, and recomputes which stock tracking mode is active from
        /// company settings.
        /// </summary>
        private void clearFields()
        {
            Name = string.Empty;
            Alias = string.Empty;
            PrintName = string.Empty;
            MasterSeriesGroupCol = string.Empty;
            SelectedGroup = null;
            ImagePath = string.Empty;
            SelectedUnit = null;
            SelectedAltUnit = null;
            // Opening quantities and amounts reset to "0.00", while the conversion factor below
            // resets to "1".
            OpStockMainUnit = "0.00";
            OpAmount = "0.00";
            OpStockAltUnit = "0.00";
            ConFactor = "1";
            SelectedConFactType = null;

            SalesPrice = "0.00";
            PurcPrice = "0.00";
            MRP = "0.00";
            MinSalePrice = "0.00";
            // The tax category goes back to the company default, with an empty string when the
            // company has none.
            SelectedTaxCategory = CompSettings.TaxCategory ?? "";
            
            // Clear detail page fields
            ItemCatCol = string.Empty;
            ItemHSN = string.Empty;
            Description = string.Empty;
            
            // Packing Unit fields
            PackingUnitReq = false;
            PackingUnitName = string.Empty;
            PackagingUnit = string.Empty;
            // The packing-unit factors reset to "0.00", unlike the main conversion factor, which
            // resets to "1".
            ConFactorPU = "0.00";
            PkgConFactor = "0.00";
            SalePricePU = "0.00";
            PkgSalesPrice = "0.00";
            PurcPricePU = "0.00";
            PkgPurcPrice = "0.00";
            
            SelfVal = "0.00";
            // Numeric codes are kept as strings, and "0" means "Not Reqd." for these detail
            // options.
            StockValMethod = "0";
            // Default SrNoDet and BatchDet to "Not Reqd." (0)
            SrNoDet = "0";
            BatchDet = "0";
            ExpiryDays = "0";
            ParamDet = "0";
            PurchaseAccount = string.Empty;
            SalesAccount = string.Empty;
            
            // Discount & Markups fields
            SaleDisc = "0.00";
            PurcDisc = "0.00";
            SalesDiscount = "0.00";
            PurcDiscount = "0.00";
            CompoundSalesDisc = string.Empty;
            CompoundPurcDisc = string.Empty;
            IsSaleDiscStructure = false;
            SaleDiscStructure = string.Empty;
            IsPurcDiscStructure = false;
            PurcDiscStructure = string.Empty;
            SpecifyDiscStructureTaggingForSale = false;
            SpecifyDiscStructureTaggingForPurc = false;
            SaleDiscStructTagging = null;
            PurcDiscStructTagging = null;
            SaleMarkup = "0.00";
            PurcMarkup = "0.00";
            CompoundSalesMarkup = string.Empty;
            CompoundPurcMarkup = string.Empty;
            SaleMarkupStructure = string.Empty;
            PurcMarkupStructure = string.Empty;
            SpecifyMarkupStructureTaggingForSale = false;
            SpecifyMarkupStructureTaggingForPurc = false;
            SaleMarkupStructTagging = null;
            PurcMarkupStructTagging = null;
            
            // Pricing Details alt. fields
            AltSalePrice = "0.00";
            AltPurcPrice = "0.00";
            AltMinSalePrice = "0.00";
            
            // Pricing Details DU fields
            SalePriceDU = "0.00";
            PurchasePriceDU = "0.00";
            MinSalePriceDU = "0.00";
            
            // MRP Wise Stock fields
            IsMRPDetEnabled = false;
            
            // Parameter Wise Stock fields
            IsBCNEnabled = false;
            // Parameter tracking is enabled only when multi-parameter stock is on and batch,
            // serial and MRP-wise stock are all off.
            IsParameterEnabled = CompSettings.EnableMultiParamStock && !CompSettings.BatchByBatch && !CompSettings.EnableSerialNoTracking && !CompSettings.EnableMRPWiseStock;
            // The BCN flag is first set false above and then recomputed here, so it can be true
            // only when parameter tracking is enabled and BCN generation is on.
            IsBCNEnabled = IsParameterEnabled && CompSettings.EnableParamBCNGeneration;
            
            // Opening stock details collection
            _opStockDetails = new List<OPMCStockDetail>();
            
            // Address and price info
            _addressDTO = new AddressDTO();
            // Collections are reset to new empty instances, but _branchWisePriceCol and
            // _hoPriceInfo are reset to null.
            _branchWisePriceInfo = new List<BranchWisePriceInfo>();
            _branchWisePriceCol = null;
            _hoPriceInfo = null;
            
            // Serial number settings
            _itemAutoSrNum = 0;
            _itemSrNoStructure = string.Empty;
            _itemSrNoFrequency = 0;
            _trackPurcWarranty = false;
            _purcWarrMonth = 0;
            _trackSaleWarranty = false;
            _saleWarrMonth = 0;
            _trackInstallWarranty = false;
            _installWarrMonth = 0;
            
            // Batch settings
            _itemAutoBatchNum = 0;
            _itemBatchNoStructure = string.Empty;
            _itemBatchNoFrequency = 0;
            // The batch, serial and parameter conditions exclude each other, so at most one of
            // them is true; with only BatchByBatch on, IsBatchEnabled becomes true and the other
            // two become false.
            IsBatchEnabled = CompSettings.BatchByBatch && !CompSettings.EnableSerialNoTracking && !CompSettings.EnableMultiParamStock && !CompSettings.EnableMRPWiseStock;
            // Serial tracking requires serial tracking to be on while batch, multi-parameter and
            // MRP-wise stock are all off.
            IsSerialNoEnabled = !CompSettings.BatchByBatch && CompSettings.EnableSerialNoTracking && !CompSettings.EnableMultiParamStock && !CompSettings.EnableMRPWiseStock;
        }

        /// <summary>
        /// Matching ignores case, so "Specify in Vch." gives 2 and "SPECIFY HERE" gives 1; blank,
        /// "Not Reqd." and any unknown text give 0.
        /// </summary>
        private int GetSpecifyTypeFromString(string specifyType)
        {
            if (string.IsNullOrWhiteSpace(specifyType))
                return 0;

            switch (specifyType.ToLower())
            {
                case "specify here":
                    return 1;
                case "specify in vch.":
                    return 2;
                case "not reqd.":
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Unlike the other parsers, this comparison is case-sensitive: "Alt. Unit" gives 2 but
        /// "alt. unit" falls through to 0.
        /// </summary>
        private int GetDefaultUnitFromString(string unitStr)
        {
            if (string.IsNullOrWhiteSpace(unitStr))
                return 0;

            switch (unitStr)
            {
                case "Main Unit":
                    return 1;
                case "Alt. Unit":
                    return 2;
                case "Pckg. Unit":
                    return 3;
                case "None":
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Code 0 and any unknown code render as "Not Req.", and parsing that text back yields 0
        /// through the default branch, so a round trip keeps the code.
        /// </summary>
        private string GetStringFromDefaultUnit(int unitType)
        {
            switch (unitType)
            {
                case 1:
                    return "Main Unit";
                case 2:
                    return "Alt. Unit";
                case 3:
                    return "Pckg. Unit";
                case 0:
                default:
                    return "Not Req.";
            }
        }

        /// <summary>
        /// Blank, "Both" and any unrecognised text all map to 0, so a value that cannot be read is
        /// treated as requiring both dates.
        /// </summary>
        private int GetBatchMfgExpReqFromString(string dateReq)
        {
            if (string.IsNullOrWhiteSpace(dateReq))
                return 0;

            switch (dateReq.ToLower())
            {
                case "both":
                    return 0;
                case "exp. only":
                    return 1;
                case "mfg. only":
                    return 2;
                case "none":
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The inverse of the parser above; an out-of-range code shows "Both", the same meaning
        /// that unknown text parses to.
        /// </summary>
        private string GetStringFromBatchMfgExpReq(int dateReq)
        {
            switch (dateReq)
            {
                case 0:
                    return "Both";
                case 1:
                    return "Exp. Only";
                case 2:
                    return "Mfg. Only";
                case 3:
                    return "None";
                default:
                    return "Both";
            }
        }

        /// <summary>
        /// Matching is done on the upper-cased text, so "alt. unit" gives 1 and "both" gives 2;
        /// anything else, including "Main Unit", gives 0.
        /// </summary>
        private int GetPricingUnitFromString(string unitStr)
        {
            if (string.IsNullOrWhiteSpace(unitStr))
                return 0;

            switch (unitStr.ToUpper())
            {
                case "ALT. UNIT":
                    return 1;
                case "BOTH":
                    return 2;
                case "MAIN UNIT":
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Code 0 and any unknown code render as "Main Unit", which parses back to 0.
        /// </summary>
        private string GetStringFromPricingUnit(int unitType)
        {
            switch (unitType)
            {
                case 1:
                    return "Alt. Unit";
                case 2:
                    return "Both";
                case 0:
                default:
                    return "Main Unit";
            }
        }

        /// <summary>
        /// Accepts both the short and the long label for each unit, ignoring case, so "alt." and
        /// "Alt. Unit" both give 2.
        /// </summary>
        private int GetSizingInfoAppliedOnFromString(string unitStr)
        {
            if (string.IsNullOrWhiteSpace(unitStr))
                return 0;

            // The alternate-unit labels are checked first; text that matches neither pair gives 0.
            if (unitStr.Equals("Alt.", StringComparison.OrdinalIgnoreCase) || 
                unitStr.Equals("Alt. Unit", StringComparison.OrdinalIgnoreCase))
                return 2; // Alt. Qty.
            else if (unitStr.Equals("Main", StringComparison.OrdinalIgnoreCase) || 
                     unitStr.Equals("Main Unit", StringComparison.OrdinalIgnoreCase))
                return 1; // Main Qty.

            return 0; // Not Req.
        }

        /// <summary>
        /// Code 0 and any unknown code also render as "Main Unit", so after a round trip through
        /// the parser above, 0 comes back as 1.
        /// </summary>
        private string GetStringFromSizingInfoAppliedOn(int applyOn)
        {
            switch (applyOn)
            {
                case 1:
                    return "Main Unit";
                case 2:
                    return "Alt. Unit";
                default:
                    return "Main Unit";
            }
        }

        private void ConfigureFields()
        {
            PopupService.Instance.ShowInfo("Info", "Not Implemented");
        }

        /// <summary>
        /// Validates one HSN code against the online portals from the form and shows the result in
        /// the HSN detail popup; async void, so any exception is caught and reported inside the
        /// method.
        /// </summary>
        private async void Validate()
        {
            // The name check runs before the demo-mode check here, which is the reverse of the
            // order in Search.
            if (!ValidateAccName())
            {
                return;
            }
            try
            {
                if (GlobalVars.DEMO_COPY)
                {
                    PopupService.Instance.ShowWarning("Can't proceed !!", "This service is not available in Demo Mode.");
                    return;
                }

                // Determine HSN to validate: date-wise HSN (latest one) if present, else _itemHSN
                string hsnToValidate = ItemHSN?.Trim();
                // When date-wise HSN rows exist, the row with the latest wef date that has a
                // non-blank HSN replaces the form's HSN; rows with blank HSNs are ignored.
                if (_dateWiseHSN != null && _dateWiseHSN.Count > 0)
                {
                    var latest = _dateWiseHSN
                        .Where(r => r != null && !string.IsNullOrWhiteSpace(r.HSN))
                        .OrderByDescending(r => r.wef)
                        .FirstOrDefault();
                    if (latest != null)
                    {
                        hsnToValidate = latest.HSN.Trim();
                    }
                }

                // Blank is tested after the date-wise substitution, so an empty form HSN is
                // accepted if a date-wise row supplies one.
                if (string.IsNullOrWhiteSpace(hsnToValidate))
                {
                    PopupService.Instance.ShowError("Can't proceed !!", "HSN Code can not be blank.");
                    return;
                }

                // Without a GST number, validation stops whether or not the user agrees to open
                // the GST configuration page.
                if (string.IsNullOrWhiteSpace(CompSettings.GSTNo))
                {
                    if (PopupService.Instance.AskYesNo("'GST No.' is not specified in GST configuration. Do you want to configure now?", "Invalid GST No. !!"))
                    {
                        try
                        {
                            NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                        }
                        catch (Exception ex)
                        {
                            PopupService.Instance.ShowError("Error", ex.Message);
                        }
                    }
                    return;
                }

                var service = new BWSService();
                // Internet access is checked before the portal calls, so an offline user gets a
                // specific error instead of a failed request.
                if (!await service.isInternetAvailable())
                {
                    PopupService.Instance.ShowError("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.");
                    return;
                }

                var cls = new GSTFunc();
                // Local duplicates are allowed here, unlike the save-time check; a blocking error
                // stops the validation, and a non-blocking one lets the user choose whether to
                // continue.
                var (isValid, message, isBlockingError) = await cls.ValidateHSNCodeWithPrompt(hsnToValidate, vldtMndt: true, gsType: _gsType, isDateWiseHSN: false, allowProceedOnLocalDuplicate: true);
                if (!isValid)
                {
                    if (isBlockingError)
                    {
                        PopupService.Instance.ShowError("Can't proceed !", message);
                        return;
                    }
                    if (!PopupService.Instance.AskYesNo(message, "Warning !")) return;
                }

                var hsnDetCol = new Dictionary<string, GeneralDTO>();
                // The results are written into hsnDetCol, keyed by the HSN text; if the code is
                // missing from it afterwards, no popup is shown. The call differs from the
                // save-time call only in its last argument.
                await cls.ValidateHSNCodes(new List<string> { hsnToValidate }, 0, hsnDetCol, false, true);
                if (hsnDetCol.ContainsKey(hsnToValidate))
                {
                    var resVal = hsnDetCol[hsnToValidate];
                    // Each portal status reads "Valid" only when its flag equals exactly 1; any
                    // other value is shown as "Invalid".
                    HSNDetData hsnDet = new HSNDetData
                    {
                        SpecifyHSN = resVal.S1,
                        StatusEwayBillPortal = "  : " + (resVal.I2 == 1 ? "Valid" : "Invalid"),
                        StatusEInvoicePortal = "  : " + (resVal.I3 == 1 ? "Valid" : "Invalid"),
                        StatusGSTPortal = "  : " + (resVal.I1 == 1 ? "Valid" : "Invalid"),
                        IsStatusVisible = true,
                        UsedForUtility = true
                    };

                    string descrEWB = resVal.S3;
                    string descrEInv = resVal.S4;
                    string descrGST = resVal.S2;
                    // The description comes from the first portal that marks the code valid, in
                    // the order I2, I3, then I1; when none does, it is "NA". For example, I2 = 0
                    // and I3 = 1 uses S4.
                    if (resVal.I2 == 1) hsnDet.Description = descrEWB;
                    else if (resVal.I3 == 1) hsnDet.Description = descrEInv;
                    else if (resVal.I1 == 1) hsnDet.Description = descrGST;
                    else hsnDet.Description = "NA";

                    frmHSNDet popup = new frmHSNDet(true);
                    // Here the overlay is opened before the page is assigned, the reverse of the
                    // order used by the other popups.
                    IsPopupOverlayOpen = true;
                    if (popup.DataContext is frmHSNDetViewModel viewModel)
                    {
                        viewModel.SetData(hsnDet);
                        viewModel.CloseRequested += (s, e) =>
                        {
                            ClosePopup();
                        };
                        // Saving from the detail popup does the same as closing it: only the
                        // overlay is dismissed, and the item is not changed.
                        viewModel.SaveRequested += (s, e) =>
                        {
                            ClosePopup();
                        };
                    }
                    CurrentPopupPage = popup;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
            }
        }

        /// <summary>
        /// Opens the HSN search popup; a selected code is written to ItemHSN and the overlay
        /// closes.
        /// </summary>
        private async void Search()
        {
            if (GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowWarning("Can't proceed !!", "This service is not available in Demo Mode.");
                return;
            }

            if (!ValidateAccName())
            {
                return;
            }

            frmSearchHSN hsnSearchPopup = new frmSearchHSN();
            CurrentPopupPage = hsnSearchPopup;
            
            // The handlers are attached only when the page's DataContext is the expected view
            // model; otherwise the popup still opens but cannot report a selection.
            if (CurrentPopupPage is System.Windows.Controls.Page page && page.DataContext is frmSearchHSNViewModel viewModel)
            {
                viewModel.IsPopupMode = true;
                viewModel.RequestClose += (s, e) =>
                {
                    ClosePopup();
                };
                viewModel.HSNSelected += (s, selectedHSN) =>
                {
                    // ItemHSN is updated before the popup closes, so any queued validation popup
                    // started by ClosePopup already sees the new code.
                    ItemHSN = selectedHSN;
                    ClosePopup();
                };
            }
            
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Shows any page in the shared overlay; the page is assigned before the overlay is set
        /// open.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }
        public void ClosePopup()
        {
            // Clearing both properties hides the overlay. If a validation queue is being
            // processed, closing one popup also shows the next one, which is how queued popups run
            // one after another.
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
            // Process next validation popup only if we're in the middle of validation queue processing
            if (_isProcessingValidationPopups)
            {
                ProcessNextValidationPopup();
            }
        }

        /// <summary>
        /// Forces close of popup regardless of state (used after save operations)
        /// </summary>
        public void ForceClosePopup()
        {
            // Setting the flag first ends SaveRec's narration wait even when the narration popup
            // never reports completion.
            PopupForceClosed = true;
            ClosePopup();
        }

        /// <summary>
        /// After a successful DB save, discard remaining validation popups and close any open popup.
        /// </summary>
        private void tearDownValidationPopupsAfterSave()
        {
            // Clearing the queue and the processing flag before ClosePopup stops ClosePopup from
            // starting another queued popup.
            _validationPopupQueue.Clear();
            _isProcessingValidationPopups = false;
            if (CurrentPopupPage != null || IsPopupOverlayOpen)
            {
                PopupForceClosed = true;
                ClosePopup();
            }
        }

        /// <summary>
        /// Process the next popup in the validation queue
        /// </summary>
        public void ProcessNextValidationPopup()
        {
            // Each call shows at most one queued popup; that popup's ClosePopup call brings this
            // method back for the next one, and an empty queue ends processing.
            if (_validationPopupQueue.Count > 0)
            {
                _isProcessingValidationPopups = true;
                var nextPopup = _validationPopupQueue.Dequeue();
                nextPopup?.Invoke();
            }
            else
            {
                _isProcessingValidationPopups = false;
            }
        }

        /// <summary>
        /// Edits the item's critical levels in a popup through a temporary DTO, so the values on
        /// this view model change only when the popup is confirmed.
        /// </summary>
        private void CriticalLevel()
        {
            // A user tagged to a branch cannot edit warehouse-wise levels, and the popup is not
            // opened for them.
            if (MasterHelper.getBranchCodeForCurUser() != 0)
            {
                PopupService.Instance.ShowInfo("Critical Level", "Since Branch is tagged with user, WH-wise critical levels cannot be modified.");
                return;
            }

            bool useMCMode = Presentation.ViewModels.frmItemCriticalLevelsViewModel.ShouldUseMCMode();
            // The multi-company list is copied into the temporary DTO, so edits in the popup never
            // change this view model's list directly.
            var tempDto = new Controller.DTOs.ItemDTO
            {
                CriticalLevels = _criticalLevels,
                MinimumLevel = _minimumLevel,
                ReorderLevel = _reorderLevel,
                MaximumLevel = _maximumLevel,
                MinimumDays = _minimumDays,
                ReorderDays = _reorderDays,
                MaximumDays = _maximumDays,
                MCWiseCriticalLevel = _mcWiseCriticalLevel != null ? new List<MCWiseCriticalInfo>(_mcWiseCriticalLevel) : new List<MCWiseCriticalInfo>()
            };

            // The mode goes through a static member on the page type, so it is assigned before the
            // page is constructed.
            frmItemCriticalLevels.SharedIsMCMode = useMCMode;
            CurrentPopupPage = new frmItemCriticalLevels();
            if (CurrentPopupPage is System.Windows.Controls.Page page)
            {
                var vmObj = page.DataContext;
                if (vmObj is Presentation.ViewModels.frmItemCriticalLevelsViewModel viewModel)
                {
                    viewModel.IsPopupMode = true;
                    viewModel.SetItemDTO(tempDto);
                    viewModel.RequestClose += (s, e) =>
                    {
                        // A cancel leaves every stored level untouched; only a confirmed close
                        // copies the values back, including a fresh copy of the list.
                        if (viewModel.IsConfirmed)
                        {
                            _criticalLevels = tempDto.CriticalLevels;
                            _minimumLevel = tempDto.MinimumLevel;
                            _reorderLevel = tempDto.ReorderLevel;
                            _maximumLevel = tempDto.MaximumLevel;
                            _minimumDays = tempDto.MinimumDays;
                            _reorderDays = tempDto.ReorderDays;
                            _maximumDays = tempDto.MaximumDays;
                            _mcWiseCriticalLevel = tempDto.MCWiseCriticalLevel != null ? new List<MCWiseCriticalInfo>(tempDto.MCWiseCriticalLevel) : new List<MCWiseCriticalInfo>();
                        }
                        ClosePopup();
                    };
                }
            }
            // The overlay opens even when the view model type does not match, in which case no
            // close handler is attached.
            IsPopupOverlayOpen = true;
        }

        #region Show popups after master Go to Save (when needed)

        /// <summary>
        /// Shows Serial Number No. Entry popup if OP stock > 0 (per MC or each MC in list).
        /// After done for all MCs, calls onClose; otherwise onClose is not called (cancel).
        /// </summary>
        private void ShowSerialEntryPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            // When serial numbers are not enabled, the callback runs immediately so the chain of
            // save-time popups continues.
            if (!IsSerialNoEnabled)
            {
                onClose?.Invoke();
                return;
            }

            double mainUnit;
            double.TryParse(dto.OPStockInMainUnit, out mainUnit);
            // The quantity is truncated to an integer before the test, so an opening stock of 0.5
            // counts as no stock; unparseable text parses to 0 as well.
            bool hasOPStock = (int)mainUnit != 0;

            // Any financial year other than the first one counts as end of year here.
            bool isEndOfFY = CompSettings.CurFY != CompSettings.BegFY;
            bool hasSerialEntries = false;
            if (dto.OPStockDetails != null)
            {
                foreach (var stockDetail in dto.OPStockDetails)
                {
                    if (stockDetail.ItemSerialNoEntries != null && stockDetail.ItemSerialNoEntries.Count > 0)
                    {
                        hasSerialEntries = true;
                        break;
                    }
                }
            }
            // Interactively show Serial popup when OP stock not 0, or when EOFY and item already has serial entries (change tracking)
            if (!hasOPStock && !(isEndOfFY && hasSerialEntries))
            {
                // Clear serial entries when no popup is shown
                if (dto.OPStockDetails != null)
                {
                    // When no popup is needed, any serial entries left on the opening stock rows
                    // are cleared before the chain continues.
                    foreach (var stockDetail in dto.OPStockDetails)
                    {
                        stockDetail.ItemSerialNoEntries?.Clear();
                    }
                }
                onClose?.Invoke();
                return;
            }

            // When the DTO has no per-location rows, a single row for the first location is built
            // from the form quantities; if the alternate quantity cannot be parsed, the main
            // quantity is used instead.
            var mcStockDetails = dto.OPStockDetails ?? new List<OPMCStockDetail>();
            if (mcStockDetails.Count == 0)
            {
                string firstMCName = MasterHelper.getFirstMCName();
                double altUnit;
                if (!double.TryParse(dto.OPStockInAltUnit, out altUnit))
                    altUnit = mainUnit;
                mcStockDetails = new List<OPMCStockDetail>
                {
                    new OPMCStockDetail { MCName = firstMCName, OPStockMainUnit = mainUnit, OPStockAltUnit = altUnit }
                };
            }

            int currentMCIndex = 0;

            // The delegate is declared before it is assigned so the lambda can call itself from
            // its close handler and move on to the next location.
            Action showNextMCPopup = null;
            showNextMCPopup = () =>
            {
                // Skips locations with no positive stock and, after a warning, those above 30,000
                // units; for example, with stocks of 0, 40,000 and 5, only the third location gets
                // a popup.
                while (currentMCIndex < mcStockDetails.Count)
                {
                    var stockDetail = mcStockDetails[currentMCIndex];
                    if (stockDetail.OPStockMainUnit <= 0)
                    {
                        currentMCIndex++;
                        continue;
                    }
                    if (stockDetail.OPStockMainUnit > 30000)
                    {
                        PopupService.Instance.ShowWarning("Can't Generate Item - Serial No.", "Item - Serial Numbers can not be generated more than 30,000 for WH -'" + stockDetail.MCName + "'.");
                        currentMCIndex++;
                        continue;
                    }
                    break;
                }
                // Once every location is handled or skipped, the callback runs; a skipped
                // oversized location does not stop the chain.
                if (currentMCIndex >= mcStockDetails.Count)
                {
                    onClose?.Invoke();
                    return;
                }
                var currentStockDetail = mcStockDetails[currentMCIndex];
                var masterService = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                var serialPage = new Presentation.Views.FrmItemSNQtyIn(masterService);
                if (serialPage.DataContext is Presentation.ViewModels.ItemSNQtyInViewModel viewModel)
                {
                    // Each popup receives that location's own main and alternate quantities and
                    // its name, together with the whole DTO.
                    viewModel.SetData(dto, currentStockDetail.OPStockMainUnit, currentStockDetail.OPStockAltUnit, currentStockDetail.MCName, masterService);
                    viewModel.RequestClose += (s, e) =>
                    {
                        // Only a completed entry advances to the next location; a cancel closes
                        // the overlay and the callback never runs.
                        if (viewModel.EntryDone)
                        {
                            ClosePopup();
                            currentMCIndex++;
                            showNextMCPopup();
                        }
                        else
                        {
                            ClosePopup();
                        }
                    };
                }
                CurrentPopupPage = serialPage;
                IsPopupOverlayOpen = true;
            };

            showNextMCPopup();
        }

        /// <summary>
        /// Shows Serial Number type (manual/auto) popup if EnableSerialNoTracking and IsSerialNoEnabled.
        /// Sets SrNoDet from result; calls onClose when the popup is confirmed.
        /// </summary>
        private void ShowSerialNumberingPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            // Both the company setting and the item flag must be on; otherwise the chain continues
            // at once.
            if (!CompSettings.EnableSerialNoTracking || !IsSerialNoEnabled)
            {
                onClose?.Invoke();
                return;
            }

            var snTypePage = new frmItemSNType();
            // The same page type serves serial and batch numbering, and the boolean argument
            // chooses which one it edits (false for serial here).
            snTypePage.SetItemDTO(dto, false, _mode);
            if (snTypePage.ViewModel != null)
            {
                snTypePage.ViewModel.IsPopupMode = true;
                snTypePage.ViewModel.RequestClose += (s, e) =>
                {
                    if (snTypePage.IsConfirmed)
                    {
                        // Item serial type 2 is shown as "Automatic"; any other value is shown as
                        // "Manual".
                        SrNoDet = dto.ItemSrNoType == 2 ? "Automatic" : "Manual";
                        ClosePopup();
                        onClose?.Invoke();
                    }
                    else
                    {
                        ClosePopup();
                    }
                };
            }
            CurrentPopupPage = snTypePage;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Shows Batch/Mfg. Date Numbering (manual/auto) popup if BatchByBatch and IsBatchEnabled.
        /// Sets BatchDet from result; calls onClose when the popup is confirmed.
        /// </summary>
        private void ShowBatchNumberingPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            if (!CompSettings.BatchByBatch || !IsBatchEnabled)
            {
                onClose?.Invoke();
                return;
            }

            var snTypePage = new frmItemSNType();
            // Passing true makes the shared numbering page edit the batch settings instead of the
            // serial ones.
            snTypePage.SetItemDTO(dto, true, _mode);
            if (snTypePage.ViewModel != null)
            {
                snTypePage.ViewModel.IsPopupMode = true;
                snTypePage.ViewModel.RequestClose += (s, e) =>
                {
                    if (snTypePage.IsConfirmed)
                    {
                        // Item batch type 2 is shown as "Automatic"; any other value is shown as
                        // "Manual". A cancel closes the overlay without running the callback.
                        BatchDet = dto.ItemBatchNoType == 2 ? "Automatic" : "Manual";
                        ClosePopup();
                        onClose?.Invoke();
                    }
                    else
                    {
                        ClosePopup();
                    }
                };
            }
            CurrentPopupPage = snTypePage;
            IsPopupOverlayOpen = true;
        }

        #endregion

        #region One-time re-validation of HSN codes at Save

        /// <summary>
        /// Re-validates main ItemHSN and (if present) the latest date-wise HSN at save, using the
        /// same validation methods as on-field validation. Returns false if user cancels (or blocking error).
        /// Errors are swallowed so a network/portal hiccup never blocks saving.
        /// </summary>
        private async Task<bool> runSaveTimeHsnValidation()
        {
            try
            {
                // The form's HSN is checked first, and a refusal there ends the check without
                // looking at the date-wise codes.
                if (!await validateOneHsnAtSave(ItemHSN, isDateWiseHSN: false))
                    return false;

                if (_dateWiseHSN != null && _dateWiseHSN.Count > 0)
                {
                    // Sorting ascending by wef and taking the last row gives the latest dated
                    // non-blank HSN.
                    var latestDateWise = _dateWiseHSN
                        .Where(r => r != null && !string.IsNullOrWhiteSpace(r.HSN))
                        .OrderBy(r => r.wef)
                        .LastOrDefault();

                    // The latest date-wise code is checked separately only when it differs from
                    // ItemHSN, ignoring case, so the same code is not asked about twice.
                    if (latestDateWise != null &&
                        !string.Equals(latestDateWise.HSN, ItemHSN, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!await validateOneHsnAtSave(latestDateWise.HSN, isDateWiseHSN: true))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // An exception from either check, including the prompt-based check, lets the save
                // continue.
                return true; // never block save because validation itself failed
            }
        }

        /// <summary>
        /// Runs the same checks used on-field: ValidateHSNCodeWithPrompt + external ValidateHSNCodes.
        /// Returns false only if the user cancels / chooses not to proceed.
        /// </summary>
        private async Task<bool> validateOneHsnAtSave(string hsn, bool isDateWiseHSN)
        {
            // A blank code counts as passing, so an item without an HSN does not hold up the save
            // here.
            if (string.IsNullOrWhiteSpace(hsn)) return true;

            var cls = new GSTFunc();
            // Unlike Validate, local duplicates are not allowed at save time.
            var (isValid, message, isBlockingError) =
                await cls.ValidateHSNCodeWithPrompt(hsn, vldtMndt: true, gsType: _gsType, isDateWiseHSN: isDateWiseHSN, allowProceedOnLocalDuplicate: false);
            if (!isValid)
            {
                if (isBlockingError)
                {
                    PopupService.Instance.ShowError("Can't proceed !", message);
                    return false;
                }
                if (!PopupService.Instance.AskYesNo(message, "Warning !"))
                    return false;
            }

            try
            {
                var service = new BWSService();
                // The portal status check runs only when the internet is available; offline, the
                // prompt-based result above decides.
                if (await service.isInternetAvailable())
                {
                    var hsnDetCol = new Dictionary<string, GeneralDTO>();
                    await cls.ValidateHSNCodes(new List<string> { hsn }, 0, hsnDetCol, false, false);
                    if (hsnDetCol.ContainsKey(hsn))
                    {
                        var resVal = hsnDetCol[hsn];
                        // A portal counts as invalid only when its flag is exactly 0, so values
                        // other than 0 and 1 pass here, while Validate shows them as "Invalid".
                        bool invalidOnEWB = resVal.I2 == 0;
                        bool invalidOnEInv = resVal.I3 == 0;
                        bool invalidOnGST = resVal.I1 == 0;

                        if (invalidOnEWB || invalidOnEInv || invalidOnGST)
                        {
                            // The heading names whether the code is the date-wise one or the
                            // form's own; for example, I1 = 1, I2 = 0 and I3 = 1 lists only the
                            // E-Way Bill status as invalid.
                            string recordType = isDateWiseHSN
                                ? $"Date wise HSN/SAC code: {resVal.S1} is invalid. Please review the details below:"
                                : $"The specified HSN/SAC code: {resVal.S1} is invalid. Please review the details below:";

                            string msg = recordType + Environment.NewLine + Environment.NewLine +
                                         $"Status on E-Way Bill Portal  : {(invalidOnEWB ? "Invalid" : "Valid")}" + Environment.NewLine +
                                         $"Status on E-Invoice Portal   : {(invalidOnEInv ? "Invalid" : "Valid")}" + Environment.NewLine +
                                         $"Status on GST Portal         : {(invalidOnGST ? "Invalid" : "Valid")}" + Environment.NewLine + Environment.NewLine +
                                         "Kindly verify HSN/SAC code on the E-Way Bill, E-Invoice or GST portals. Would you like to Continue?";
                            // Answering No returns false and stops the save; answering Yes
                            // continues, even when every portal marks the code invalid.
                            if (!PopupService.Instance.AskYesNo(msg, "Warning !"))
                                return false;
                        }
                    }
                }
            }
            catch { /* never block save due to portal hiccup */ }

            // Reached when every check passes or the user chose to continue, and also when the
            // portal step threw an exception.
            return true;
        }

        #endregion
    }
}
