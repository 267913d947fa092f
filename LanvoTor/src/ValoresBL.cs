using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using GalleRel;
using NorveVia;

namespace LanvoTor
{
    /// <summary>
    /// Business layer for possible values; it also turns rows into lists and checks ranges.
    /// </summary>
    public class ValoresBL
    {
        private ValoresDAL objValoresDAL;

        //Metodo constructor
        public ValoresBL()
        {
            objValoresDAL = new ValoresDAL();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            objValoresDAL.usuarioLogin = usuarioLogin;
        }
        //Metodo Select de la BD
        /// <summary>
        /// Selecciona el valor con ID_EntidadValor y ID_Valor indicado.
        /// </summary>
        /// <param name="ID_EntidadValor"></param>
        /// <param name="ID_Valor"></param>
        /// <returns></returns>
        public ValorDL SelectValor(int ID_EntidadValor, int ID_Valor)
        {
            return objValoresDAL.SelectValor(ID_EntidadValor, ID_Valor);
        }
        
        public DataTable Select(ValorDL objValoresDL)
        {
            return objValoresDAL.Select(objValoresDL);
        }

        /// <summary>
        /// sqlWhere, sql and strOuery are passed to the DAL unchanged, so callers must build them
        /// only from values they control.
        /// </summary>
        public DataTable SelectWhere(String sqlWhere)
        {
            return objValoresDAL.SelectWhere(sqlWhere);
        }

        //Metodo Select vista de la BD
        public DataTable SelectView(ValorDL objValoresDL)
        {
            return objValoresDAL.SelectView(objValoresDL);
        }

        //Metodo Select vista de la BD sin id
        public DataTable SelectViewSinID(ValorDL objValoresDL)
        {
            return objValoresDAL.SelectViewSinID(objValoresDL);
        }

        //Metodo Select de la BD
        public DataTable Select(string sql)
        {
            return objValoresDAL.Select(sql);
        }

        //Metodo getListValores BD
        public List<ValorPosibleDL> getListValores(string sql)
        {
            return objValoresDAL.getListValores(sql);
        }

        /// <summary>
        /// Metodo que devuelve todos los valores de una entidad ordenados por preferente
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<ValorPosibleDL> getListValoresPreferentes(string sql)
        {
            return objValoresDAL.getListValoresPreferentes(sql);
        }

        /// <summary>
        /// Devuelve una lista valores que tienen como idEntidad los de la lista pasada como parámetro.
        /// </summary>
        /// <param name="strOuery"></param>
        /// <returns></returns>
        public List<TVPIntegerDL> ListaValores(String strOuery)
        {
            return objValoresDAL.ListaValores(strOuery);
        }

        
        /// <summary>
        /// Devuelve valores que tiene la entidad pasada como parámetro (el primer valor que encuentra).
        /// </summary>
        /// <param name="strOuery"></param>
        /// <returns>List<EntidadImagenValorDL></returns>
        public List<EntidadImagenValorDL> ListaValoresImagenes(String strOuery)
        {
            return objValoresDAL.ListaValoresImagenes(strOuery); 
        }

        /// <summary>
        /// Selecciona todos los valores de la entidad 
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAll()
        {
            return objValoresDAL.SelectAll();
        }

        public DataTable SelectAnalisis()
        {
            return objValoresDAL.SelectAnalisis();
        }

        /// <summary>
        /// Selecciona todos los valores de la entidad 
        /// </summary>
        /// <param name="objValoresDL"></param>
        /// <returns></returns>
        public DataTable Valores_ObtenerDatosGrid(ValorDL objValoresDL)
        {
            return objValoresDAL.Valores_ObtenerDatosGrid(objValoresDL);

        }
        /// <summary>
        /// Devuelve la lista de valores relacionada con una entidad
        /// </summary>
        /// <param name="idEntidad"></param>
        /// <returns></returns>
        public DataTable Valores_ValoresPorEntidad(Int32 idEntidad)
        {
            return objValoresDAL.Valores_ValoresPorEntidad(idEntidad);
        }

        /// <summary>
        /// Metodo que devuelve valores posibles
        /// </summary>
        /// <param name="idsEntidades"></param>
        /// <param name="entidadesValorPreferente"></param>
        /// <returns></returns>
        public List<ValorPosibleDL> ObtnerValoresPosibleDeEntidades(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            // Both lists go to the DAL as they are; the rows that come back depend on the
            // preferred values given.
            DataTable dt = objValoresDAL.ObtnerValoresPosibleDeEntidades(idsEntidades, entidadesValorPreferente);

            List<ValorPosibleDL> lstValoresPosibles = new List<ValorPosibleDL>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                // Column order is fixed: 0 short id, 1 text, 2 number, 3 short id, 4 and 5 text.
                object[] fila = dr.ItemArray;
                ValorPosibleDL objValoresPosibles = new ValorPosibleDL
                    (
                        Convert.ToInt16(fila[0]),
                        Convert.ToString(fila[1]),
                        Convert.ToDouble(fila[2]),
                        Convert.ToInt16(fila[3]),
                        fila[4].ToString(),
                        fila[5].ToString()
                    );

                lstValoresPosibles.Add(objValoresPosibles);
            }
            return lstValoresPosibles;
        }
        /// <summary>
        /// Metodo que devuelve orden maximo
        /// </summary>
        /// <returns></returns>
        public int SelectOrdenMaximo()
        {
            return objValoresDAL.SelectOrdenMaximo();
        }

