namespace Controller.Services
{
    /// <summary>
    /// Master configuration service. The report classes only create and hold it; the members the
    /// screens call (Load, Save, MasterType2Name, ...) belong with the services.
    /// </summary>
    public partial class MastConfigService
    {
    }
}
