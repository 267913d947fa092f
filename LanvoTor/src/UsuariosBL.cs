using System;
using System.Linq;
using NorveVia;
using GalleRel;
using System.Data;

namespace LanvoTor
{
    /// <summary>
    /// Business layer for users; one UsuariosDAL per instance.
    /// </summary>
    public class UsuariosBL
    {
        private UsuariosDAL objUsuariosDAL;

        //Metodo constructor
        public UsuariosBL()
        {
            objUsuariosDAL = new UsuariosDAL();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            objUsuariosDAL.usuarioLogin = usuarioLogin;
        }
        //Metodo select de la BD
        public DataTable Select(string login, string contraseña)
        {
            return objUsuariosDAL.Select(login, contraseña);
        }

        //Metodo select de la BD

        public DataTable SelectUsuario(string login)
        {
            return objUsuariosDAL.SelectUsuario(login);
        }

        //Metodo select de la BD

        public DataTable SelectAll()
        {
            return objUsuariosDAL.SelectAll();
        }

        //Metodo select de la BD

        public DataTable Select_ID_Login()
        {
            return objUsuariosDAL.Select_ID_Login();
        }

        //Metodo Insert de la BD
        public int Insert(UsuarioDL objUsuariosDL)
        {
            return objUsuariosDAL.Insert(objUsuariosDL);
        }

        //Metodo Delete de la BD
        public int Delete(UsuarioDL objUsuariosDL)
        {
            return objUsuariosDAL.Delete(objUsuariosDL);
        }

        //Metodo Update de la BD
        public int Update(UsuarioDL objUsuariosDL)
        {
            return objUsuariosDAL.Update(objUsuariosDL);
        }

        //Metodo SelectIDMaximo de la BD

        public int SelectIDMaximo()
        {
            return objUsuariosDAL.SelectIDMaximo();
        }

        /// <summary>
        /// Writes the same field as setUsuarioLogin, so the two setters overwrite each other.
        /// </summary>
        public void setContextInfo(String info)
        {
            objUsuariosDAL.usuarioLogin = info;
        }

        /// <summary>
        /// Reads the context info from the DAL, not the value stored by setContextInfo.
        /// </summary>
        public String getContextInfo()
        {
            return objUsuariosDAL.getContextInfo();
        }
    }
}
