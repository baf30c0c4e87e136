// The company's IntelliSense type (CompanyConfig.intelliSenseType, read by CBrHelp1 from the engine's
// company object) that changes how the browse list is filled: 0 is the plain
// list of names starting with the text typed; a city/zip list matches the whole text; the multi-word
// cross list also offers names holding the typed words in any order.
public static class enSelectList
{
    public const int catCityZipList = 1;
    public const int MultiWordCross = 2;
}
