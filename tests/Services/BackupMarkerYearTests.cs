using System;
using System.IO;
using Controller.Constants;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>The backup screen hands its year as "F.Y. : 2024-25"; the backup's marker keeps that year for the restore.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class BackupMarkerYearTests
    {
        [Fact]
        public void TheYearChosenOnTheBackupScreenIsReadBackFromTheBackup_AllYearsAsZero()
        {
            string root = Path.Combine(Path.GetTempPath(), "bkpyear" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "data", "0007"));
            File.WriteAllText(Path.Combine(root, "data", "0007", "db2024.bds"), "data");
            string oldPath = GlobalVars.dataPath;
            int oldProvider = GlobalVars.provider;
            try
            {
                GlobalVars.dataPath = Path.Combine(root, "data") + Path.DirectorySeparatorChar;
                GlobalVars.provider = Provider.access;
                var svc = new BackupRestoreService();
                svc.BackupDatabase(Path.Combine(root, "y"), "0007", "F.Y. : 2024-25", null, "Acme", null);
                Assert.Equal("2024", svc.ReadBackupMetadata(Path.Combine(root, "y")).FinYear);
                svc.BackupDatabase(Path.Combine(root, "all"), "0007", "All F.Y.", null, "Acme", null);
                Assert.Equal("0", svc.ReadBackupMetadata(Path.Combine(root, "all")).FinYear);
            }
            finally
            {
                GlobalVars.dataPath = oldPath;
                GlobalVars.provider = oldProvider;
                Directory.Delete(root, true);
            }
        }
    }
}
