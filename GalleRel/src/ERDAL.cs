/*
 * Reads the entity catalog and the entities linked to a relation from a SQL database, using
 * GetDataTable from BaseDAL with either plain SQL text or a parameterized SqlCommand. Some methods
 * return the raw DataTable and others map each row into EntidadDL or ERDL objects. Each public
 * method catches any failure and throws a new Exception whose message starts with a method tag
 * followed by the original message. No state is kept between calls, and each method builds its own
 * command. A private helper appends timestamped lines to a daily trace file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.IO;
using NorveVia;

namespace GalleRel
{
    /// <summary>
    /// Data access for the ER table, whose rows pair an ID_Relacion with an ID_Entidad.
    /// </summary>
    public class ERDAL : BaseDAL
    {
        /// <summary>
        /// Returns every ER row with only its two ID columns, with no filter and no ordering.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                String SQL = "select ID_Relacion,ID_Entidad FROM ER";

                DataTable TablaER = GetDataTable(SQL);
                return TablaER;
            }

            catch (Exception ex)
            {
                // The method tag in the message lets callers tell which query failed from the text
                // alone.
                throw new Exception("ER_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Appends one line, prefixed with the current date and time, to a file in a Traza folder
        /// beside the entry assembly, and creates the folder on first use.
        /// </summary>
        private void Traza(String texto)
        {
            String LaCarpeta = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Traza";

            // Verificar que existe un directorio
            if (!Directory.Exists(LaCarpeta))
            {
                Directory.CreateDirectory(LaCarpeta);
            }
            string cadena =DateTime.Now.ToShortDateString()+ " "+ DateTime.Now.ToLongTimeString() + " -> " + texto;
            // The file name carries the date as yyyyMMdd and the writer opens in append mode, so
            // each day gets its own file and earlier lines are kept.
            StreamWriter Log = new StreamWriter(LaCarpeta + "\\Amikit" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true);
            Log.WriteLine(cadena);
            Log.Close();

        }

        /// <summary>
        /// Returns the entities linked to objERDL.ID_Relacion, with each entity's name joined from
        /// Entidades and rows sorted by entity ID; ObtenerEntidadesAsociadas runs the same query
        /// but returns typed objects.
        /// </summary>
        public DataTable Select(ERDL objERDL)
        {
            try
            {
                String SQL = @"select er.id_relacion, er.id_entidad, e.entidad from er 
                                    inner join entidades e on e.Id_entidad = er.id_entidad
                                    where id_relacion = @idRelacion order by e.id_entidad";

                SqlCommand SelectCommand = new SqlCommand();
                SelectCommand.CommandType = CommandType.Text;
                SelectCommand.CommandText = SQL;
                // Only ID_Relacion is read from objERDL, and sending it as an Int parameter keeps
                // the value out of the SQL text.
                SelectCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = objERDL.ID_Relacion;

                DataTable TablaER = GetDataTable(SelectCommand);
                return TablaER;
            }

            catch (Exception ex)
            {
                throw new Exception("ER_DAL.Select: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Loads the whole Entidades table as EntidadDL objects; a null or empty table yields an
        /// empty list, not null.
        /// </summary>
        public List<EntidadDL> ObtenerEntidades()
        {
            List<EntidadDL> listaEntidades = new List<EntidadDL>();
            String SQL = "SELECT ID_Entidad, Entidad FROM Entidades";

            try
            {
                //Recojo datos de la base de datos
                DataTable tablaEntidades = GetDataTable(SQL);

                //creo los objetos de negocio.
                if (tablaEntidades == null || tablaEntidades.Rows.Count.Equals(0))
                {
                    return listaEntidades;
                }

                foreach (DataRow fila in tablaEntidades.Rows)
                {
                    EntidadDL entidadDL = new EntidadDL();
                    // The ID passes through its string form and Convert.ToInt32, so a value that
                    // is not an integer throws and is rewrapped by the catch below.
                    entidadDL.IDEntidad = Convert.ToInt32(fila["ID_Entidad"].ToString());
                    entidadDL.Nombre = fila["Entidad"].ToString();

                    listaEntidades.Add(entidadDL);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ER_DAL.ObtenerEntidades: " + ex.Message, new Exception());
            }

            return listaEntidades;
        }

        /// <summary>
        /// Typed form of Select: one ERDL per link of the given relation, holding both IDs and the
        /// entity name, in entity ID order, or an empty list when nothing matches.
        /// </summary>
        public List<ERDL> ObtenerEntidadesAsociadas(int id_relacion)
        {
            List<ERDL> listaEntidadesAsociadas = new List<ERDL>();
            String SQL = "SELECT er.ID_Relacion, er.ID_Entidad, e.Entidad FROM ER er INNER JOIN Entidades e ON e.ID_Entidad = er.ID_Entidad WHERE ID_Relacion = @idRelacion ORDER BY e.ID_Entidad";

            try
            {
                SqlCommand SelectCommand = new SqlCommand();
                SelectCommand.CommandType = CommandType.Text;
                SelectCommand.CommandText = SQL;
                SelectCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = id_relacion;

                //Recojo datos de la base de datos
                DataTable tablaEntidadesAsociadas = GetDataTable(SelectCommand);

                //creo los objetos de negocio.
                if (tablaEntidadesAsociadas == null || tablaEntidadesAsociadas.Rows.Count.Equals(0))
                {
                    return listaEntidadesAsociadas;
                }

                foreach (DataRow fila in tablaEntidadesAsociadas.Rows)
                {
                    ERDL erDL = new ERDL();
                    erDL.ID_Relacion = Convert.ToInt32(fila["ID_Relacion"].ToString());
                    erDL.ID_Entidad = Convert.ToInt32(fila["ID_Entidad"].ToString());
                    erDL.Entidad = fila["Entidad"].ToString();

                    listaEntidadesAsociadas.Add(erDL);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ER_DAL.ObtenerEntidadesAsociadas: " + ex.Message, new Exception());
            }

            return listaEntidadesAsociadas;
        }

        /// <summary>
        /// Returns the entities placed before a target position, where position is ordered by group
        /// first and then by order within the group.
        /// </summary>
        public List<EntidadDL> ObtenerEntidadesMenores(int id_grupo_entidad_objetivo, int orden_entidad_objetivo)
        {
            List<EntidadDL> listaEntidadesMenores = new List<EntidadDL>();
            // AND binds tighter than OR, so this reads group < @idGrupo OR (group = @idGrupo AND
            // order < @orden); for group 2 and order 3 it returns every entity in a lower group
            // plus those in group 2 with order below 3.
            String SQL = "SELECT ID_Entidad, Entidad FROM Entidades WHERE ID_GrupoEntidad < @idGrupo OR ID_GrupoEntidad = @idGrupo AND OrdenEntidad < @orden";

            try
            {
                SqlCommand SelectCommand = new SqlCommand();
                SelectCommand.CommandType = CommandType.Text;
                SelectCommand.CommandText = SQL;
                SelectCommand.Parameters.Add("@idGrupo", SqlDbType.Int).Value = id_grupo_entidad_objetivo;
                SelectCommand.Parameters.Add("@orden", SqlDbType.Int).Value = orden_entidad_objetivo;

                //Recojo datos de la base de datos
                DataTable tablaEntidadesMenores = GetDataTable(SelectCommand);

                //Creo los objetos de negocio.
                if (tablaEntidadesMenores == null || tablaEntidadesMenores.Rows.Count.Equals(0))
                {
                    return listaEntidadesMenores;
                }

                foreach (DataRow fila in tablaEntidadesMenores.Rows)
                {
                    EntidadDL entidadDL = new EntidadDL();
                    entidadDL.IDEntidad = Convert.ToInt32(fila["ID_Entidad"].ToString());
                    entidadDL.Nombre = fila["Entidad"].ToString();

                    listaEntidadesMenores.Add(entidadDL);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ER_DAL.ObtenerEntidadesMenores: " + ex.Message, new Exception());
            }

            // Reached after the loop fills the list; an empty result already returned the same
            // empty list above.
            return listaEntidadesMenores;
        }
    }
}
