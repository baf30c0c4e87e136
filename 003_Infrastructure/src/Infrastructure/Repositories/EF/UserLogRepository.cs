using System;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// User activity log (BusyUserLog): utilities write one row per action; old rows are cleared by date.
    /// </summary>
    public class UserLogRepository : IUserLogRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public UserLogRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// Deletes the rows entered on or before UptoDate (the whole day). ErrMsg carries the
        /// outcome shown to the user.
        /// </summary>
        public void deleteUserLogTillDate(DateTime UptoDate, out string ErrMsg)
        {
            try
            {
                DateTime before = UptoDate.Date.AddDays(1);
                var rows = oDbcontext.BusyUserLogSet.Where(l => l.entrydate < before).ToList();
                foreach (var row in rows) oDbcontext.BusyUserLogSet.Remove(row);
                oDbcontext.SaveChanges();
                ErrMsg = rows.Count + " User Activity Log entries deleted till " + UptoDate.ToString("dd-MM-yyyy") + ".";
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
            }
        }

        /// <summary>
        /// Writes a utilities log row: FullMessage is the menu key of the utility, msg what it did.
        /// </summary>
        public void writeUtilitiesLog(string FullMessage, string msg)
        {
            oDbcontext.BusyUserLogSet.Add(new BusyUserLogEntity
            {
                guid = Guid.NewGuid().ToString(),
                entrydate = DateTime.Now,
                usrname = GlobalVars.currUser,
                masterid = FullMessage,
                changedprop = msg,
                fcyear = ContextFactory.fy,
                comptitle = GlobalVars.compName,
                isauditlog = 0
            });
            oDbcontext.SaveChanges();
        }
    }
}
