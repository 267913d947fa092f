/*
 * Forwards plan queries and changes to one PlanosDAL built in the constructor and returns its
 * results unchanged. Plans can be fetched by id, by material id, by name or by a where clause
 * string, as BindingList, List, DataTable or a single PlanoDL. setUsuarioLogin stores the login on
 * that shared DAL instance.
 */
using System.Collections.Generic;
using GalleRel;
using NorveVia;
using System.Data;
using System.ComponentModel;

namespace LanvoTor
{
    public class PlanosBL
    {
        /// <summary>
        /// Set once in the constructor and never replaced.
        /// </summary>
        private PlanosDAL planosDAL = null;
        public PlanosBL()
        {
            planosDAL = new PlanosDAL();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            planosDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// This overload takes an int id and returns a BindingList, while the string overload below
        /// returns a List.
        /// </summary>
        public BindingList<PlanoDL> ObtenerPlanos(int id)
        {
            return planosDAL.ObtenerPlanos(id);
        }

        public DataTable ObtenerTodosPlanosMaterial()
        {
            return planosDAL.ObtenerTodosPlanosMaterial();
        }

        public DataTable SelectAnalisis()
        {
            return planosDAL.SelectAnalisis();
        }

        public List<PlanoDL> ObtenerPlanosMaterial(int id_material)
        {
            return planosDAL.ObtenerPlanosMaterial(id_material);
        }

        public List<PlanoDL> SelectPlanosView(int id_material)
        {
            return planosDAL.SelectPlanosView(id_material);
        }

        public int ObtenerIdMaximo()
        {
            return planosDAL.ObtenerIdMaximo();
        }

        public int EliminarPlano(int id)
        {
            return planosDAL.EliminarPlano(id);
        }

        public int InsertarPlano(PlanoDL obj)
        {
            return planosDAL.InsertarPlano(obj);
        }

        public int ModificarPlano(PlanoDL obj)
        {
            return planosDAL.ModificarPlano(obj);
        }

        /// <summary>
        /// Lowercase name here maps to ObtenerPlanosNombre on the DAL.
        /// </summary>
        public PlanoDL obtenerPlanosNombre(string nombre)
        {
            return planosDAL.ObtenerPlanosNombre(nombre);
        }

        /// <summary>
        /// The where clause string goes to the DAL as given.
        /// </summary>
        public List<PlanoDL> ObtenerPlanos(string pWhereClause)
        {
            return planosDAL.ObtenerPlanos(pWhereClause);
        }

        /// <summary>
        /// Returns the DAL's int as is.
        /// </summary>
        public int PlanoAsociado_A_ReglasResultados(int pIDPlano)
        {
            return planosDAL.PlanoAsociado_A_ReglasResultados(pIDPlano);
        }
    }
}
