/*
 * Holds central-server connection parts, a sync mode and several sync flags, each behind a plain
 * property over one field with no checks.
 */
using Domain.Enums;

namespace Controller.DTOs
{
public partial class CentralServerConfigDTO
{
bool serverStop;
public bool ServerStop { get { return this.serverStop; } set { this.serverStop = value; } }
/// <summary>
/// The web connection parts are separate strings; nothing here joins them into a connection string
/// or checks that they are present.
/// </summary>
string webIis;
public string WebIIS { get { return this.webIis; } set { this.webIis = value; } }
string webService;
public string WebService { get { return this.webService; } set { this.webService = value; } }
string webDataProvider;
public string WebDataProvider { get { return this.webDataProvider; } set { this.webDataProvider = value; } }
string webServer;
public string Webserver { get { return this.webServer; } set { this.webServer = value; } }
string webUser;
public string WebUser { get { return this.webUser; } set { this.webUser = value; } }
string webPassword;
public string WebPassword { get { return this.webPassword; } set { this.webPassword = value; } }
string webDatabase;
public string WebDatabase { get { return this.webDatabase; } set { this.webDatabase = value; } }
string webIp;
public string Webip { get { return this.webIp; } set { this.webIp = value; } }
/// <summary>
/// An unset AskForSyncMode holds the enum's zero value, whether or not a member is defined as zero.
/// </summary>
Domain.Enums.AskForSyncMode askForSyncMode;
public Domain.Enums.AskForSyncMode AskForSyncMode { get { return this.askForSyncMode; } set { this.askForSyncMode = value; } }
/// <summary>
/// autoSync is lower case and backed by isAutoSync.
/// </summary>
bool isAutoSync;
public bool autoSync { get { return this.isAutoSync; } set { this.isAutoSync = value; } }
bool manualInward;
public bool ManualInward { get { return this.manualInward; } set { this.manualInward = value; } }
bool syncCust;
public bool SYNCCUST { get { return this.syncCust; } set { this.syncCust = value; } }
/// <summary>
/// AllowedLocalDays takes any int, including zero and negatives.
/// </summary>
int allowedLocalDays;
public int AllowedLocalDays { get { return this.allowedLocalDays; } set { this.allowedLocalDays = value; } }
}
}
