/*
 * Creates, edits and reads masters of whatever type the caller names, through ShortMasterStore and
 * Help1Store on the shared context. modifyDSMast finds the master by name and works out the name
 * the JSON would give it. It refuses a blank name or one another master of the type holds before
 * applying the JSON and saving.
 */
using System;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Domain.ViewModels;
using Domain.Constants;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using System.Data.Entity.Validation;
using Infrastructure.Constants;
using Infrastructure.Database.DatabaseContext;
using System.Windows.Forms;
using Domain.Enums;

using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF
{
    public class DSMastRepository : IDSMastRepository
    {
        private object oTrans = null;
        private object oLocalClsMast = null;

        private readonly IMasterDbContext oDbcontext;

        public DSMastRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// Adds a master of type GType named Name.
        /// </summary>
        public bool createDSMast(short GType, string Name, ref string Msg)
            => ShortMasterStore.Create(oDbcontext, GType, Name, ref Msg) != null;

        /// <summary>
        /// Updates the master of type GType named Name from fieldnames, the JSON of its
        /// Master1Entity record (the properties it sets are taken).
        /// </summary>
        public bool modifyDSMast(short GType, string Name, string fieldnames, ref string msg)
        {
            // The lookup is by the current name within the given type only.
            var master = ShortMasterStore.FindByName(oDbcontext, GType, Name);
            if (master == null)
            {
                msg = "'" + Name + "' not found.";
                return false;
            }
            // The new name is computed before anything changes, so a refused edit leaves the
            // master as it was.
            string newName = ShortMasterStore.NameAfterApply(master, fieldnames);
            bool clash = ShortMasterStore.NameUsedByOther(oDbcontext, GType, newName, master.Code);
            if (string.IsNullOrWhiteSpace(newName) || clash)
            {
                msg = string.IsNullOrWhiteSpace(newName) ? "Name cannot be blank." : "'" + newName + "' already exists.";
                return false;
            }
            ShortMasterStore.ApplyJson(master, fieldnames);
            master.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, master);
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// vchNature is the master type searched in.
        /// </summary>
        public string getDSMastByName(short vchNature, string strName)
            => ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, vchNature, strName));
    }
}
