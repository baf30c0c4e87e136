
namespace Controller.DTOs
{
/// <summary>
/// Outcome of checking whether a bulk upload may start. LastSessionId and InProgressByLogin stay
/// null unless set.
/// </summary>
public partial class BulkUploadPreCheckResult
{
/// <summary>
/// A new instance holds ReadyToUpload, because that status has the value 0.
/// </summary>
BulkUploadPreCheckStatus status;
public BulkUploadPreCheckStatus Status { get { return this.status; } set { this.status = value; } }
string lastSessionId;
public string LastSessionId { get { return this.lastSessionId; } set { this.lastSessionId = value; } }
string inProgressByLogin;
public string InProgressByLogin { get { return this.inProgressByLogin; } set { this.inProgressByLogin = value; } }
}
/// <summary>
/// These numeric values may be stored or sent as ints. Renumbering them would change the meaning of
/// existing values, and 0 must stay as the default.
/// </summary>
public enum BulkUploadPreCheckStatus : int
{
ReadyToUpload = 0,
MultipleUsersLoggedIn = 1,
DateCheckFailed = 2,
NeedsRestartConfirmation = 3,
AlreadyInProgressElsewhere = 4,
// The names the mobile app configuration reads the outcome by; DateInvalid (this computer's date differs from
// the server's, or the server's date can not be read) is a state of its own.
Ok = ReadyToUpload,
DateIsBehind = DateCheckFailed,
ServerError = NeedsRestartConfirmation,
AlreadyInProgress = AlreadyInProgressElsewhere,
DateInvalid = 5
}
}
