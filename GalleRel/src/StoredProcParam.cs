/*
 * Holds a stored procedure parameter's name, SqlDbType and value, exposing them through
 * getter-only properties.
 */
using System;
using System.Data;

namespace GalleRel
{
    public class StoredProcParam
    {
        protected string _name;
        protected SqlDbType _type;
        protected object _value;

        public string Name { get { return _name; } }

        public SqlDbType Type { get { return _type; } }

        public object Value { get { return _value; } }

        /// <summary>
        /// Leaves all fields at their defaults, so derived classes must assign the protected fields
        /// themselves.
        /// </summary>
        protected StoredProcParam()
        {

        }

        public StoredProcParam(string name, SqlDbType type, object value)
        {
            _name = name;
            _type = type;
            _value = value;
        }
    }
}
