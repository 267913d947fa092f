/*
 * Builds a "~D" decomposition line: a parent code followed by numbered child entries, each made by
 * RegTipoTipoDescomposicion_1 with the same parent index. The one-argument constructor leaves the
 * -1 sentinel, which gives a "TOTAL##" parent and bare two-digit child codes. Parent 3 with two
 * children gives "~D|03#|301\1\1\302\1\1\|". No parent with two children gives
 * "~D|TOTAL##|01\1\1\02\1\1\|".
 */
using System;
using System.Collections.Generic;

namespace NorveVia.Presto
{
    public class RegTipoTipoDescomposicion
    {
        /// <summary>
        /// -1 marks the line as having no parent.
        /// </summary>
        private int _indicePadre = -1;
        private int _numeroHijos;
        private List<RegTipoTipoDescomposicion_1> _RegTipoTipoDescomposicion_1;
        
        private const String _ComienzoLinea_01 = "~D";
        public RegTipoTipoDescomposicion(int pIndicePadre, int pNumeroHijos)
        {
            _indicePadre = pIndicePadre;
            _numeroHijos = pNumeroHijos;
            _RegTipoTipoDescomposicion_1 = new List<RegTipoTipoDescomposicion_1>();
            // Children are numbered from 1 to pNumeroHijos. A count of zero or less adds none, and
            // parent 3 then yields "~D|03#||".
            for (int i = 1; i < _numeroHijos + 1; i++)
            {
                _RegTipoTipoDescomposicion_1.Add(new RegTipoTipoDescomposicion_1(_indicePadre,i));
            }
        }
        public RegTipoTipoDescomposicion(int pNumeroHijos)
        {
            _numeroHijos = pNumeroHijos;
            _RegTipoTipoDescomposicion_1 = new List<RegTipoTipoDescomposicion_1>();
            for (int i = 1; i < _numeroHijos + 1; i++)
            {
                _RegTipoTipoDescomposicion_1.Add(new RegTipoTipoDescomposicion_1(i));
            }
        }

        public String ComienzoLinea_01
        {
            get { return _ComienzoLinea_01; }
        }

        public String CODIGO_PADRE_02
        {
            get 
            { 
                String _CODIGO_PADRE_02 = String.Empty;
                if (_indicePadre.Equals(-1))
                {
                    _CODIGO_PADRE_02 = "TOTAL##";
                }
                else
                {
                    // Passing -1 to the two-argument constructor also gives "TOTAL##", because
                    // only the value is tested.
                    _CODIGO_PADRE_02 = String.Format("{0}#", _indicePadre.ToString("00"));        
                }
                return _CODIGO_PADRE_02;
            }
        }

        /// <summary>
        /// Joins each child's text in list order. Every child already ends with a backslash, so no
        /// separator is added here.
        /// </summary>
        private String _CADENA_HIJOS_03
        {
            get
            {
                String _CADENAHIJOS = String.Empty;
                _RegTipoTipoDescomposicion_1.ForEach
                (
                    delegate(RegTipoTipoDescomposicion_1 itemHijo)
                    {
                        _CADENAHIJOS += itemHijo.ToString();
                    }
                );
                return _CADENAHIJOS;
            }
        }
        public override string ToString()
        {
            if (_RegTipoTipoDescomposicion_1 == null)
            { return ""; }
            String _CADENA_TIPOAGRUPACION = _CADENA_HIJOS_03 + "|";
            return ComienzoLinea_01 + "|" + CODIGO_PADRE_02 + "|" + _CADENA_TIPOAGRUPACION;
        }
    }

}
