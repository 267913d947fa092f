using System.Collections.Generic;
using System.Data;
using NorveVia.Tablas;
using GalleRel;
using NorveVia;

namespace LanvoTor
{
    /// <summary>
    /// Passes message records straight through to Mensajes_DAL. Messages can be read and updated
    /// but are never inserted or deleted here.
    /// </summary>
    public class Mensajes_BL
    {
        private Mensajes_DAL objMensajesDAL;

        public Mensajes_BL()
        {
            this.objMensajesDAL = new Mensajes_DAL();
        }

        /// <summary>
        /// The login is kept on the DAL instance and applies to later updates made through this
        /// object.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objMensajesDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// Obtiene todos los registros de la tabla mensajes_DL
        /// </summary>
        /// <returns>Datatable con los registros de la tabla mensajes_DL.</returns>
        public DataTable ObtenerMensajes()
        {
            return objMensajesDAL.ObtenerMensajes();
        }

        /// <summary>
        /// Returns the same messages as ObtenerMensajes, but as typed objects rather than a
        /// DataTable.
        /// </summary>
        public List<Mensajes_DL> ObtenerListMensajes()
        {
            return objMensajesDAL.ObtenerListMensajes();
        }

        /// <summary>
        /// Actualiza un registro de la tabla Mensajes_DL (Con base a los parámetros contenidos en el objeto enviado)
        /// </summary>
        /// <param>Objeto objMensajesDL de la clase Mensajes_DL que contiene todos los datos a actualizar</param>
        /// <returns>La cantidad de registros afectados por el query (Si hay error retorna la excepción)</returns>

        public int UpdateAll(Mensajes_DL objMensajesDL)
        {
            return objMensajesDAL.UpdateAll(objMensajesDL);
        }

    }
}
