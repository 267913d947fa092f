/*
 * Builds "~C" concept lines. Each record is either a title, with a two-digit code and a price
 * written as "0", or a detail, with a three-digit code and a price with two decimals. The
 * constructor used decides which. RegTipoConcepto_Total keeps the title behaviour but replaces the
 * code with "TOTAL##". The date and type fields are the same for every record.
 */
using NorveVia.InterfazUsuario;
using ObsaVio;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NorveVia.Presto
{
    public class RegTipoConcepto
    {     
        private int _indice;
        private Enums.GridPresupuestosTipoFilaEnum _tipo;
        private List<cGridPresupuestos> _lstNecesidades;



        private const String _ComienzoLinea_01 = "~C";
        private String _RESUMEN_04 = String.Empty;
        private const String _UNIDAD_03 = "";
        private Decimal _PRECIO_05;
        private DateTime _FECHA_06 = new DateTime(2004, 12, 29);
        private const String _TIPO_07 = "0";

        


        /// <summary>
        /// Leaves the index at 0, so a plain instance gets code "00#". The Total subclass uses this
        /// constructor and overrides the code.
        /// </summary>
        public RegTipoConcepto() 
        {
            _tipo = Enums.GridPresupuestosTipoFilaEnum.Titulo;
        }

        /// <summary>
        /// Stores the description as given, skipping the uppercase conversion and 64-character
        /// limit that the RESUMEN_04 setter applies. The price is fixed at zero, and titles always
        /// print "0".
        /// </summary>
        public RegTipoConcepto(int pIndice, String pDescripcion, List<cGridPresupuestos> plstNecesidades)
        {
            _indice = pIndice;
            _RESUMEN_04 = pDescripcion;
            _PRECIO_05 = 0;
            _tipo = Enums.GridPresupuestosTipoFilaEnum.Titulo;
            _lstNecesidades = plstNecesidades;
        }
        public RegTipoConcepto(int pIndice, String pDescripcion, Decimal pPrecio)
        {
            _indice = pIndice;
            _RESUMEN_04 = pDescripcion;
            _PRECIO_05 = pPrecio;
            _tipo = Enums.GridPresupuestosTipoFilaEnum.Detalle;
        }

        public String ComienzoLinea_01
        {
            get { return _ComienzoLinea_01; }
        }
        public virtual String CODIGO_02
        {
            get { 
                if (_tipo == Enums.GridPresupuestosTipoFilaEnum.Titulo )
                {
                    // Title index 4 gives "04#"; detail index 12 gives "012#".
                    return String.Format("{0}#", _indice.ToString("00"));           
                }
                else
                {
                    return String.Format("{0}#", _indice.ToString("000"));
                }
            }
        }
        public String RESUMEN_04
        {
            get { return _RESUMEN_04; }
            set
            {
                // A null value throws here. Text longer than 64 characters after uppercasing keeps
                // only its first 64 characters.
                _RESUMEN_04 = value.ToUpper();
                if (_RESUMEN_04.Length > 64)
                {
                    _RESUMEN_04 = _RESUMEN_04.Substring(0, 64);
                }
            }
        }
        public String UNIDAD_03
        {
            get { return _UNIDAD_03; }
        }
        public Decimal PRECIO_05
        {
            get { return _PRECIO_05; }
            set { _PRECIO_05 = value; }
        }
        public virtual String PRECIO_05_Formated
        {
            get 
            {
                String _PRECIO_05_Formated = String.Empty;
                if (_tipo == Enums.GridPresupuestosTipoFilaEnum.Titulo)
                {
                    _PRECIO_05_Formated = "0";
                }
                else
                {
                    // Invariant culture always uses a dot as the decimal separator, whatever the
                    // machine's settings, so 1234.5 becomes "1234.50".
                    _PRECIO_05_Formated = _PRECIO_05.ToString("0.00", CultureInfo.InvariantCulture);
                }
                return _PRECIO_05_Formated; 
            }
        }

        public DateTime FECHA_06
        {
            get { return _FECHA_06; }
        }
        public String FECHA_06_Formated
        {
            // Written as a two-digit day, month and year with no separators.
            get { return FECHA_06.ToString("ddMMyy"); }
        }
        public String TIPO_07
        {
            get { return _TIPO_07; }
        }
        public override string ToString()
        {
            // The unit field comes before the summary and is always empty, so each line has two
            // bars between code and summary. Detail 12 with summary "ARENA" and price 3.5 starts
            // "~C|012#||ARENA|3.50|".
            return ComienzoLinea_01 + "|" + CODIGO_02 + "|" + UNIDAD_03 + "|" + RESUMEN_04 + "|"
                    + PRECIO_05_Formated + "|" + FECHA_06_Formated + "|" + TIPO_07 + "|";
        }
    }
    public class RegTipoConcepto_Total : RegTipoConcepto
    {
        public RegTipoConcepto_Total():base(){}  
        public override string CODIGO_02
        {
            get { return "TOTAL##"; }
        }
    }
}
