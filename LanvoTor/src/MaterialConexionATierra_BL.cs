/*
 * Forwards the listing, insert, update and delete of grounding-connection material records, and a
 * name-to-id lookup, to one MaterialConexionATierra_DAL created in the constructor. Results are
 * returned unchanged, and setUsuarioLogin writes the login onto that same DAL instance.
 */
using GalleRel;
using NorveVia;
using System.Data;

namespace LanvoTor
{
    public class MaterialConexionATierra_BL
    {
        /// <summary>
        /// Has no initializer, but the constructor always creates it before any instance method can
        /// run.
        /// </summary>
        private MaterialConexionATierra_DAL objMaterialConexionATierraDAL;
        public void setUsuarioLogin(string usuarioLogin)
        {
            objMaterialConexionATierraDAL.usuarioLogin = usuarioLogin;
        }

        public MaterialConexionATierra_BL()
        {
            objMaterialConexionATierraDAL = new MaterialConexionATierra_DAL();
        }

        public DataTable SelectAll()
        {
            return objMaterialConexionATierraDAL.SelectAll();
        }

        public DataTable SelectAllMateriales()
        {
            return objMaterialConexionATierraDAL.SelectAllMateriales();
        }

        public int insert(MaterialConexionATierraDL materialConexionATierraDL)
        {
            return objMaterialConexionATierraDAL.insert(materialConexionATierraDL);
        }

        public int delete(MaterialConexionATierraDL materialConexionATierraDL)
        {
            return objMaterialConexionATierraDAL.delete(materialConexionATierraDL);
        }

        /// <summary>
        /// Besides the new record, passes idAntiguo, PicasA and ProfundidadA through in the same
        /// order the DAL's update takes them.
        /// </summary>
        public int update(MaterialConexionATierraDL materialConexionATierraDL, 
            int idAntiguo, int PicasA, decimal ProfundidadA)
        {
            return objMaterialConexionATierraDAL.update(materialConexionATierraDL, idAntiguo, PicasA, ProfundidadA);
        }


        /// <summary>
        /// Maps a name to an int id through the DAL; the value returned for an unknown name is
        /// decided there.
        /// </summary>
        public int idPorNombre(string nombre)
        {
            return objMaterialConexionATierraDAL.idPorNombre(nombre);
        }
    }
}
