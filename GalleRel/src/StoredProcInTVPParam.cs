using System.Data;

namespace GalleRel
{
    /// <summary>
    /// Parámetro de procedimiento almacenado que también puede llevar una tabla (SqlDbType.Structured).
    /// </summary>
    public class StoredProcInTVPParam : StoredProcParam
    {
        public DataTable Values { get { return _value as DataTable; } }

        public StoredProcInTVPParam(string name, SqlDbType type, object value)
        {
            _name = name;
            _type = type;
            _value = value;
        }
    }
}
