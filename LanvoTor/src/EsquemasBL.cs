/*
 * Forwards schema queries and changes to one Esquemas_DAL built in the constructor, returning its
 * results unchanged. Lookups come back as List, BindingList, DataTable or a single EsquemaDL
 * depending on the DAL method called, and selection is by material id, schema id, name or a where
 * clause string. setUsuarioLogin stores the login on that shared DAL instance.
 */
using System.Collections.Generic;
using GalleRel;
using NorveVia;
using System.Data;
using System.ComponentModel;

namespace LanvoTor
{
    public class EsquemasBL
    {
        /// <summary>
        /// Assigned once in the constructor and used by every method afterwards.
        /// </summary>
        private Esquemas_DAL esquemasDAL = null;
        public EsquemasBL()
        {
            esquemasDAL = new Esquemas_DAL();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            esquemasDAL.usuarioLogin = usuarioLogin;
        }

        public List<EsquemaDL> SelectEsquemasView(int id_material)
        {
            return esquemasDAL.SelectEsquemasView(id_material);
        }

        public DataTable ObtenerTodosEsquemasMaterial()
        {
            return esquemasDAL.ObtenerTodosEsquemasMaterial();
        }

        public DataTable SelectAnalisis()
        {
            return esquemasDAL.SelectAnalisis();
        }

        public List<EsquemaDL> ObtenerEsquemasMaterial(int id_material)
        {
            return esquemasDAL.ObtenerEsquemasMaterial(id_material);
        }

        public BindingList<EsquemaDL> ObtenerEsquemas(int id)
        {
            return esquemasDAL.ObtenerEsquemas(id);
        }

        public int ObtenerIdMaximo()
        {
            return esquemasDAL.ObtenerIdMaximo();
        }

        /// <summary>
        /// Takes only an id, unlike insert and modify, which take a whole EsquemaDL; these BL names
        /// are plural while the DAL methods they call are singular.
        /// </summary>
        public int EliminarEsquemas(int id)
        {
            return esquemasDAL.EliminarEsquema(id);
        }

        public int InsertarEsquemas(EsquemaDL obj)
        {
            return esquemasDAL.InsertarEsquema(obj);
        }

        public int ModificarEsquemas(EsquemaDL obj)
        {
            return esquemasDAL.ModificarEsquema(obj);
        }

        /// <summary>
        /// The where clause string is passed through as given, with no processing in this class.
        /// </summary>
        public EsquemaDL ObtenerEsquemaPresupuesto(string pWhereClause)
        {
            return esquemasDAL.ObtenerEsquemaPresupuesto(pWhereClause);
        }

        public BindingList<MaterialDL> ListaMateriales()
        {
            return esquemasDAL.ListaMateriales();
        }

        /// <summary>
        /// Lowercase name here maps to ObtenerEsquemaNombre on the DAL.
        /// </summary>
        public EsquemaDL obtenerEsquemaNombre(string nombre)
        {
            return esquemasDAL.ObtenerEsquemaNombre(nombre);
        }

        /// <summary>
        /// Returns the DAL's int as is.
        /// </summary>
        public int EsquemaAsociado_A_ReglasResultados(int pIDEsquema)
        {
            return esquemasDAL.EsquemaAsociado_A_ReglasResultados(pIDEsquema);
        }
    }


}
