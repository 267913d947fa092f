using System;
using System.Collections.Generic;
using NorveVia;
using GalleRel;
using System.Data;

namespace LanvoTor
{
    //BL
    public class TextosBL
    {
        /// <summary>
        /// Business layer for texts; all calls go to one TextosDAL per instance.
        /// </summary>
        private TextosDAL objTextosDAL;

        //Metodo constructor de la clase TextosBL
        public TextosBL()
        {
            objTextosDAL = new TextosDAL();
        }

        /// <summary>
        /// The DAL stores this login for the calls made after it.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objTextosDAL.usuarioLogin = usuarioLogin;
        }

        //Metodo SelectAll de la BD
        public DataTable SelectAll()
        {
            return objTextosDAL.SelectAll();
        }

        //Metodo SelectAll de la BD
        public DataTable SelectAllSinMemoView()
        {
            return objTextosDAL.SelectAllSinMemoView();
        }

        //Metodo SelectAll de la BD
        public DataTable SelectAllSinMemo()
        {
            return objTextosDAL.SelectAllSinMemo();
        }

        //Metodo SelectMemoByID de la BD
        public string SelectMemoByID(int codTexto)
        {
            return objTextosDAL.SelectMemoByID(codTexto);
        }

        //Metodo Insert de la BD
        public int Insert(TextoDL objTextoEntidad)
        {
            return objTextosDAL.Insert(objTextoEntidad);
        }

        //Metodo Delete de la BD
        public int Delete(int objTextoEntidad)
        {
            return objTextosDAL.Delete(objTextoEntidad);
        }

        //Metodo Modificar de la BD
        public int Modificar(TextoDL objTextoEntidad)
        {
            return objTextosDAL.Modificar(objTextoEntidad);
        }

        //Metodo getIdMax de la BD
        public int getIdMax()
        {
            return objTextosDAL.getIdMax();
        }

        //Metodo comprobarExiste de la BD
        public bool comprobarExiste(int codTexto)
        {
            return objTextosDAL.comprobarExiste(codTexto);
        }

        //Metodo buscarOrdenTexto de la BD
        public bool buscarOrdenTexto(int orden)
        {
            return objTextosDAL.buscarOrdenTexto(orden);
        }

        //Metodo ModificarTodo de la BD
        public int UpdateTodo(TextoDL objTextoEntidad)
        {
            return objTextosDAL.UpdateTodo(objTextoEntidad);
        }

        //Metodo modificar de la BD
        public int Update(DataTable dt)
        {
            // Passes the whole table to the DAL, which decides how changed rows are written.
            return objTextosDAL.Update(dt);
        }

        //Obtenemos el nombre del texto
        public string ObtenerNombreTexto(int id_texto)
        {
            return objTextosDAL.ObtenerNombreTexto(id_texto);
        }

        /// <summary>
        /// pWhereClause goes to the DAL unchanged, so callers must build it only from values they
        /// control.
        /// </summary>
        public List<TextoDL> ObtenerTextos(string pWhereClause)
        {
            return objTextosDAL.ObtenerTextos(pWhereClause);
        }

        /// <summary>
        /// Returns the texts below the given one, as the DAL defines them.
        /// </summary>
        public List<TextoDL> ObtenerIDTextosHijos(int ID_Texto)
        {
            return objTextosDAL.ObtenerIDTextosHijos(ID_Texto);

        }

        /// <summary>
        /// The count lets callers stop a delete while rules or results still use the text; zero
        /// means none.
        /// </summary>
        public int TextoAsociado_A_ReglasResultados(int pIDTexto)
        {
            return objTextosDAL.TextoAsociado_A_ReglasResultados(pIDTexto);

        }

        //Tabla CMK_Textos
        //Devuelve la lista de IDTexto de la tabla CMK_Textos dependiendo de una cadena "where"
        public List<Int32> ObtenerIDTextos(String pWhereClause)
        {
            return objTextosDAL.ObtenerIDTextos(pWhereClause);
        }
    }
}
