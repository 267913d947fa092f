/*
 * Forwards the listing, maximum-id lookup, insert, update and delete of
 * AnalisisCondicionExcluirEntidadesDL records to an AnalisisCondicionExcluirEntidadesDAL created
 * in the constructor, returning each result unchanged. setUsuarioLogin stores the login on that
 * DAL instance only, so each BL object carries its own value.
 */
using NorveVia;
using GalleRel;
using System.ComponentModel;

namespace LanvoTor
{
    public class AnalisisCondicionExcluirEntidadesBL
    {
        /// <summary>
        /// Created in the constructor and never replaced, so setUsuarioLogin and every data method
        /// reach the same DAL object.
        /// </summary>
        AnalisisCondicionExcluirEntidadesDAL objAnalisisCondExcluirEntidadesDAL;
        public AnalisisCondicionExcluirEntidadesBL()
        {
            objAnalisisCondExcluirEntidadesDAL = new AnalisisCondicionExcluirEntidadesDAL();
        }

        /// <summary>
        /// No check is made here; a null or empty login is stored as given.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objAnalisisCondExcluirEntidadesDAL.usuarioLogin = usuarioLogin;
        }

        public BindingList<AnalisisCondicionExcluirEntidadesDL> GetAnalisisCondicionExcluirEntidadesTable()
        {
            return objAnalisisCondExcluirEntidadesDAL.GetAnalisisCondicionExcluirEntidadesTable();
        }

        public int SelectIDMaximo()
        {
            return objAnalisisCondExcluirEntidadesDAL.SelectIDMaximo();
        }

        public int Insert(AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL)
        {
            return objAnalisisCondExcluirEntidadesDAL.Insert(analisisCondExcluirEntidadesDL);
        }

        public int Update(AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL)
        {
            return objAnalisisCondExcluirEntidadesDAL.Update(analisisCondExcluirEntidadesDL);
        }

        public int Delete(AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL)
        {
            return objAnalisisCondExcluirEntidadesDAL.Delete(analisisCondExcluirEntidadesDL);
        }
    }
}
