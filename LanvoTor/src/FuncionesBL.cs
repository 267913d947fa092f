/*
 * Forwards function queries, inserts, updates, deletes and association checks against rules and
 * ranges to one FuncionesDAL created in the constructor. Every DataTable, int or bool is returned
 * exactly as the DAL produces it. No validation happens here, so argument errors and exceptions
 * come straight from the DAL.
 */
using System;
using System.Data;
using GalleRel;
using NorveVia;


namespace LanvoTor
{
    public class FuncionesBL
    {
        private FuncionesDAL objFuncionesDAL;

        public FuncionesBL()
        {
            objFuncionesDAL = new FuncionesDAL();
        }

        public void setUsuarioLogin(String usuarioLogin)
        {
            this.objFuncionesDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable ObtenerFunciones()
        {
            return this.objFuncionesDAL.ObtenerFunciones();
        }

        public DataTable ObtenerTodasFunciones()
        {
            return this.objFuncionesDAL.ObtenerTodasFunciones();
        }

        public int ObtenerIDMaximoFunciones()
        {
            return this.objFuncionesDAL.ObtenerIDMaximoFunciones();
        }

        public int TieneReglas(int IDFuncion)
        {
            return this.objFuncionesDAL.TieneReglas(IDFuncion);
        }

        /// <summary>
        /// Deletes by id only and does not call TieneReglas or the association checks first; any
        /// such check is up to the caller.
        /// </summary>
        public int EliminarFuncion(int IDFuncion)
        {
            return this.objFuncionesDAL.EliminarFuncion(IDFuncion);
        }

        public int InsertarFuncion(FuncionDL funcionDL)
        {
            return this.objFuncionesDAL.InsertarFuncion(funcionDL);
        }

        public int ActualizarFuncion(FuncionDL funcionDL)
        {
            return this.objFuncionesDAL.ActualizarFuncion(funcionDL);
        }

        /// <summary>
        /// This is the only bool result in the class, and it is returned as the DAL gives it.
        /// </summary>
        public bool ObtenerParametrosNoFijos(int idFuncion)
        {
            return this.objFuncionesDAL.ObtenerParametrosNoFijos(idFuncion);
        }

        public int FuncionAsociada_A_ReglasCondiciones(int pIDFuncion)
        {
            return this.objFuncionesDAL.FuncionAsociada_A_ReglasCondiciones(pIDFuncion);
        }
        public int FuncionAsociado_A_Rango(int IDFuncion)
        {
            return this.objFuncionesDAL.FuncionAsociado_A_Rango(IDFuncion);
        }
    }
}
