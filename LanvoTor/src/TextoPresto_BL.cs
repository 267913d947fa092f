/*
 * Passes each call straight to one TextoPresto_DAL created in the constructor and returns its
 * result unchanged. No checks or changes are added on the way. setUsuarioLogin stores the user on
 * that same DAL object, so it applies to later calls made through this instance.
 */
using GalleRel;
using NorveVia;
using System.Collections.Generic;
using System.Data;

namespace LanvoTor
{
    public class TextoPresto_BL
    {
        /// <summary>
        /// The single data access object that every method of this instance shares.
        /// </summary>
        private TextoPresto_DAL objTextosPrestoDAL;

        public TextoPresto_BL()
        {
            objTextosPrestoDAL = new TextoPresto_DAL();
        }

        /// <summary>
        /// Sets the login on the shared DAL instance, not per call, so it stays in effect for all
        /// following operations.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objTextosPrestoDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable SelectAll()
        {
            return objTextosPrestoDAL.SelectAll();
        }

        public DataTable SelectAllMateriales(int i)
        {
            return objTextosPrestoDAL.SelectAllMateriales(i);
        }

        public int SelectIDMax()
        {
            return objTextosPrestoDAL.SelectIDMaximo();
        }

        public int TieneMateriales(int id)
        {
            return objTextosPrestoDAL.TieneMateriales(id);
        }

        public int delete(TextoPresto_DL obj)
        {
            return objTextosPrestoDAL.delete(obj);
        }

        public int insert(TextoPresto_DL obj)
        {
            return objTextosPrestoDAL.insert(obj);
        }

        /// <summary>
        /// Forwards to the DAL's Update method.
        /// </summary>
        public int update(TextoPresto_DL obj)
        {
            return objTextosPrestoDAL.Update(obj);
        }

        public DataTable SelectMateriales()
        {
            return objTextosPrestoDAL.SelectMateriales();
        }

        /// <summary>
        /// Material links are added and removed through insertarMateriales and eliminarMateriales,
        /// both taking the same TextoPresto_DL argument.
        /// </summary>
        public int insertarMateriales(TextoPresto_DL obj)
        {
            return objTextosPrestoDAL.insertarMateriales(obj);
        }

        public int eliminarMateriales(TextoPresto_DL obj)
        {
            return objTextosPrestoDAL.eliminarMateriales(obj);
        }

        public List<TextoPresto_DL> ObtenerDescripcionesPresto()
        {
            return objTextosPrestoDAL.ObtenerDescripcionesPresto();
        }
    }
}
