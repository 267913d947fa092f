/*
 * Formats one child entry of a "~D" line: its code, then the constant factor and yield, each
 * followed by a backslash, for example "05\1\1\".
 */
using System;

namespace NorveVia.Presto
{
    public class RegTipoTipoDescomposicion_1
    {

        /// <summary>
        /// -1 means no parent; it stays at -1 when the one-argument constructor is used.
        /// </summary>
        private int _indicePadre = -1;
        private int _indice;

        private const String _FACTOR_0302 = "1";
        private const String _RENDIMIENTO_0303 = "1";


        public RegTipoTipoDescomposicion_1(int pIndicePadre,int pIndice)
        {
            _indicePadre = pIndicePadre;
            _indice = pIndice;
        }
        public RegTipoTipoDescomposicion_1(int pIndice)
        {
            _indice = pIndice;
        }
        public String CODIGO_HIJO_0301
        {
            get
            {
                if (_indicePadre.Equals(-1))
                {
                    // Without a parent, only the padded child number is written: child 5 gives
                    // "05", and child 123 gives "123".
                    return String.Format("{0}", _indice.ToString("00"));
                }
                else
                {
                    // With a parent, the child number is padded but the parent number is not:
                    // parent 3, child 12 gives "312", and child 2 gives "302".
                    return String.Format("{0}{1}", _indicePadre.ToString(), _indice.ToString("00"));        
                }
            }
        }

        public String FACTOR_0302
        {
            get { return _FACTOR_0302; }
        }
        public String RENDIMIENTO_0303
        {
            get { return _RENDIMIENTO_0303; }
        }
        public override string ToString()
        {
            return CODIGO_HIJO_0301 + "\\" + FACTOR_0302 + "\\" + RENDIMIENTO_0303 + "\\";
        }
    }
}
