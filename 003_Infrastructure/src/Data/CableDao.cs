/*
 * Basic create, read, update and delete for Cable rows, with each operation using a fresh Contexto
 * that is saved and disposed within the call. Lookups by key go through Find, and edits attach a
 * detached object instead of reloading it.
 */
using Domain;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using JetEntityFrameworkProvider;

namespace Data
{
    public class CableDao
    {
        public void crearCable(Cable cable)
        {
            using (Contexto contexto = new Contexto())
            {
                contexto.Cables.Add(cable);
                contexto.SaveChanges();
            }
        }

        /// <summary>
        /// Static, unlike the other members, so callers need no instance.
        /// </summary>
        public static List<Cable> obtenerTodosCables()
        {
            using (var context = new Contexto())
            {
                return context.Cables.ToList();
            }
        }

        public void EliminarCable(int Id)
        {
            using (Contexto contexto = new Contexto())
            {
                // Find returns null for an unknown key, and in that case the delete is silently
                // skipped.
                Cable cable = contexto.Cables.Find(Id);
                if (cable != null)
                {
                    contexto.Cables.Remove(cable);
                    contexto.SaveChanges();
                }
            }
        }

        public Cable ObtenerCablePorId(int? Id)
        {
            using (Contexto contexto = new Contexto())
            {
                return contexto.Cables.Find(Id);
            }
        }

        public void EditarCable(Cable cable)
        {
            using (Contexto contexto = new Contexto())
            {
                // Attaching with state Modified makes SaveChanges write every mapped column from
                // the passed object, so the caller must send a fully populated Cable, including
                // its foreign keys.
                contexto.Entry(cable).State = System.Data.Entity.EntityState.Modified;
                contexto.SaveChanges();
            }
        }

    }
}
