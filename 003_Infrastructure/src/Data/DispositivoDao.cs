/*
 * Basic create, read, update and delete for devices of any type in the shared device hierarchy.
 * Each call opens its own Contexto. Because of the discriminator mapping, the objects handed in
 * and returned keep their concrete subtype.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using Domain;
using JetEntityFrameworkProvider;

namespace Data
{
    public class DispositivoDao
    {
        public void crearDispositivo(Dispositivo dispositivo)
        {
            using (Contexto contexto = new Contexto())
            {
                // The runtime type of the object decides the TipoDispositivo value written. A
                // plain Dispositivo is stored as "Generico".
                contexto.Dispositivos.Add(dispositivo);
                contexto.SaveChanges();
            }
        }

        public static List<Dispositivo> obtenerTodosDispositivos()
        {
            using (var context = new Contexto())
            {
                return context.Dispositivos.ToList();
            }
        }

        public void EliminarDispositivo(int Id)
        {
            using (Contexto contexto = new Contexto())
            {
                // Find returns the concrete subtype stored in the row. A missing Id means nothing
                // is deleted.
                Dispositivo dispositivo = contexto.Dispositivos.Find(Id);
                if (dispositivo != null)
                {
                    // Under Contexto's mapping, removing a device also removes its measurements
                    // and the nodes connected to it.
                    contexto.Dispositivos.Remove(dispositivo);
                    contexto.SaveChanges();
                }
            }
        }

        public Dispositivo ObtenerDispositivoPorId(int? Id)
        {
            using (Contexto contexto = new Contexto())
            {
                return contexto.Dispositivos.Find(Id);
            }
        }
        public void EditarDispositivo(Dispositivo dispositivo)
        {
            using (Contexto contexto = new Contexto())
            {

                // The entity is marked Modified as a whole, so every column is overwritten with
                // the values in the passed object.
                contexto.Entry(dispositivo).State = System.Data.Entity.EntityState.Modified;
                contexto.SaveChanges();
            }
        }

    }
}
