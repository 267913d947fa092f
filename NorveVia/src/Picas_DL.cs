/*
 * Holds one record of an integer id, eight decimal values exposed as X, Y, H, N, L, KR, KP and KC,
 * and the Designacion, Geometria and ModificadoPor strings. Every property reads and writes its
 * field directly with no range or consistency check. The decimals start at zero and the strings at
 * null until assigned.
 */
namespace NorveVia
{
    public class Picas_DL
    {
        #region Atributos
        int _id;
        /// <summary>
        /// decimal keeps these values exact in base ten, so a value such as 0.1 is stored without
        /// binary rounding.
        /// </summary>
        decimal _x;
        decimal _y;
        decimal _h;
        decimal _n;
        decimal _l;
        decimal _kr;
        decimal _kp;
        decimal _kc;
        string _designacion;
        string _geometria;
        string _modificadoPor;
        #endregion

        #region Setters & Getters
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public decimal X
        {
            get { return _x; }
            set { _x = value; }
        }

        public decimal Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public decimal H
        {
            get { return _h; }
            set { _h = value; }
        }

        public decimal N
        {
            get { return _n; }
            set { _n = value; }
        }

        public decimal L
        {
            get { return _l; }
            set { _l = value; }
        }

        public decimal KR
        {
            get { return _kr; }
            set { _kr = value; }
        }

        public decimal KP
        {
            get { return _kp; }
            set { _kp = value; }
        }

        public decimal KC
        {
            get { return _kc; }
            set { _kc = value; }
        }

        public string Designacion
        {
            get { return _designacion; }
            set { _designacion = value; }
        }

        public string Geometria
        {
            get { return _geometria; }
            set { _geometria = value; }
        }

        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion
    }
}