        /// <summary>
        /// Método que llama a la DAL y sirve para insertar la imagen (parámetro) en el valor pasado (id)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="imagen"></param>
        /// <param name="usuario"></param>
        /// <returns></returns>
        public int InsertarImagenBB(int id, string imagen, string usuario)
        {
            int resultado = objValoresDAL.InsertarImagenBBDD(id, imagen, usuario);
            
            return resultado;
        }

        /// <summary>
        /// Returns the first column of the first row the DAL finds for the range check, or an empty
        /// string when no row comes back.
        /// </summary>
        public string ComprobarElRango(List<TVPEntidadValorDL> entidadesValorPreferente, int idEntidad, double valorNumerico)
        {
            // Select runs inside ToList, so every entry for idEntidad in the caller's list gets
            // valorNumerico written into it. Example: entries for entities 3 and 5 with idEntidad
            // 3 and 7.5 set only the entity 3 entries to 7.5.
            List<TVPEntidadValorDL> lstEntidades = entidadesValorPreferente.Where(entVal => entVal.IDEntidad == idEntidad)
                                                                            .Select(entVal =>
                                                                                    {
                                                                                        entVal.ValorNumerico = valorNumerico;
                                                                                        return entVal;
                                                                                    })
                                                                            .ToList();

             // The DAL gets the full list, not lstEntidades, so entries for other entities go too,
             // keeping their old values.
             DataTable dt = objValoresDAL.ComprobarElRango(entidadesValorPreferente, idEntidad);
            // The first row only is read; more rows are ignored.
            if (dt.Rows.Count >0)
            {
            return dt.Rows[0].ItemArray[0].ToString();
            }
            return string.Empty;
        }
        //Metodo Insert de la BD
        public int Insert(ValorDL objValoresDL)
        {
            return objValoresDAL.Insert(objValoresDL);
        }

        //Metodo Delete de la BD
        public int Delete(ValorDL objValoresDL)
        {
            return objValoresDAL.Delete(objValoresDL);
        }

        //Metodo UpdateAll de la BD
        public int UpdateAll(ValorDL objValoresDL)
        {
            return objValoresDAL.UpdateAll(objValoresDL);
        }

        //Metodo AsociadoAEntidades de la BD
        public int AsociadoAEntidades(int IDValor)
        {
            return objValoresDAL.AsociadoAEntidades(IDValor);
        }

        /// <summary>
        /// A count above zero means rules or conditions still use the value, so callers can block
        /// its delete.
        /// </summary>
        public int AsociadoA_ReglasResultados_O_ReglasCondiciones(int pIDValor)
        {
            return objValoresDAL.AsociadoA_ReglasResultados_O_ReglasCondiciones(pIDValor);
        }

        public int ReglasCondicionesConEntidad(int pIDValor)
        {
            return objValoresDAL.ReglasCondicionesConEntidad(pIDValor);
        }

        //Metodo SelectIDMaximo de la BD

        public int SelectIDMaximo()
        {
            return objValoresDAL.SelectIDMaximo();
        }

        /// <summary>
        ///  Método que llama a la DAL para obtener la imagen de un valor
        /// </summary>
        /// <returns></returns>
        public string ObtenerValorImagen(int IDValor)
        {
           return objValoresDAL.ObtenerValorImagen(IDValor);
        }

        /// <summary>
        ///  Método que llama a la DAL para obtener el id de un valor
        /// </summary>
        /// <returns></returns>
        public int ObtenerIDValor(string valor, int IDEntidad)
        {
           // Looks the value up by its text within one entity, so the same text in another entity
           // is not matched.
           return objValoresDAL.ObtenerIDValor(valor, IDEntidad);
        }

        /// <summary>
        ///  Método que llama a la DAL para obtener el título de un valor
        /// </summary>
        /// <returns></returns>
        public string ObtenerValorTitulo(int IDValor)
        {
            return objValoresDAL.ObtenerValorTitulo(IDValor);
        }

        /// <summary>
        ///  Método que llama a la DAL para obtener el Descripción de un valor
        /// </summary>
        /// <returns></returns>
        public string ObtenerValorDescripcion(int IDValor)
        {
            return objValoresDAL.ObtenerValorDescripcion(IDValor);
        }

        /// <summary>
        ///  Método que llama a la DAL para obtener una entidad de un valor
        /// </summary>
        /// <returns></returns>
        public string ObtenerValorEntidad(int IDEntidad, string entidad)
        {
            return objValoresDAL.ObtenerValorEntidad(IDEntidad, entidad);
        }

        /// <summary>
        /// Consultar la relación de valores posibles asociados a una entidad
        /// </summary>
        /// <param name="idEntidad"></param>
        /// <returns></returns>
        public DataTable SelectValoresEntidad(int idEntidad)
        {
            return objValoresDAL.SelectValoresEntidad(idEntidad);
        }

        /// <summary>
        /// Metodo que obtiene el Nombre del valor
        /// </summary>
        /// <param name="id_valor"></param>
        /// <returns></returns>
        public string ObtenerValor(int id_valor)
        {
            return objValoresDAL.ObtenerValor(id_valor);
        }
    }
}
