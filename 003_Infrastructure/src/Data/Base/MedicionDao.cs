/*
 * Stores sensor measurements and reads them back, with each method opening and disposing its own
 * Contexto, so nothing is cached between calls. GrabarMedicion checks that the target device
 * exists before it inserts a row stamped with the current time. The two readers return lists that
 * are fully loaded before the context closes.
 */
using System;
using Domain;
namespace Data.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using Domain;

    public class MedicionDao
    {
        public MedicionDao() { }

        public void GrabarMedicion(int idSensor, decimal valor, string unidad)
        {
            using (var context = new Contexto())
            {
                // The match is an exact string comparison on TipoDispositivo against "Sensor"; any
                // other Id or value aborts the save before anything is added.
                bool sensorValido = context.Dispositivos
                    .Any(d => d.Id == idSensor && d.TipoDispositivo == "Sensor");

                if (!sensorValido)
                    throw new Exception("El sensor especificado no existe o no es válido.");

                var medicion = new Medicion
                {
                    Sensor_Id = idSensor,
                    Valor = valor,
                    Unidad = unidad,
                    Tiempo = DateTime.Now 
                };

                context.Mediciones.Add(medicion);
                context.SaveChanges();
            }
        }

        public List<Medicion> obtenerTodasPorId(int Id)
        {
            using (var context = new Contexto())
            {
                // Results come newest first. ToList runs the query inside the using block, so the
                // caller gets loaded objects after the context is disposed.
                return context.Mediciones
                    .Where(m => m.Sensor_Id == Id)
                    .OrderByDescending(m => m.Tiempo) 
                    .ToList();
            }
        }

        public List<Medicion> obtenerTodas()
        {
            using (var context = new Contexto())
            {
                // Results come in no particular order and include every sensor's rows.
                return context.Mediciones.ToList();
            }
        }

    }
}
