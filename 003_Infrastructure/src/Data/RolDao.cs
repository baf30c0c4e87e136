/*
 * Create, read, update and delete for user roles. Each call opens and disposes its own Contexto.
 * Reads use Find or a full list, and edits attach the passed object as modified.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using Domain;
using JetEntityFrameworkProvider;
 
namespace Data
{
    public class RolDao
    {
        public void crearRol(Rol rol)
        {
            using (Contexto contexto = new Contexto())
            {
                contexto.Roles.Add(rol);
                contexto.SaveChanges();
            }
        }

        public static List<Rol> obtenerTodosRoles()
        {
            using (var context = new Contexto())
            {
                return context.Roles.ToList();
            }
        }

        public void EliminarRol(int? Id)
        {
            using (Contexto contexto = new Contexto())
            {
                // An unknown id leaves the database untouched. Contexto maps users to roles
                // without cascade, so removing a role that any user still references is rejected
                // when SaveChanges runs.
                Rol rol = contexto.Roles.Find(Id);
                if (rol != null)
                {
                    contexto.Roles.Remove(rol);
                    contexto.SaveChanges();
                }
            }
        }

        public Rol ObtenerRolPorId(int? Id)
        {
            using (Contexto contexto = new Contexto())
            {
                return contexto.Roles.Find(Id);
            }
        }
        /// <summary>
        /// Every column of the role is overwritten with the passed values.
        /// </summary>
        public void EditarRol(Rol rol)
        {
            using (Contexto contexto = new Contexto())
            {
                contexto.Entry(rol).State = System.Data.Entity.EntityState.Modified;
                contexto.SaveChanges();
            }
        }

    }
}
