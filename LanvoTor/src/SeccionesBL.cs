/*
 * SeccionesBL passes each section operation to one SeccionesDAL object created in its constructor
 * and mostly returns the DAL's result unchanged. SelectAllList is the only method that does its
 * own work: it turns the DAL's table into SeccionDL objects. The login given to setUsuarioLogin is
 * stored on that shared DAL object, not passed with each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVia;
using GalleRel;
using System.Data;
using System.Data.SqlClient;


namespace LanvoTor
{
    public class SeccionesBL
    {
        private SeccionesDAL objSeccionesDAL;

        //Metodo constructor
        public SeccionesBL()
        {
            objSeccionesDAL = new SeccionesDAL();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            objSeccionesDAL.usuarioLogin = usuarioLogin;
        }
        //Metodo select de la BD
        public SeccionDL Select(SeccionDL objSeccionesDL)
        {
            return objSeccionesDAL.Select(objSeccionesDL);
        }
        //Metodo select de la BD
        public DataTable SelectAllDataTable()
        {
            return objSeccionesDAL.SelectAll();
        }
        //Metodo select de la BD

        public List<SeccionDL> SelectAllList()
        {

            DataTable dt = objSeccionesDAL.SelectAll();

            // The capacity is set to the row count. An empty table gives an empty list, not null.
            List<SeccionDL> lstSecciones = new List<SeccionDL>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                // Columns are read by position: 0 and 2 go to Int16, 1 to text and 3 to bool. For
                // example, a row (3, "Datos", 2, true) becomes SeccionDL(3, "Datos", 2, true). A
                // DBNull in column 0, 2 or 3, or a number outside the Int16 range, makes Convert
                // throw. A DBNull in column 1 becomes an empty string.
                object[] fila = dr.ItemArray;
                SeccionDL objSeccion = new SeccionDL
                    (
                        Convert.ToInt16(fila[0]),
                        fila[1].ToString(),
                        Convert.ToInt16(fila[2]),
                        Convert.ToBoolean(fila[3])                        
                    );

                lstSecciones.Add(objSeccion);
            }
            return lstSecciones;
        }

        //Metodo Insert de la BD
        public int Insert(SeccionDL objSeccionesDL)
        {
            return objSeccionesDAL.Insert(objSeccionesDL);
        }

        //Metodo Delete de la BD
        public int Delete(SeccionDL objSeccionesDL)
        {
            return objSeccionesDAL.Delete(objSeccionesDL);
        }

        //Metodo UpdateAll de la BD
        public int UpdateAll(SeccionDL objSeccionesDL)
        {
            return objSeccionesDAL.UpdateAll(objSeccionesDL);
        }

        //Metodo SelectOrdenMaximo de la BD
        public int SelectOrdenMaximo()
        {
            return objSeccionesDAL.SelectOrdenMaximo();
        }

        //Metodo SelectIDMaximo de la BD
        public int SelectIDMaximo()
        {
            return objSeccionesDAL.SelectIDMaximo();
        }

        public int TieneGrupos(int IDSeccion)
        {
            return objSeccionesDAL.TieneGrupos(IDSeccion);
        }

        /// <summary>
        /// The open SqlDataReader is handed straight to the caller, who is left to close it.
        /// </summary>
        public SqlDataReader SelectNombresSecciones()
        {
            return objSeccionesDAL.SelectNombresSecciones();
        }

        //Metodo ObtenerIDSeccion de la BD
        public int ObtenerIDSeccion(string nombre)
        {
            return objSeccionesDAL.ObtenerIDSeccion(nombre);
        }

        public string ObtenerNombreSecciones(int idSeccion)
        {
            return objSeccionesDAL.ObtenerNombreSecciones(idSeccion);
        }
    }
}
