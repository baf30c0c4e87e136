namespace Heimdall.SubjectNaming.Application
{
    /// <summary>
    /// Holds a keeper field that is never set.
    /// </summary>
    public class SubjectNamesKeeperSaverTransformer
    {
        private SubjectNamesKeeper _keeper;
        
    }
}
