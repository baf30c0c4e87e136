// Which of a master's names a browse search matches: the same values as
// CBrHelp1's NA_BOTH .. NA_MULTIPLE_ALIAS constants.
public enum enNAType
{
    catBoth = CBrHelp1.NA_BOTH,
    catName = CBrHelp1.NA_NAME,
    catAlias = CBrHelp1.NA_ALIAS,
    catItemCodes = CBrHelp1.NA_ITEM_CODES,
    catMultipleAlias = CBrHelp1.NA_MULTIPLE_ALIAS
}
