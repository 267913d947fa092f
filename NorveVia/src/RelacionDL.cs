/*
 * Holds one relation: its id and name, the target entity as both an id and a name, the relation
 * type as both an id and a name, and who modified it. Each id and its name are stored separately,
 * so nothing here keeps them consistent with each other.
 */
namespace NorveVia
{
    public class RelacionDL
    {
        #region Atributos
        int _id;
        string _nombre;
        int _id_entidad_objetivo;
        string _entidad_objetivo;
        int _id_tipo_relacion;
        string _tipo_relacion;
        string _usuario;
        #endregion

        #region Setters & Getters
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int ID_Entidad_Objetivo
        {
            get { return _id_entidad_objetivo; }
            set { _id_entidad_objetivo = value; }
        }

        public string Entidad_Objetivo
        {
            get { return _entidad_objetivo; }
            set { _entidad_objetivo = value; }
        }

        public int ID_Tipo_Relacion
        {
            get { return _id_tipo_relacion; }
            set { _id_tipo_relacion = value; }
        }

        public string Tipo_Relacion
        {
            get { return _tipo_relacion; }
            set { _tipo_relacion = value; }
        }

        /// <summary>
        /// Backed by the field _usuario, despite the property's name.
        /// </summary>
        public string ModificadoPor
        {
            get { return _usuario; }
            set { _usuario = value; }
        }
        #endregion
    }
}
