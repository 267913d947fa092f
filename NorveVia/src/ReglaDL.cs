/*
 * Holds one rule tied to a relation by ID_Relacion. It has a description, Activo and NegarRegla
 * flags, who modified it, and its lists of Regla_CondicionDL conditions and Regla_ResultadoDL
 * results. The class only stores these; how conditions combine and what NegarRegla changes is
 * decided by the code that reads them.
 */
using System.Collections.Generic;

namespace NorveVia
{
    public class ReglaDL
    {
        #region Atributos
        int _ID;
       
        int _ID_Relacion;
        string _Descripcion;
        bool _Activo;
        string _ModificadoPor;
        /// <summary>
        /// Both lists stay null until assigned. The setters keep the caller's list itself, so later
        /// changes to that list show through the rule.
        /// </summary>
        List<Regla_CondicionDL> _Condiciones;
        List<Regla_ResultadoDL> _Resultados;
        bool _NegarRegla;
        #endregion

        #region Setters & Getters
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
   
        public int ID_Relacion
        {
            get { return _ID_Relacion; }
            set { _ID_Relacion = value; }
        }

        public string Descripcion
        {
            get { return _Descripcion; }
            set { _Descripcion = value; }
        }

        public bool Activo
        {
            get { return _Activo; }
            set { _Activo = value; }
        }

        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }

        public bool NegarRegla
        {
            get { return _NegarRegla; }
            set { _NegarRegla = value; }
        }

        public List<Regla_CondicionDL> Condiciones
        {
            get { return _Condiciones; }
            set { _Condiciones = value; }
        }

        public List<Regla_ResultadoDL> Resultados
        {
            get { return _Resultados; }
            set { _Resultados = value; }
        }
        #endregion
    }
}
