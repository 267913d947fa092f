/*
 * Holds one project: an id, a description, a date and five integer amounts. Each amount is stored
 * on its own as given, so Total, Subtotal and Imprevisto are not computed here from each other or
 * from PorcentajeImprevisto. Fecha defaults to DateTime.MinValue until set.
 */
using System;

namespace NorveVia
{
    public class ProyectosDL
    {
        #region Atributos
        int _idProyecto;
        string _descripcion;
        DateTime _fecha;
        int _ajustePrevio;
        /// <summary>
        /// These amounts are int, so they hold whole numbers only, and any fractional part must be
        /// dropped or rounded before assignment.
        /// </summary>
        int _subtotal;
        int _porcentajeImprevisto;
        int _imprevisto;
        int _total;
        #endregion

        #region Setters & Getters
        public int IDProyecto
        {
            get { return _idProyecto; }
            set { _idProyecto = value; }
        }

        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }

        public DateTime Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        public int AjustePrevio
        {
            get { return _ajustePrevio; }
            set { _ajustePrevio = value; }
        }

        public int Subtotal
        {
            get { return _subtotal; }
            set { _subtotal = value; }
        }

        public int PorcentajeImprevisto
        {
            get { return _porcentajeImprevisto; }
            set { _porcentajeImprevisto = value; }
        }

        public int Imprevisto
        {
            get { return _imprevisto; }
            set { _imprevisto = value; }
        }

        public int Total
        {
            get { return _total; }
            set { _total = value; }
        }
        #endregion
    }
}
