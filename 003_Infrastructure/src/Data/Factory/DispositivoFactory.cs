/*
 * Maps a type name to a new, empty device object of the matching class, ignoring case, for use
 * before the object is filled in and saved.
 */
using Domain;
using System;

namespace Data.Factory
{
    public class DispositivoFactory
    {
        public static Dispositivo CrearDispositivo(string tipo)
        {
            // "SensorDHT" lowercases to "sensordht" and yields a SensorDHT. A null tipo throws
            // NullReferenceException here.
            switch (tipo.ToLower())
            {
                case "actuador":
                    return new Actuador();
                case "foquito":
                    return new Foquito();
                case "buzzer":
                    return new Buzzer();
                case "camara":
                    return new Camara();
                case "regador":
                    return new Regador();
                case "secuencial":
                    return new Secuencial();

                case "sensor":
                    return new Sensor();
                case "sensordht":
                    return new SensorDHT();
                case "sensordhtc":
                    return new SensorDHTC();
                case "sensordhtf":
                    return new SensorDHTF();
                case "sensorhumedad":
                    return new SensorHUMEDAD();
                case "sensorldr":
                    return new SensorLDR();
                case "sensorreed":
                    return new SensorREED();

                // Unknown or empty names fall back to the base class, which Contexto stores with
                // TipoDispositivo = "Generico".
                default:
                    return new Dispositivo();
            }
        }
    }
}
