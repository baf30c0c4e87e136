namespace Controller.Constants
{
    /// <summary>
    /// Data providers as the screens name them: BUSY = the engine's own (MS Access) data, compared with
    /// GlobalVars.provider; None = no particular provider. Values from DatabaseProviders.
    /// </summary>
    public enum Providers
    {
        None = 0,
        BUSY = DatabaseProviders.Access,
        SQLServer = DatabaseProviders.SQLServer
    }
}
