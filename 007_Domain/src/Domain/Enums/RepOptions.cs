namespace Domain.Enums
{
    /// <summary>
    /// Report option identifiers under the names the e-return launcher uses; the values are the
    /// report option codes (the same numbers as Controller.Constants.RepOptions and the option
    /// screens' cases). Only the options with a known code are listed.
    /// </summary>
    public enum RepOptions
    {
        /// <summary>
        /// The e-return launcher adds this flag first; its code is not in the tree, so it carries 0, a code no
        /// option screen case handles (option codes start at 1): it adds nothing to the options screen.
        /// </summary>
        UseStringDates = 0,
        StartDate = 1,
        EndDate = 2,
        Amt1 = 201,
        Amt2 = 202,
        Rate = 203,
        DoubleWoZero = 211,
        /// <summary>
        /// Month picker (with the financial year) shown in date mode 1; the option screens' case 253 (MonthName).
        /// </summary>
        MonthAndFYear = 253,
        /// <summary>
        /// Quantity unit choice (labelled by strIUT; in the GST returns the HSN summary's UQC); case 258 (IUT).
        /// </summary>
        IUTUQC = 258,
        /// <summary>
        /// Quarter picker (with the financial year) shown in date mode 2; case 265 (QuarterNo).
        /// </summary>
        QuarterAndFYear = 265,
        GeneralList = 277,
        FilePath1 = 317,
        TemplateFilePath = 319,
        SpecialCharacter = 320,
        /// <summary>
        /// The e-return launcher's name for the special-characters option (case 320).
        /// </summary>
        SpecialChrAndForce = SpecialCharacter,
        Bool1 = 400,
        Bool2 = 401,
        Bool3 = 402,
        Bool4 = 403,
        Bool5 = 404,
        Bool6 = 405,
        Bool6UseShipStateasPOS = Bool6,
        Bool7 = 406,
        Bool8 = 407,
        Bool9 = 408,
        Bool10 = 409,
        Bool11 = 410,
        Bool12 = 411,
        Bool13 = 412,
        GSTReturnCategory = 622,
        VchPurcBillDateChs = 627,
        SeparateTaxableZero = 628,
    }
}
