/*
 * Create, read, update and delete for users, each running in its own short-lived Contexto. The
 * listing method eagerly loads each user's role, while the single-user lookup does not.
 */
using Domain;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace Data
{
    public class UsuarioDao
    {
        public void crearUsuario(Usuario usuario)
        {
            using (Contexto contexto = new Contexto())
            {
                contexto.Usuarios.Add(usuario);
                contexto.SaveChanges();
            }
        }
        public List<Usuario> obtenerTodos()
        {
            using (Contexto contexto = new Contexto())
            {
                // Including Rol lets callers read each user's role after the context is disposed.
                // Users without a role have Rol null.
                return contexto.Usuarios
                    .Include(r => r.Rol)
                    .ToList();
            }
        }
        public void EliminarUsuario(int id)
        {
            using (Contexto contexto = new Contexto())
            {
                // The id must exist: Find yields null for an unknown id, and that null goes
                // straight to Remove.
                Usuario usuario = contexto.Usuarios.Find(id);
                contexto.Usuarios.Remove(usuario);
                contexto.SaveChanges();
            }
        }
        public Usuario ObtenerUsuarioPorId(int? id)
        {
            using (Contexto contexto = new Contexto())
            {
                // Rol is not included here, unlike obtenerTodos.
                var usuario = contexto.Usuarios.Find(id);
                return usuario;
            }
        }

        public void EditarUsuario(Usuario usuario)
        {
            using (Contexto contexto = new Contexto())
            {
                // Every column is written from the passed object, so Rol_Id must be set as
                // intended. A null Rol_Id leaves the user with no role.
                contexto.Entry(usuario).State = System.Data.Entity.EntityState.Modified;
                contexto.SaveChanges();
            }
        }

    }
}
