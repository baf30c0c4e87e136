/*
 * Create, read, update and delete for Nodo rows, plus an operation that detaches a node from its
 * connected device. Reads eagerly include the connected device, so callers can use it after the
 * per-call Contexto is disposed.
 */
using Domain;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace Data
{
    public class NodoDao
    {
        public void CrearNodo(Nodo nodo)
        {
            using (Contexto contexto = new Contexto())
            {
                contexto.Nodos.Add(nodo);
                contexto.SaveChanges();
            }
        }

        public void EliminarNodo(int id)
        {
            using (Contexto contexto = new Contexto())
            {
                // A missing id is ignored. Under Contexto's mapping, a node still used as either
                // end of a cable cannot be deleted, and SaveChanges fails.
                Nodo nodo = contexto.Nodos.Find(id);
                if (nodo != null)
                {
                    contexto.Nodos.Remove(nodo);
                    contexto.SaveChanges();
                }
            }
        }

        public Nodo ObtenerNodoPorId(int? id)
        {
            using (Contexto contexto = new Contexto())
            {
                // Include loads DispositivoConectado in the same query. A null id or an unknown id
                // returns null.
                return contexto.Nodos
                    .Include(n => n.DispositivoConectado)
                    .FirstOrDefault(n => n.Id == id);
            }
        }

        public List<Nodo> ObtenerTodosLosNodos()
        {
            using (Contexto contexto = new Contexto())
            {
                return contexto.Nodos
                    .Include(n => n.DispositivoConectado)
                    .ToList();
            }
        }

        public void EditarNodo(Nodo nodo)
        {
            using (Contexto contexto = new Contexto())
            {
                // All columns, including DispositivoConectadoId, are taken from the passed object.
                contexto.Entry(nodo).State = System.Data.Entity.EntityState.Modified;
                contexto.SaveChanges();
            }
        }

        public void clearDispositivo(int? nodoId) 
        {
            using (Contexto contexto = new Contexto())
            {
                Nodo nodo = contexto.Nodos.Find(nodoId);

                if (nodo != null)
                {
                    // The reference is loaded first so that the change tracker knows the current
                    // link. Setting it to null then registers as a change, and SaveChanges clears
                    // the foreign key. The device itself is kept.
                    contexto.Entry(nodo).Reference(n => n.DispositivoConectado).Load();
                    nodo.DispositivoConectado = null;
                    contexto.SaveChanges();
                }
            }
        }
    }
}
