/*
 * Exposes the database-update operations by forwarding each call to one Actualizacion_DAL created
 * in the constructor and returning its result unchanged. Every method, including CloseConnection,
 * goes through that single shared instance, so anything the DAL holds between calls is shared by
 * all calls made on the same Actualizacion_BL.
 */
using System.Collections.Generic;
using System.Data;
using GalleRel;

namespace LanvoTor
{
    public class Actualizacion_BL
    {
        /// <summary>
        /// Assigned once in the constructor and never reassigned, so the null initializer is never
        /// seen by the methods below.
        /// </summary>
        private Actualizacion_DAL Actualizacion_DAL = null;
        public Actualizacion_BL()
        {
            Actualizacion_DAL = new GalleRel.Actualizacion_DAL();
        }

        public DataRow MaxVersion()
        {
            return Actualizacion_DAL.MaxVersion();
        }

        public int UpdateMasivo(string tableName, DataTable dt)
        {
            return Actualizacion_DAL.UpdateMasivo(tableName, dt);
        }

        public int ActivarRestricciones(List<string> tablaLocal)
        {
            return Actualizacion_DAL.ActivarRestricciones(tablaLocal);
        }

        /// <summary>
        /// Takes the same list of local table names as ActivarRestricciones; the list is passed
        /// through as given.
        /// </summary>
        public int DesactivarRestricciones(List<string> tablaLocal)
        {
            return Actualizacion_DAL.DesactivarRestricciones(tablaLocal);
        }

        public int TruncarActualizarTabla(string tableName, DataTable dt)
        {
            return Actualizacion_DAL.TruncarActualizarTabla(tableName, dt);
        }
        /// <summary>
        /// Forwards to CloseSqlConnection on the same DAL instance the other methods use, since
        /// this object never creates a second one.
        /// </summary>
        public void CloseConnection()
        {
            Actualizacion_DAL.CloseSqlConnection();
        }

        public int SelectMaxIdActualizacion()
        {
            return Actualizacion_DAL.SelectMaxIdActualizacion();
        }

        public DataTable SelectDatosImg(int id)
        {
            return Actualizacion_DAL.SelectDatosImg(id);
        }

        public void ActualizacionTablas(List<string> tablasLocal, DataSet tablasServidor)
        {
            Actualizacion_DAL.ActualizacionTablas(tablasLocal, tablasServidor);
        }

        public int CrearProcFunc(DataTable datos)
        {
            return Actualizacion_DAL.CrearProcFunc(datos);
        }
    }
}
