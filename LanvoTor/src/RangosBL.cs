/*
 * Wraps a RangosDAL, built by the field initializer when each RangosBL is created, and forwards
 * every call to it. Some names differ between the layers: SelectMaxID calls ObtenerMaxID, and the
 * Existencia methods call the matching Existe methods, each returning the DAL's integer.
 */
using LanvoTor;
using GalleRel;
using NorveVia;
using System.Data;

namespace LanvoTor
{
    public class RangosBL
    {
        RangosDAL objRangosDAL = new RangosDAL();

        /// <summary>
        /// The name is written to this instance's DAL only and remains there for its later calls.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objRangosDAL.usuarioLogin = usuarioLogin;
        }

        public int SelectMaxID()
        {
            return objRangosDAL.ObtenerMaxID();
        }

        public DataTable SelectAll()
        {
            return objRangosDAL.SelectAll();
        }

        public int Delete(RangoDL objRangosDL)
        { return objRangosDAL.Delete(objRangosDL); }

        public int Update(RangoDL objRangosDL)
        { return objRangosDAL.Update(objRangosDL); }

        public int Insert(RangoDL objRangosDL)
        { return objRangosDAL.Insert(objRangosDL); }

        public int ExistenciaEntidad(string entidad)
        { return objRangosDAL.ExisteEntidad(entidad); }

        public int ExistenciaError(string error)
        { return objRangosDAL.ExisteError(error); }

        public int ExistenciaFuncion(string funcion)
        { return objRangosDAL.ExisteFuncion(funcion); }

        public DataTable SelectEntidades()
        { return objRangosDAL.SelectEntidades(); }

        public DataTable SelectErrores()
        { return objRangosDAL.SelectErrores(); }

        public DataTable SelectFunciones()
        { return objRangosDAL.SelectFunciones(); }
    }
}
