/*
 * Holds two strings, an integer named calculoDinamico, a parameter string that starts empty and an
 * optional value that starts as null. TieneValor is true once that value has been set.
 */
namespace GalleRel
{
    public class ListaStringString
    {
        public string string1;
        public string string2;
        public string parametros;
        public int calculoDinamico;
        public object valor;

        public ListaStringString(string pstring1, string pstring2, int pcalculoDinamico)
        {
            this.string1 = pstring1;
            this.string2 = pstring2;
            this.calculoDinamico = pcalculoDinamico;
            this.parametros = "";
            this.valor = null;
        }

        public bool TieneValor()
        {
            return valor != null;
        }
    }
}
