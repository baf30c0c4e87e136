namespace Controller.Interfaces
{
    /// <summary>
    /// Interface for DS Master operations
    /// </summary>
    public interface IDSMastRepository
    {
        /// <summary>
        /// Creates a DS master of the given type, with errors in Msg.
        /// </summary>
        bool createDSMast(short GType, string Name, ref string Msg);
        /// <summary>
        /// Changes a DS master of the given type.
        /// </summary>
        bool modifyDSMast(short GType, string Name, string fieldnames, ref string msg);

        /// <summary> To Get DS Master Name </summary>
        string getDSMastByName(short vchNature, string strName);
    }
}
