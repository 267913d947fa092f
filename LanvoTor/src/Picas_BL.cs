using System.Data;
using NorveVia.Tablas;
using GalleRel;
using NorveVia;

namespace LanvoTor
{
    /// <summary>
    /// Passes earthing-stake (Picas) records straight through to Picas_DAL. All calls share the DAL
    /// instance created in the constructor.
    /// </summary>
    public class Picas_BL
    {
        private Picas_DAL objPicasDAL;

        public Picas_BL()
        {
            this.objPicasDAL = new Picas_DAL();
        }

        /// <summary>
        /// The login is stored on the DAL instance, so it covers every later Insert, UpdateAll or
        /// Delete made through this object.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objPicasDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// Obtiene todos los registros de la tabla Picas
        /// </summary>
        /// <returns>Datatable con los registros de la consulta a la tabla Picas.</returns>

        public DataTable SelectAll()
        {
            return objPicasDAL.SelectAll();
        }


        /// <summary>
        /// Returns the highest Picas ID as reported by the DAL.
        /// </summary>
        public int SelectIDMaximo()
        {
            return objPicasDAL.SelectIDMaximo();
        }

        /// <summary>
        /// Elimina un registro de la tabla Picas (con base a su ID enviado en la clase Picas_DL)
        /// </summary>
        /// <param>Objeto picasDL de la clase Picas_DL que contiene el id a eliminar</param>
        /// <returns>La cantidad de registros afectados por el query (Si existe error retornará la excepción)</returns>

        public int Delete(Picas_DL picasDL)
        {
            return objPicasDAL.Delete(picasDL);
        }

        /// <summary>
        /// Inserta un registro en la tabla Picas (Con base a los parámetros contenidos en el objeto enviado)
        /// </summary>
        /// <param>Objeto picasDL de la clase Picas_DL que contiene todos los datos a insertar</param>
        /// <returns>La cantidad de registros afectados por el query (Si hay error retorna la excepción)</returns>

        public int Insert(Picas_DL picasDL)
        {
            return objPicasDAL.Insert(picasDL);
        }

        /// <summary>
        /// Actualiza un registro de la tabla Picas (Con base a los parámetros contenidos en el objeto enviado)
        /// </summary>
        /// <param>Objeto picasDL de la clase Picas_DL que contiene todos los datos a actualizar</param>
        /// <returns>La cantidad de registros afectados por el query (Si hay error retorna la excepción)</returns>

        public int UpdateAll(Picas_DL picasDL)
        {
            return objPicasDAL.UpdateAll(picasDL);
        }
    }
}
