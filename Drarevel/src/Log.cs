using System;
using System.IO;

namespace Drarevel
{
    public static class Log
    {
        public static string nameFileLog = "Amikit.log";
        public static string RUTA = "";

        /// <summary>
        /// Cuando se Escribe con el primer mensaje, se crea el archivo (Si existiera el archivo se borraría y se iniciaria con el primer mensaje( así no crecería sin control).
        /// </summary>
        public static void Init(string mensaje)
        {
            // This truncates or creates the file at RUTA, so the log restarts with each call.
            // Unlike Escribir, failures here propagate.
            using (StreamWriter sw = File.CreateText(RUTA))
            {
                AñadirMensaje(mensaje, sw);
            }
        }

        /// <summary>
        /// Añade el mensaje al final del archivo de log.
        /// </summary>
        public static void Escribir(string mensaje)
        {
            // Logging failures are swallowed so they never reach the caller.
            try
            {
                using (StreamWriter sw = File.AppendText(RUTA))
                {
                    AñadirMensaje(mensaje, sw);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void AñadirMensaje(string mensaje, TextWriter txtWriter)
        {
            try
            {
                txtWriter.WriteLine(mensaje);
            }
            catch (Exception ex)
            {
                // The error text is appended through a new writer opened by Escribir.
                Escribir(ex.Message);
            }
        }
    }
}
