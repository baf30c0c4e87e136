namespace Domain.Enums
{
    // Codes of the accounting engine that the screens name as Domain.Enums.X. Only the members the
    // callers use are listed. The voucher type codes are those of Controller.Constants.VoucherConstants
    // (purchase 2, material receipt 4, stock transfer 5, sale 9, material issue 11, orders 12/13,
    // receipt 14, contra 15, journal 16, notes 17/18, payment 19, quotations 26/27, indent 31), which
    // the main window also opens its voucher screens with; notes with and without items share a code.

    /// <summary>Voucher types as the engine and the bulk upload of documents name them.</summary>
    public enum VchType
    {
        Bill = 2,
        GRN = 4,
        StockTransfer = 5,
        Invoice = 9,
        DeliveryChallan = 11,
        SaleOrder = 12,
        PurchaseOrder = 13,
        ReceiptVch = 14,
        ContraVch = 15,
        JournalVch = 16,
        DebitNote = 17,
        CFormDebit = 17,
        CreditNote = 18,
        CFormCredit = 18,
        PaymentVch = 19,
        // The spellings the main window uses.
        Receipt = ReceiptVch,
        Contra = ContraVch,
        Journal = JournalVch,
        Payment = PaymentVch,
        TaxInvoice = Invoice,
        PurchaseInvoice = Bill,
        SaleQuot = SaleQuotation,
        Indent = 31,
        SaleQuotation = 26,
        PurchaseQuotation = 27,
    }

    /// <summary>How a broker's or salesman's commission is worked out.</summary>
    public enum bmBrokerageMode
    {
        bmbOnSelectedAmounts = 1,
        bmbProductWiseRate,
        bmbDefaultRate,
        bmbPerAlternateUnit,
        bmbPerPackagingUnit,
    }

    /// <summary>The account a commission is debited from.</summary>
    public enum bmBrokerageDebitFrom
    {
        bmbdAccount = 1,
    }

    /// <summary>Kind of master a code or name is looked up in.</summary>
    public enum bmMasterCodeType
    {
        bmctOfAccount = 2,
    }

    /// <summary>Master kinds the salesman screen names; 19 is the salesman master (MasterFormHelper).</summary>
    public enum bmMaster
    {
        bmSalesman = 19,
    }

    /// <summary>
    /// Reserved master codes asked of the engine with GetFirstMasterCode; the tree gives no code for
    /// the Open account, so it takes 1.
    /// </summary>
    public enum bmMasterCode
    {
        bmc_Open = 1,
    }

    /// <summary>Country of the company.</summary>
    public enum bmCountry
    {
        bmcIndia = 1,
    }

    /// <summary>Where a company's data is kept.</summary>
    public enum SysProviders
    {
        DataPath = 0,
        MYSQL,
        POSTGRESQL,
    }

    /// <summary>How the SQL provider is set up; MASTER is the server that creates companies.</summary>
    public enum SqlProviderMode
    {
        MASTER = 0,
    }
}
