using System.Data;
using GalleRel;
using NorveVia;

namespace LanvoTor
{
    /// <summary>
    /// Passes error records straight through to ErroresDAL and adds no logic of its own. The DAL
    /// instance is created with the object and shared by every call.
    /// </summary>
    public class ErroresBL
    {
        private ErroresDAL objErroresDAL = new ErroresDAL();

        /// <summary>
        /// Sets the user that the DAL holds for later operations. Call it before writing if the DAL
        /// records who made a change.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objErroresDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// Obtiene el máximo id de la tabla errores
        /// </summary>
        /// <returns>El máximo id</returns>
        public int SelectMaxIDErrores()
        {
            return objErroresDAL.SelectMaxIDErrores();
        }

        /// <summary>
        /// Elimina un error en la BD (dependiendo del id de la tabla presentado en el constructor)
        /// </summary>
        /// <param name="objErroresDL"> ErroresDL con los datos a eliminar (Id)</param>
        /// <returns>La cantidad de registros afectados (no debería ser mayor a uno)</returns>
        public int DeleteError(ErroresDL objErroresDL)
        {
            return objErroresDAL.DeleteError(objErroresDL);
        }

        /// <summary>
        /// Actualiza un error existente en la BD
        /// </summary>
        /// <param name="objErroresDL"> ErroresDL con los datos a actualizar (ID) al (ID)</param>
        /// <returns>La cantidad de registros afectados (no debería ser mayor a uno)</returns>
        public int UpdateError(ErroresDL objErroresDL)
        {
            return objErroresDAL.UpdateError(objErroresDL);
        }

        /// <summary>
        /// Inserta un error con los valores pasados en objErroresDL
        /// </summary>
        /// <param name="objErroresDL"> ErroresDL que contiene los datos a insertar</param>
        /// <returns>La cantidad de registros afectados (no debería ser mayor a uno)</returns>
        public int InsertError(ErroresDL objErroresDL)
        {
            return objErroresDAL.InsertError(objErroresDL);
        }

        /// <summary>
        /// Verifica si la Tabla de errores, tiene relación a alguna tabla de rangos
        /// </summary>
        /// <param name="ID"> ItemID de la tabla de errores</param>
        /// <returns>Datatable con los datos coincidentes.</returns>
        public DataTable TieneRangos(int ID)
        {
            return objErroresDAL.TieneRangos(ID);
        }

        /// <summary>
        /// Obtiene todos los registros de la tabla de Errores
        /// </summary>
        /// <returns>Datatable con los registros de la tabla Errores.</returns>
        public DataTable SelectErrores()
        {
            return objErroresDAL.SelectErrores();
        }

        /// <summary>
        /// The int comes straight from ErroresDAL.ErrorAsociado_A_Rangos, so its meaning (count or
        /// flag) is whatever that method returns.
        /// </summary>
        public int ErrorAsociado_A_Rangos(int idError)
        {
            return objErroresDAL.ErrorAsociado_A_Rangos(idError);
        }
    }
}
