using System.Data;
using NorveVia.Tablas;
using GalleRel;
using NorveVia;

namespace LanvoTor
{
    /// <summary>
    /// Passes fuse records straight through to Fusibles_DAL. The same DAL instance serves all calls
    /// made on this object.
    /// </summary>
    public class Fusibles_BL
    {
        private Fusibles_DAL objFusiblesDAL;

        public Fusibles_BL()
        {
            this.objFusiblesDAL = new Fusibles_DAL();
        }

        /// <summary>
        /// The login is stored on the DAL instance, so it applies to every later Insert, UpdateAll
        /// or Delete made through this object.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objFusiblesDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// Obtiene todos los registros de la tabla Fusibles
        /// </summary>
        /// <returns>Datatable con los registros de la consulta a la tabla Fusibles.</returns>
        public DataTable SelectAll()
        {
            return objFusiblesDAL.SelectAll();
        }

        /// <summary>
        /// Returns the highest fuse ID as reported by the DAL.
        /// </summary>
        public int SelectIDMaximo()
        {
            return objFusiblesDAL.SelectIDMaximo();
        }

        /// <summary>
        /// Elimina un registro de la tabla Fusibles (con base a su ID enviado en la clase Fusibles_DL)
        /// </summary>
        /// <param>Objeto fusibleDL de la clase Fusibles_DL que contiene el id a eliminar</param>
        /// <returns>La cantidad de registros afectados por el query (Si existe error retornará la excepción)</returns>

        public int Delete(Fusibles_DL fusibleDL)
        {
            return objFusiblesDAL.Delete(fusibleDL);
        }

        /// <summary>
        /// Inserta un registro en la tabla Fusibles (Con base a los parámetros contenidos en el objeto enviado)
        /// </summary>
        /// <param>Objeto fusibleDL de la clase Fusibles_DL que contiene todos los datos a insertar</param>
        /// <returns>La cantidad de registros afectados por el query (Si hay error retorna la excepción)</returns>

        public int Insert(Fusibles_DL fusibleDL)
        {
            return objFusiblesDAL.Insert(fusibleDL);
        }

        /// <summary>
        /// Actualiza un registro de la tabla Fusibles (Con base a los parámetros contenidos en el objeto enviado)
        /// </summary>
        /// <param>Objeto fusibleDL de la clase Fusibles_DL que contiene todos los datos a actualizar</param>
        /// <returns>La cantidad de registros afectados por el query (Si hay error retorna la excepción)</returns>

        public int UpdateAll(Fusibles_DL fusibleDL)
        {
            return objFusiblesDAL.UpdateAll(fusibleDL);
        }


    }
}
