using System;
using System.Collections.Generic;

namespace NorveVia
{
    /// <summary>
    /// A text node in a tree: ID_TextoPadre points to the parent and NivelCapitulo gives the
    /// chapter depth.
    /// </summary>
    public class TextoDL
    {
        #region Atributos
        int _ID_Texto;
        int _ID_TextoPadre;
        short _NivelCapitulo;
        string _NombreTexto;
        int _OrdenTexto;
        string _MemoTexto;
        string _modificadoPor;
        int _Estado;
        bool _Seleccionado;
        #endregion

        #region Setters & Getters
        public int ID_Texto
        {
            get { return _ID_Texto; }
            set { _ID_Texto = value; }
        }

        public string NombreTexto
        {
            get { return _NombreTexto; }
            set { _NombreTexto = value; }
        }

        public int OrdenTexto
        {
            get { return _OrdenTexto; }
            set { _OrdenTexto = value; }
        }

        public string MemoTexto
        {
            get { return _MemoTexto; }
            set { _MemoTexto = value; }
        }

        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }


        public int ID_TextoPadre
        {
            get { return _ID_TextoPadre; }
            set { _ID_TextoPadre = value; }
        }

        public short NivelCapitulo
        {
            get { return _NivelCapitulo; }
            set { _NivelCapitulo = value; }
        }

        public int Estado
        {
            get { return _Estado; }
            set { _Estado = value; }
        }

        public bool Seleccionado
        {
            get { return _Seleccionado; }
            set { _Seleccionado = value; }
        }

        #endregion
    }

    // Custom comparer used to exclude values.
    public class TextoDLComparer : IEqualityComparer<TextoDL>
    {
        // Texts are equal if their IDs are equal. 
        public bool Equals(TextoDL x, TextoDL y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the texts' IDs are equal.
            return x.ID_Texto == y.ID_Texto;
        }

        // If Equals() returns true for a pair of objects 
        // then GetHashCode() must return the same value for these objects. 
        public int GetHashCode(TextoDL product)
        {
            // A null argument throws NullReferenceException here, even though Equals accepts null.
            return product.ID_Texto.GetHashCode();
        }
    }
}
