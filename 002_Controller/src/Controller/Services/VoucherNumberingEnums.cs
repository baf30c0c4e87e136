namespace Controller.Services
{
    // Voucher numbering choices as the numbering screens compare them: NumberingType 1 automatic,
    // 2 manual; ReNumFrequency 1 daily, 2 monthly, 3 yearly; EmbedDateAsPrefixSuffix 0 none.
    // The other lists number their choices from 1 in the order the screens show them.
    public enum enuNumType { Automatic = 1, Manual = 2, NotRequired = 3 }

    public enum enuNumFreqType { Daily = 1, Monthly = 2, Yearly = 3 }

    public enum enuEmbedDateType { NoEmbedding = 0, BeforeNo = 1, AfterNo = 2 }

    public enum enuDuplicateActionType { NotAllowed = 1, Allowed = 2, ErrorIfDuplicated = 3 }

    public enum enuBlankActionType { NotAllowed = 1, Allowed = 2, ErrorIfBlank = 3 }

    public enum enuEmbedFormatType { EveryDay = 1, EveryMonth = 2, JanToDec = 3, January = 4, JanNumeric = 5, M = 6 }
}
