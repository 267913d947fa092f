using System.Collections.Generic;
using NorveVia;

namespace CAD
{
    /// <summary>
    /// Plano de un material colocado en el plano del proyecto: su fichero dxf, el punto de inserción
    /// (nombre y coordenadas) y las conexiones que salen de él hacia otros materiales.
    /// </summary>
    class Elemento
    {
        public int idMaterial;
        public int id_necesidad;
        public int id_necesidadPadre;
        public string materialFileName;
        public string puntoInsercion;
        public SFPoint coordInsercion;
        public float xOffset;
        public List<ConexionMateriales> listConexionMateriales = new List<ConexionMateriales>();

        public Elemento(int idMaterial, string materialFileName, string puntoInsercion, float xOffset)
        {
            this.idMaterial = idMaterial;
            this.materialFileName = materialFileName;
            this.puntoInsercion = puntoInsercion;
            this.xOffset = xOffset;
        }
    }

    /// <summary>
    /// Conexión (tabla conecta_con) de un punto de salida del material origen con el punto de entrada
    /// del material destino, que se identifica por material, necesidad y punto de inserción.
    /// </summary>
    class ConexionMateriales
    {
        public int id_materialDestino;
        public int id_necesidadDestino;
        public string puntoSalida;
        public SFPoint coordPuntoSalida;
        public string puntoEntradaMaterialDestino;
        public SFPoint coordPuntoEntradaMaterialDestino;
        public string puntoInsercionDestino;

        public ConexionMateriales(int idMaterialDestino, int idNecesidadDestino, string puntoSalida, string puntoEntradaMaterialDestino, string puntoInsercionDestino)
        {
            id_materialDestino = idMaterialDestino;
            id_necesidadDestino = idNecesidadDestino;
            this.puntoSalida = puntoSalida;
            this.puntoEntradaMaterialDestino = puntoEntradaMaterialDestino;
            this.puntoInsercionDestino = puntoInsercionDestino;
        }
    }
}
