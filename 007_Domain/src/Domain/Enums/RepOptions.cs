namespace Domain.Enums
{
    /// <summary>
    /// Report option identifiers under the names the e-return launcher uses; the values are the
    /// report option codes (the same numbers as Controller.Constants.RepOptions and the option
    /// screens' cases). Only the options with a known code are listed.
    /// </summary>
    public enum RepOptions
    {
        StartDate = 1,
        EndDate = 2,
        Amt1 = 201,
        Amt2 = 202,
        Rate = 203,
        DoubleWoZero = 211,
        GeneralList = 277,
        FilePath1 = 317,
        TemplateFilePath = 319,
        SpecialCharacter = 320,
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
