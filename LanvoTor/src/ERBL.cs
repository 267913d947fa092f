/*
 * Forwards ERDL and EntidadDL queries to one ERDAL created in the constructor and returns each
 * result unchanged. setUsuarioLogin is the only member that writes to that ERDAL. No other method
 * checks anything, so nulls, empty results and exceptions come straight from the DAL.
 */
using GalleRel;
using System;
using System.Data;
using NorveVia;
using System.Collections.Generic;

namespace LanvoTor
{
    public class ERBL
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, so it is set whenever a method
        /// runs.
        /// </summary>
        private ERDAL objERDAL;

        public ERBL()
        {
            objERDAL = new ERDAL();
        }

        public void setUsuarioLogin(String usuarioLogin)
        {
            this.objERDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable Select(ERDL objERDL)
        {
            return this.objERDAL.Select(objERDL);
        }

        public DataTable SelectAll()
        {
            return this.objERDAL.SelectAll();
        }

        public List<EntidadDL> ObtenerEntidades()
        {
            return this.objERDAL.ObtenerEntidades();
        }

        public List<EntidadDL> ObtenerEntidadesMenores(int id_grupo_entidad_objetivo, int orden_entidad_objetivo)
        {
            return this.objERDAL.ObtenerEntidadesMenores(id_grupo_entidad_objetivo, orden_entidad_objetivo);
        }

        public List<ERDL> ObtenerEntidadesAsociadas(int id_relacion)
        {
            return this.objERDAL.ObtenerEntidadesAsociadas(id_relacion);
        }
    }
}
