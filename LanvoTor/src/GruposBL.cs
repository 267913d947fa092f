/*
 * Serves group data by forwarding to one GruposDAL created in the constructor, and most methods
 * return its DataTable, DataSet, int or reader unchanged. SelectAllList is the exception. It reads
 * the same table as SelectAllDataTable and turns each row into a GrupoDL by column position, so it
 * depends on that table's column order.
 */
using System;
using System.Data;
using GalleRel;
using NorveVia;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace LanvoTor
{
    public class GruposBL
    {
        private GruposDAL objGruposDAL;

        public GruposBL()
        {
            this.objGruposDAL = new GruposDAL();
        }

        public void setUsuarioLogin(String usuarioLogin)
        {
            this.objGruposDAL.usuarioLogin = usuarioLogin;
        }

        public GrupoDL Select(GrupoDL objGruposDL)
        {
            return this.objGruposDAL.Select(objGruposDL);
        }

        public DataTable SelectAllDataTable()
        {
            return this.objGruposDAL.SelectAll();
        }
        public DataTable Datos_SelectGruposPorSeccion(int idSeccion)
        {
            return this.objGruposDAL.Datos_SelectGruposPorSeccion(idSeccion);
        }

        public List<GrupoDL> SelectAllList()
        {
            DataTable dt = this.objGruposDAL.SelectAll();
            // The list is presized to the row count, so an empty table gives an empty list rather
            // than null.
            List<GrupoDL> ret = new List<GrupoDL>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                object[] dr_obj = dr.ItemArray;
                // Column 1 is the name but is passed third. For example, the row {7, "Norte", 3,
                // 2, true} becomes GrupoDL(7, 3, "Norte", 2, true), so a change in column order
                // breaks the mapping without an error.
                String nombreGrupo = dr_obj[1].ToString();
                // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767.
                // Both Convert.ToInt16 and Convert.ToBoolean throw InvalidCastException on DBNull,
                // so one bad row aborts the whole list.
                GrupoDL grupo = new GrupoDL(
                    Convert.ToInt16(dr_obj[0]),
                    Convert.ToInt16(dr_obj[2]),
                    nombreGrupo,
                    Convert.ToInt16(dr_obj[3]),
                    Convert.ToBoolean(dr_obj[4])
                    );
                ret.Add(grupo);
            }
            return ret;
        }

        public DataSet ObtenerGruposHijo(int GrupoPadre)
        {
            return this.objGruposDAL.ObtenerGruposHijo(GrupoPadre);
        }

        public DataTable SelectGruposDeSeccion(SeccionDL objSeccionDL)
        {
            return this.objGruposDAL.SelectGruposDeSeccion(objSeccionDL);
        }

        public int Insert(GrupoDL objGruposDL)
        {
            return this.objGruposDAL.Insert(objGruposDL);
        }

        public int Delete(GrupoDL objGruposDL)
        {
            return this.objGruposDAL.Delete(objGruposDL);
        }

        public int UpdateAll(GrupoDL objGruposDL)
        {
            return this.objGruposDAL.UpdateAll(objGruposDL);
        }

        public int SelectOrdenMaximo()
        {
            return this.objGruposDAL.SelectOrdenMaximo();
        }

        public int TieneEntidades(int IDGrupo)
        {
            return this.objGruposDAL.TieneEntidades(IDGrupo);
        }

        public int SelectIDMaximo()
        {
            return this.objGruposDAL.SelectIDMaximo();
        }

        public int ContarGrupos()
        {
            return this.objGruposDAL.ContarGrupos();
        }

        /// <summary>
        /// The SqlDataReader is returned without being read or closed here; disposing it is left to
        /// the caller.
        /// </summary>
        public SqlDataReader SelectNombresGrupo(int id)
        {
            return this.objGruposDAL.SelectNombresGrupo(id);
        }

        public int ObtenerIDGrupo(string nombre)
        {
            return this.objGruposDAL.ObtenerIDGrupo(nombre);
        }
        public int ObtenerIDSeccionGrupo(int idGrupo)
        {
            return this.objGruposDAL.ObtenerIDSeccionGrupo(idGrupo);
        }

        public DataTable SelectGruposPorSeccion(int idSeccion)
        {
            return this.objGruposDAL.SelectGruposPorSeccion(idSeccion);
        }
    }
}
