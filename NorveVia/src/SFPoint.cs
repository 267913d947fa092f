using System.Runtime.Serialization;

namespace NorveVia
{
    /// <summary>
    /// Punto de un dibujo CAD (X, Y, Z). Es un tipo valor: copiarlo da un punto independiente.
    /// </summary>
    [DataContract]
    public struct SFPoint
    {
        [DataMember]
        public float X;
        [DataMember]
        public float Y;
        [DataMember]
        public float Z;

        public SFPoint(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
