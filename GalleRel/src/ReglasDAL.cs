/*
 * Reads and writes the rule tables Reglas, Reglas_Condiciones and Reglas_Resultados through
 * helpers inherited from BaseDAL. It also collects, for one entity, material, need, function or
 * other item, the rows in other tables that refer to it. Most query methods build a text
 * SqlCommand, bind typed parameters, run it through GetDataTable, GetDataSet, ExecuteScalar or
 * ExecuteNoneQuery, and rethrow any failure as an Exception whose message starts with the class
 * and method name. Multi-statement lookups return a DataSet whose tables are renamed by position
 * after the fetch. ObtenerValoresQueCumplenLaRegla loads one active rule through
 * Convert_DT_Reglas, folds its conditions into one aliased LEFT JOIN per condition group, and
 * returns that SELECT text without running it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using NorveVia;

namespace GalleRel
{
    /// <summary>
    /// Has no fields of its own: each method creates its own SqlCommand. Only ImporteMaterial
    /// touches the inherited connection directly.
    /// </summary>
    public class ReglasDAL : BaseDAL
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReglasDAL()
        {
        }

        /// <summary>
        /// Computes the next id for Reglas as the current maximum plus one, for callers that insert
        /// with an explicit id. For example, existing ids 1, 2 and 41 give 42, and an empty table
        /// gives 1 through the CASE branch.
        /// </summary>
        public int SelectReglasNextID()
        {
            // The same try/rethrow shape is used by almost every method below, so a caller sees
            // one Exception type with a method-name prefix.
            try
            {
                // Create Instance of Connection and Command Object
                string strSQL = "select case when max(id) is null then '1' else max(id) + 1 end from reglas";                
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                // The unboxing cast requires the scalar to come back as an Int32. With an int id
                // column, the CASE converts its '1' literal to int, so both branches yield int.
                int nextID = (int)ExecuteScalar(myCommand);
                return nextID;
            }
            catch (Exception ex)
            {
                // Only the message text of the caught exception is kept. The inner exception
                // passed here is a new, empty Exception, so the original type and stack trace are
                // not attached.
                throw new Exception("Reglas_DAL.SelectReglasNextID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Same max-plus-one rule as SelectReglasNextID, applied to reglas_condiciones. An empty
        /// table gives 1. InsertarParametros expects an id of this kind, because it does not
        /// generate one.
        /// </summary>
        public int SelectReglasCondicionesNextID()
        {
            try
            {
                // Create Instance of Connection and Command Object
                string strSQL = "select case when max(id) is null then '1' else max(id) + 1 end from reglas_condiciones";
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                int nextID = (int)ExecuteScalar(myCommand);
                return nextID;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectReglasCondicionesNextID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Same max-plus-one rule applied to reglas_resultados, used when a result row is inserted
        /// with an explicit id.
        /// </summary>
        public int SelectReglasResultadosNextID()
        {
            try
            {
                string strSQL = "select case when max(id) is null then '1' else max(id) + 1 end from reglas_resultados";
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                int nextID = (int)ExecuteScalar(myCommand);
                return nextID;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectReglasResultadosNextID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Devuelve la lista de las reglas de una relación
        /// </summary>
        /// <returns></returns>
        public DataTable SelectReglas(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Rows come back ordered by id, so rules appear in creation order as far as ids
                // grow. An unknown relation id yields an empty table, not an error.
                string strSQL = "select ID,ID_RELACION,DESCRIPCION,ACTIVO,NEGARREGLA,MODIFICADOPOR from reglas where id_relacion = @idRelacion order by id";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglas = GetDataTable(myCommand);
                return dtReglas;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectReglas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Gathers every place that refers to one entity: relations linked to it through ER,
        /// relations of type 1 to 4 whose target is the entity, its Valores rows, its Rangos with
        /// joined function and error names, and functions that take it as any of Param1 to Param33.
        /// </summary>
        public DataSet BuscarEntidadEnTablas(string id_entidad)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Five SELECT statements run in one batch. Their order fixes the table positions
                // that are renamed below, so reordering or adding a statement means renumbering
                // those names.
                string strSQL = @"SELECT ER.ID_Relacion, dbo.Relaciones.Nombre AS Relacion, dbo.Entidades.ID_Entidad, dbo.Entidades.Entidad
                FROM ER INNER JOIN
                Relaciones ON dbo.Relaciones.ID = dbo.ER.ID_Relacion 
                INNER JOIN Entidades ON dbo.ER.ID_Entidad = dbo.Entidades.ID_Entidad
                WHERE dbo.ER.ID_Entidad = @id;
                SELECT * FROM Relaciones WHERE ID_Tipo_Relacion IN (1,2,3,4) and ID_Entidad_Objetivo = @id;
                select * from Valores where ID_EntidadValor=@id;
                select r.ID,r.ID_Entidad,r.ValorMin, r.ValorMax,r.ID_Error,e.Error,r.ID_Funcion,f.Funcion,r.ModificadoPor from Rangos r left join Funciones f on r.ID_Funcion=f.ID left join Errores e on r.ID_Error=e.ID where ID_Entidad=@id;
                select ID, Funcion, Comentario, ModificadoPor, VisibleReglas, ParametrosNoFijos from Funciones where 
                (Param1=@id or Param2=@id or Param2=@id or Param3=@id or Param4=@id or Param5=@id or Param6=@id or Param7=@id or Param8=@id or Param9=@id or Param10=@id or 
                Param11=@id or Param12=@id or Param13=@id or Param14=@id or Param15=@id or Param16=@id or Param17=@id or Param18=@id or Param19=@id or Param20=@id or 
                Param21=@id or Param22=@id or Param23=@id or Param24=@id or Param25=@id or Param26=@id or Param27=@id or Param28=@id or Param29=@id or Param30=@id or 
                Param31=@id or Param32=@id or Param33=@id);";
                
                myCommand.CommandText = strSQL;
                // The entity id is bound once as varchar, and every @id reference in the batch,
                // including all the ParamN comparisons, uses this same value.
                myCommand.Parameters.Add("@id", SqlDbType.VarChar).Value = id_entidad;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                // The guard only checks that at least one table came back. The positional renames
                // below assume the batch returned all five result sets.
                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "AsociadaARelaciones";
                    dtSelectResult.Tables[1].TableName = "Relaciones";
                    dtSelectResult.Tables[2].TableName = "Valores";
                    dtSelectResult.Tables[3].TableName = "Rangos";
                    dtSelectResult.Tables[4].TableName = "Funciones";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarEntidadEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Gathers everything that references one material. That covers relations of type 7, 8, 10
        /// or 11 targeting it, schemas, drawings, linked Presto texts with their names, elements,
        /// characteristics, general properties, non-substitutable rows with their need name, needs
        /// covered, and ground-connection rows.
        /// </summary>
        public DataSet BuscarMaterialEnTablas(string id_material)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"SELECT * FROM Relaciones WHERE ID_Tipo_Relacion IN (7,8,10,11) and ID_Entidad_Objetivo = @id_material;
select * from EsquemasMateriales where ID_Material=@id_material;
select * from Planos where ID_Material=@id_material;
select tpm.*, tp.Nombre from TextoPrestoMateriales tpm inner join TextoPresto tp on tpm.ID_Texto=tp.ID_Texto where ID_Material=@id_material;
select * from Elementos where ID_Material=@id_material;
select mc.ID_Caracteristica, c.Nombre Caracteristica, mc.ID_Material, c.ModificadoPor from MaterialesCaracteristicas mc inner join Caracteristicas c on mc.ID_Caracteristica=c.ID_Caracteristica where ID_Material=@id_material;
select pg.ID_PropiedadGeneral,pg.Nombre, p.ID_Elemento, p.ID_Material, p.ValorPropiedad, p.ValorNumericoPropiedad from Propiedades p inner join PropiedadesGenerales pg on p.ID_PropiedadGeneral=pg.ID_PropiedadGeneral where ID_Material=@id_material;
select mn.ID_MaterialesNoSustituibles,mn.ID_Material,mn.Id_MaterialEdificio,mn.ID_Necesidad, n.Nombre Necesidad,mn.TipoCentro,mn.NumTrafos,mn.Id_Linea,mn.TipoAparamenta,mn.ID_Familia,mn.NoSustituible,mn.NoBorrar,mn.Añadir,mn.ModificadoPor
from MaterialesNoSustituibles mn left join Necesidades n on n.ID_Necesidad=mn.ID_Necesidad where ID_Material=@id_material;
select mn.ID_Necesidad, n.Nombre Necesidad, mn.ID_Material, mn.OrdenMaterial, mn.Cubierto from MaterialesNecesidades mn inner join Necesidades n on n.ID_Necesidad=mn.ID_Necesidad where ID_Material=@id_material;
Select * from MaterialConexionATierra where ID_Material=@id_material";
                
                myCommand.CommandText = strSQL;
                // The string id is bound to an Int parameter, so SqlClient converts it when the
                // command runs. A non-numeric string therefore fails at execution and surfaces
                // through the catch below.
                myCommand.Parameters.Add("@id_material", SqlDbType.Int).Value = id_material;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Relaciones";
                    dtSelectResult.Tables[1].TableName = "EsquemasMateriales";
                    dtSelectResult.Tables[2].TableName = "Planos";
                    dtSelectResult.Tables[3].TableName = "TextoPrestoMateriales";
                    dtSelectResult.Tables[4].TableName = "Elementos";
                    dtSelectResult.Tables[5].TableName = "MaterialesCaracteristicas";
                    dtSelectResult.Tables[6].TableName = "Propiedades";
                    // Position 7 holds the MaterialesNoSustituibles rows. It gets the name
                    // ValidacionMateriales, the same name the need and family lookups give their
                    // MaterialesNoSustituibles results, so consumers can treat all three alike.
                    dtSelectResult.Tables[7].TableName = "ValidacionMateriales";
                    dtSelectResult.Tables[8].TableName = "MaterialesNecesidades";
                    dtSelectResult.Tables[9].TableName = "MaterialConexionATierra";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarMaterialEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Gathers what references one need: relations of type 5 or 6 targeting it, transformer
        /// positions, incompatibilities, non-substitutable rows and need-material links. The
        /// material-side selects join Materiales to show the material name, mirroring the material
        /// lookup, which joins Necesidades.
        /// </summary>
        public DataSet BuscarNecesidadEnTablas(string id_necesidad)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // The MaterialesNoSustituibles select left-joins Materiales, so its rows survive
                // even when the material id has no match. The MaterialesNecesidades select uses an
                // inner join and drops such rows.
                string strSQL = @"SELECT * FROM Relaciones WHERE ID_Tipo_Relacion IN (5,6) and ID_Entidad_Objetivo = @id_necesidad;
                select * from PosicionTrafoCbt where ID_Necesidad=@id_necesidad;
                select * from NecesidadesIncompatibles where ID_Necesidad=@id_necesidad;
                select mn.ID_MaterialesNoSustituibles,mn.ID_Material,mn.Id_MaterialEdificio,mn.ID_Necesidad, n.Nombre Necesidad,mn.TipoCentro,mn.NumTrafos,mn.Id_Linea,mn.TipoAparamenta,mn.ID_Familia,mn.NoSustituible,mn.NoBorrar,mn.Añadir,mn.ModificadoPor
                from MaterialesNoSustituibles mn left join Materiales n on n.ID_Material=mn.ID_Material where ID_Necesidad=@id_necesidad;
                select mn.ID_Necesidad, n.Nombre Material, mn.ID_Material, mn.OrdenMaterial, mn.Cubierto from MaterialesNecesidades mn inner join Materiales n on n.ID_Material=mn.ID_Material where ID_Necesidad=@id_necesidad";
               
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@id_necesidad", SqlDbType.Int).Value = id_necesidad;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                // Five statements give five tables. Position 3 is named ValidacionMateriales,
                // matching the naming used in BuscarMaterialEnTablas.
                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Relaciones";
                    dtSelectResult.Tables[1].TableName = "PosicionTrafoCbt";
                    dtSelectResult.Tables[2].TableName = "NecesidadesIncompatibles";
                    dtSelectResult.Tables[3].TableName = "ValidacionMateriales";
                    dtSelectResult.Tables[4].TableName = "MaterialesNecesidades";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarNecesidadEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lists the needs that belong to one need group as a single-table DataSet named
        /// Necesidades.
        /// </summary>
        public DataSet BuscarGrupoNecesidadEnTablas(string id_gruponecesidades)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select * from Necesidades where Id_GrupoNecesidades=@id_gruponecesidades";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@Id_GrupoNecesidades", SqlDbType.Int).Value = id_gruponecesidades;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Necesidades";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarGrupoNecesidadEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lists the Rangos rows that use one function, so a caller can see where that function is
        /// referenced before changing it.
        /// </summary>
        public DataSet BuscarFuncionEnTablas(string id_funcion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select * from Rangos where Id_Funcion=@id_funcion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@Id_Funcion", SqlDbType.Int).Value = id_funcion;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Rangos";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarFuncionEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lists the elements of one characteristic and the materials linked to it through
        /// MaterialesCaracteristicas. The material name is exposed under the column alias Material.
        /// </summary>
        public DataSet BuscarCaracteristicaEnTablas(string id_caracteristica)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select * from Elementos where ID_Caracteristica=@id_caracteristica;
                select mc.ID_Caracteristica, c.Nombre Material, mc.ID_Material, c.ModificadoPor from MaterialesCaracteristicas mc inner join Materiales c 
                on mc.ID_Material=c.ID_Material where ID_Caracteristica=@id_caracteristica";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@ID_Caracteristica", SqlDbType.Int).Value = id_caracteristica;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Elementos";
                    dtSelectResult.Tables[1].TableName = "MaterialesCaracteristicas";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarCaracteristicaEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the materials of one family and the MaterialesNoSustituibles rows tagged with
        /// it. The inner join with Familias means materials are listed only while the family row
        /// itself exists.
        /// </summary>
        public DataSet BuscarFamiliaEnTablas(string id_familia)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select m.* from Materiales m INNER JOIN Familias f ON m.ID_Familia = f.ID_Familia where m.ID_Familia=@ID_Familia;
                select mn.ID_MaterialesNoSustituibles,mn.ID_Material,mn.Id_MaterialEdificio,mn.ID_Necesidad,mn.TipoCentro,mn.NumTrafos,mn.Id_Linea,mn.TipoAparamenta,mn.ID_Familia,mn.NoSustituible,mn.NoBorrar,mn.Añadir,mn.ModificadoPor
                from MaterialesNoSustituibles mn left join Familias n on n.Id_Familia=mn.ID_Familia where mn.ID_Familia=@ID_Familia";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@ID_Familia", SqlDbType.Int).Value = id_familia;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Materiales";
                    dtSelectResult.Tables[1].TableName = "ValidacionMateriales";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarFamiliaEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lists the Propiedades rows attached to one element.
        /// </summary>
        public DataSet BuscarElementoEnTablas(string id_elemento)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select * from Propiedades where ID_Elemento=@id_elemento";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@ID_Elemento", SqlDbType.Int).Value = id_elemento;
                
                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Propiedades";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarElementoEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Takes an EsquemasMateriales row id and returns every material whose Esquema text equals
        /// that row's Esquema. Materials sharing the same schema name all appear, not only the
        /// material that owns the row.
        /// </summary>
        public DataSet BuscarEsquemaEnTablas(string esquema)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select m.* from Materiales m INNER JOIN EsquemasMateriales f ON m.Esquema = f.Esquema where f.ID=@Esquema";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@Esquema", SqlDbType.VarChar).Value = esquema;

                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Materiales";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarEsquemaEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Takes a Planos row id and returns every material whose Plano column equals that
        /// drawing's Nombre. The match is by name, so the result can include materials other than
        /// the drawing's own.
        /// </summary>
        public DataSet BuscarPlanoEnTablas(string plano)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"select m.* from Materiales m INNER JOIN Planos p ON m.Plano = p.Nombre where p.ID=@Plano";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@Plano", SqlDbType.VarChar).Value = plano;

                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Materiales";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarPlanoEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the relations of type 9 whose target is the text, plus the DocumentoTexto rows
        /// for that text id, as two named tables.
        /// </summary>
        public DataSet BuscarTextoEnTablas(string id_texto)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = @"SELECT * FROM Relaciones WHERE ID_Tipo_Relacion IN (9) and ID_Entidad_Objetivo = @id_texto;
                select * from DocumentoTexto where ID_Texto=@ID_Texto";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@ID_Texto", SqlDbType.Int).Value = id_texto;

                DataSet dtSelectResult = GetDataSet(myCommand);

                if (dtSelectResult != null && dtSelectResult.Tables.Count > 0)
                {
                    dtSelectResult.Tables[0].TableName = "Relaciones";
                    dtSelectResult.Tables[1].TableName = "DocumentoTexto";
                }
                return dtSelectResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.BuscarTextoEnTablas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Devuelve una tabla con las condiciones de las reglas de una relación.
        /// </summary>
        /// <param name="idRelacion"></param>
        /// <returns></returns>
        public DataTable SelectCondicionesRegla(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // ID_Valor is read through a different table depending on which key the condition
                // sets. With an entity it is a Valores id, with a material a need (m_n), with a
                // need a material (n_m), with a characteristic an element, and with a group a need
                // of that group. DESCRIPCION takes the first non-null of n_m, m_n, gn_n, element
                // text, family name and value description. For example, ID_Material 7 with
                // ID_Valor 3 describes need 3. Numeric columns are cast to float.
                string strSQL = @"SELECT rc.ID, rc.ID_REGLA, rc.ID_ENTIDAD as ID_ENTIDAD, e.Entidad as ENTIDAD, rc.ID_Material AS ID_MATERIAL, m.Nombre AS MATERIAL 
,rc.ID_FUNCION as ID_FUNCION, F.funcion as FUNCION,  rc.Parametros as PARAMETROS, n.ID_Necesidad as ID_NECESIDAD, n.Nombre as NECESIDAD, 
rc.ID_Familia AS ID_FAMILIA, fa.Nombre AS FAMILIA, rc.ID_Caracteristica AS ID_CARACTERISTICA, c.Nombre AS CARACTERISTICA, 
gn.ID_GrupoNecesidades AS ID_GRUPONECES, gn.Nombre AS GRUPONECES, rc.OPERANDO, rc.ID_VALOR as ID_VALOR, v.VALOR,
(cast(v.VALORNUMERICO as float)) as VALORNUMERICO, 
coalesce(n_m.Nombre, m_n.Nombre, gn_n.Nombre, Elementos.ValTXTCaracteristica, fa.Nombre, v.DESCRIPCION) DESCRIPCION, 
rc.ValorTexto as VALORTEXTO, 
(cast(rc.ValorManual as float)) as VALORMANUAL, rc.ACTIVO, rc.ModificadoPor AS ModificadoPor
    FROM reglas_condiciones rc
    INNER JOIN reglas r ON r.id = rc.id_regla
    LEFT JOIN entidades e ON e.id_entidad = rc.ID_Entidad
		LEFT JOIN valores v ON v.id_valor = rc.ID_Valor and rc.ID_Entidad is not null
    LEFT JOIN funciones f ON f.id = rc.ID_FUNCION
    LEFT JOIN Materiales m ON m.ID_Material = rc.ID_Material
		left join necesidades m_n on m_n.ID_Necesidad = rc.ID_Valor and rc.ID_Material is not null
    LEFT JOIN necesidades n ON n.ID_Necesidad = rc.ID_Necesidad
		LEFT JOIN Materiales n_m ON n_m.ID_Material = rc.ID_Valor and rc.ID_Necesidad is not null
    LEFT JOIN Familias fa ON fa.ID_Familia = rc.ID_Familia		
    LEFT JOIN Caracteristicas c ON c.ID_Caracteristica = rc.ID_Caracteristica
        LEFT JOIN Elementos on Elementos.ID_Caracteristica = rc.ID_Caracteristica and Elementos.ID_elemento = rc.ID_Valor
    LEFT JOIN GrupoNecesidades gn ON gn.ID_GrupoNecesidades = rc.ID_GrupoNeces
		left join necesidades gn_n on gn_n.ID_GrupoNecesidades = gn.ID_GrupoNecesidades and gn_n.ID_Necesidad = rc.ID_Valor
    WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                // Conditions of every rule in the relation come back in one table, each carrying
                // its ID_REGLA so callers can group them per rule.
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglas = GetDataTable(myCommand);
                return dtReglas;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectCondicionesRegla: " + ex.Message, new Exception());
            }
        }
        

        /// <summary>
        /// Devuelve una tabla con las relaciones que afectan a un indentificador concreto
        /// de ese tipo de relación.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tipo"></param>
        /// <returns></returns>
        public DataTable SelectCondicionesRegla(string id, string tipo)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = "";
                string strWhere = "";

                // tipo is matched exactly and case-sensitively against these labels. strWhere is
                // appended to a statement ending in "where", so the SQL is only complete when one
                // case matched. Some kinds also match by value: for "Materiales" with id 12, rows
                // with ID_Material 12 match, and so do rows that set ID_Necesidad and have
                // ID_Valor 12.
                switch(tipo)
                {
                    case "Entidades":
                        strWhere = "rc.ID_Entidad=@id";
                        break;
                    case "Materiales":
                        strWhere = "rc.ID_Material=@id or (rc.ID_Necesidad is not null and rc.ID_Valor = @id)";
                        break;
                    case "Funciones":
                        strWhere = "rc.ID_Funcion=@id";
                        break;
                    case "Necesidades":
                        strWhere = "rc.ID_Necesidad=@id or (rc.ID_Material is not null and rc.ID_Valor = @id) or (rc.ID_GrupoNeces is not null and rc.ID_Valor = @id)";
                        break;
                    case "Familias":
                        strWhere = "rc.ID_Familia=@id";
                        break;
                    case "Caracteristicas":
                        strWhere = "rc.ID_Caracteristica=@id";
                        break;
                    case "Grupos Necesidad":
                        strWhere = "rc.ID_GrupoNeces=@id";
                        break;
                    case "Valores":
                        strWhere = "rc.ID_Entidad is not null and rc.ID_Valor=@id";
                        break;
                    case "Elementos":
                        strWhere = "rc.ID_Caracteristica is not null and rc.ID_Valor=@id";
                        break;
                }

                // Tipo_i, ID_i and Nombre_i take the first non-null key in the order Entidad,
                // Material, Necesidad, Familia, GrupoNeces, Caracteristica, Funcion. Tipo_d names
                // the table that ID_Valor points into for that key. For example, ID_Necesidad 4
                // with ID_Valor 12 gives Tipo_i 'Necesidad', ID_i 4, Tipo_d 'Materiales', and
                // Nombre_d from the nm join on material 12.
                strSQL = @"
select tr.Tipo_Relacion, 
 Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, 
	case when rc.ID_Entidad is not null then 'Entidad'
		 when rc.ID_Material is not null then 'Material'		 
		 when rc.ID_Necesidad is not null then 'Necesidad'
		 when rc.ID_Familia is not null then 'Familia'
		 when rc.ID_GrupoNeces is not null then 'GrupoNecesidad'
		 when rc.ID_Caracteristica is not null then 'Caracteristica'
		 when rc.ID_Funcion is not null then 'Manual'
		 end Tipo_i,
	coalesce(rc.ID_Entidad,rc.ID_Material,rc.ID_Necesidad,rc.ID_Familia,rc.ID_GrupoNeces,rc.ID_Caracteristica,rc.ID_Funcion) ID_i,
	coalesce(e.Entidad,m.Nombre,n.Nombre,f.Nombre,g.Nombre,c.Nombre, fu.Funcion) Nombre_i,
	rc.Operando Op,
	case when rc.ID_Entidad is not null then 'Valores'
		 when rc.ID_Material is not null then 'Necesidades'		 
		 when rc.ID_Necesidad is not null then 'Materiales'
		 when rc.ID_Familia is not null then 'Familia'
		 when rc.ID_GrupoNeces is not null then 'Necesidad'
		 when rc.ID_Caracteristica is not null then 'Elementos'
		 when rc.ID_Funcion is not null then 'Elementos'
		 end Tipo_d,
	rc.ID_Valor ID_d,
	coalesce(
		case (e.Tipo_Entidad) 
			when 'texto' then ev.Descripcion 
			when 'enumerado' then COALESCE(cast(rc.ValorManual as varchar), ev.Descripcion) 
			else cast(COALESCE(rc.ValorManual, ev.Valor) as varchar) 
		end
		,mn.Nombre,nm.Nombre,gn.Nombre,ce.ValTXTCaracteristica,f.Nombre,cast(rc.ValorManual as varchar),rc.ValorTexto) Nombre_d,
		parametros,	rc.Activo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion tr on tr.ID=Relaciones.ID_Tipo_Relacion

	left join Entidades e on e.ID_Entidad=rc.ID_Entidad
	left join Valores ev on (rc.ID_Entidad is not null and ev.ID_Valor=rc.ID_Valor)

	left join Materiales m on m.ID_Material=rc.ID_Material	
	left join Necesidades mn on (rc.ID_Material is not null and mn.ID_Necesidad=rc.ID_Valor)
		
	left join Necesidades n on n.ID_Necesidad=rc.ID_Necesidad 
	left join Materiales nm on (rc.ID_Necesidad is not null and nm.ID_Material=rc.ID_Valor)

	left join Familias f on f.ID_Familia=rc.ID_Familia	

	left join GrupoNecesidades g on g.ID_GrupoNecesidades=rc.ID_GrupoNeces
	left join Necesidades gn on (rc.ID_GrupoNeces is not null and gn.ID_Necesidad=rc.ID_Valor)

	left join Caracteristicas c on c.ID_Caracteristica=rc.ID_Caracteristica
	left join Elementos ce on (rc.ID_Caracteristica is not null and ce.ID_Elemento=rc.ID_Valor)	

	left join Funciones fu on fu.ID=rc.ID_Funcion
    where ";
                // In the select above, Nombre_d for an entity condition depends on Tipo_Entidad.
                // It is the value description for 'texto', the manual value or else the
                // description for 'enumerado', and otherwise the manual value or the raw Valor.
                // For other keys Tipo_Entidad is null, so the else branch runs first and a
                // non-null ValorManual wins before the joined names.
                strSQL += strWhere;
                myCommand.CommandText = strSQL;
                // The string id is bound as Int and converted when the command runs. Every case's
                // filter uses this one @id parameter.
                myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id;
                
                DataTable dtReglas = GetDataTable(myCommand);
                return dtReglas;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectCondicionesRegla: " + ex.Message, new Exception());
            }
        }
        

        /// <summary>
        /// Devuelve una tabla con las relaciones que afectan a un elemento de tipo tipo (Tabla Tipos_Relacion),
        /// referidas a un indentificador concreto de ese tipo de relación.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tipo"></param>
        /// <returns></returns>
        public DataTable SelectResultadosRegla(string id, string tipo)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                string strSQL = "";
                
                // Each case finds the rules whose result Id_ValorResultado equals id. It joins the
                // table that kind of result points into and keeps only relations of the type
                // listed in that case. Like the condition lookup, tipo must match a label exactly,
                // because strSQL otherwise stays empty.
                switch (tipo)
                {
                    case "Materiales":
                        // Rows start from Reglas_Condiciones and inner-join the results by rule. A
                        // rule with two conditions and one matching result yields two rows, and
                        // rules without conditions do not appear.
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, m.Nombre Resultado, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join Materiales m on m.ID_Material=rr.Id_ValorResultado
 where Tipos_Relacion.ID in (6) and rr.Id_ValorResultado=@id";
                        break;
                    case "Necesidades":
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, n.Nombre Resultado, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join Necesidades n on n.ID_Necesidad=rr.Id_ValorResultado
	where Tipos_Relacion.ID in (5) and rr.Id_ValorResultado=@id";
                        break;
                    case "Elementos":
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, el.ValTXTCaracteristica Resultado, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join Elementos el on el.ID_Elemento =rr.Id_ValorResultado
	where Tipos_Relacion.ID in (7) and rr.Id_ValorResultado=@id";
                        break;
                    case "Textos":
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, t.NombreTexto Resultado, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join Textos t on t.ID_Texto=rr.Id_ValorResultado
	where Tipos_Relacion.ID in (9) and rr.Id_ValorResultado=@id";
                        break;
                    case "Esquemas":
                        // Besides the schema text, this returns the material that owns the
                        // EsquemasMateriales row, through em.ID_Material.
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, em.Esquema Resultado, m.ID_Material, m.Nombre Material, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join EsquemasMateriales em on em.ID=rr.Id_ValorResultado
	inner join Materiales m on m.ID_Material=em.ID_Material
	where Tipos_Relacion.ID in (11) and rr.Id_ValorResultado=@id";
                        break;
                    case "Planos":
                        // Returns the drawing name, its PuntoInsercion and the owning material,
                        // for relations of type 10.
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, p.Nombre Resultado, p.PuntoInsercion, m.ID_Material, m.Nombre Material, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join Planos p on p.ID=rr.Id_ValorResultado
	inner join Materiales m on m.ID_Material=p.ID_Material
	where Tipos_Relacion.ID in (10) and rr.Id_ValorResultado=@id";
                        break;
                    case "Valores":
                        // Value results belong to relations of type 1 to 4, so all four are
                        // accepted here.
                        strSQL = @"select Tipos_Relacion.Tipo_Relacion, Relaciones.ID ID_Relacion, Relaciones.Nombre Relacion,
	rc.ID_Regla, r.Descripcion Regla, rc.ID_Entidad, e.Entidad, 	
	rc.Activo CondActiva,
	rr.Id_ValorResultado, v.Descripcion Resultado, rr.Activo ResultActivo
	from Reglas_Condiciones rc 
	inner join Reglas r on r.ID=rc.ID_Regla	
	inner join Relaciones on Relaciones.ID=r.ID_Relacion
	inner join Tipos_Relacion on Tipos_Relacion.ID=Relaciones.ID_Tipo_Relacion
	left join Entidades e on rc.ID_Entidad=e.ID_Entidad 
	inner join Reglas_Resultados rr on rr.Id_Regla=rc.ID_Regla
	inner join Valores v on v.ID_Valor=rr.Id_ValorResultado
 where Tipos_Relacion.ID in (1,2,3,4) and rr.Id_ValorResultado=@id";
                        break;
                }

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id;

                DataTable dtReglas = GetDataTable(myCommand);
                return dtReglas;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectResultadosRegla: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectResultadosRegla(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Valores is left-joined, so every result of the relation is returned. VALOR and
                // DESCRIPCION are null when Id_ValorResultado is not a Valores id. The typed
                // variants below use inner joins instead and drop unmatched results.
                string strSQL = @"SELECT rr.ID,rr.ID_REGLA, rr.ID_VALORRESULTADO, v.VALOR, v.DESCRIPCION AS DESCRIPCION , rr.VALORMANUAL as VALORMANUAL, rr.IMAGEN as IMAGEN, rr.ACTIVO, rr.MODIFICADOPOR as MODIFICADOPOR FROM reglas_resultados rr
                            INNER JOIN reglas r ON r.id = rr.id_regla
                            LEFT JOIN valores v ON v.id_valor = rr.id_valorresultado
                            WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;
                                
                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectResultadosRegla: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectResultadosReglaByIDRegla(int id_regla)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Returns every column of the result rows of one rule, including inactive ones,
                // since no Activo filter is applied.
                string strSQL = @"select * from Reglas_Resultados where ID_Regla  = @id_regla";
                
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@id_regla", SqlDbType.Int).Value = id_regla;

                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectResultadosReglaByIDRegla: " + ex.Message, new Exception());
            }
        }

        public int ActualizarRegla(ReglaDL objReglasDL)
        {
            try
            {
                // Sentencia SQL
                string strSQL = "";
                // Updates description, active flag, editor and negation flag of one rule by ID.
                // Conditions and results keep their own Activo flags and are not touched.
                strSQL += "Update Reglas SET Descripcion = @Descripcion, Activo = @Activo, ModificadoPor = @ModificadoPor, NegarRegla = @NegarRegla WHERE ID = @ID";

                // Parametros
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                // An empty description is stored as NULL. Descripcion must not be null, because
                // Equals is called on it.
                myCommand.Parameters.Add("@Descripcion", SqlDbType.VarChar).Value = !objReglasDL.Descripcion.Equals(string.Empty) ? objReglasDL.Descripcion : (object)DBNull.Value;
                myCommand.Parameters.Add("@Activo", SqlDbType.Bit).Value = objReglasDL.Activo;
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Value = objReglasDL.ID;
                myCommand.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = objReglasDL.ModificadoPor;
                myCommand.Parameters.Add("@NegarRegla", SqlDbType.Bit).Value = objReglasDL.NegarRegla;
                
                // Returns the rows affected, so 0 means no rule has that ID.
                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.ActualizarRegla: " + ex.Message, new Exception());
            }
        }

        public int ActualizarReglaCondicion(ReglaDL objReglasDL)
        {
            try
            {
                // Sentencia SQL
                string strSQL = "";
                // Only Activo and ModificadoPor change. The ReglaDL argument carries the condition
                // row's id in its ID field, not a rule id.
                strSQL += "Update Reglas_Condiciones SET Activo = @Activo, ModificadoPor = @ModificadoPor WHERE ID = @ID";

                // Parametros
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@Activo", SqlDbType.Bit).Value = objReglasDL.Activo;
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Value = objReglasDL.ID;
                myCommand.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = objReglasDL.ModificadoPor;
                
                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.ActualizarReglaCondicion: " + ex.Message, new Exception());
            }
        }

        public int ActualizarReglaResultado(ReglaDL objReglasDL)
        {
            try
            {
                // Sentencia SQL
                string strSQL = "";
                // Same update as for conditions, applied to a Reglas_Resultados row whose id is
                // passed in objReglasDL.ID.
                strSQL += "Update Reglas_Resultados SET Activo = @Activo, ModificadoPor = @ModificadoPor WHERE ID = @ID";

                // Parametros
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@Activo", SqlDbType.Bit).Value = objReglasDL.Activo;
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Value = objReglasDL.ID;
                myCommand.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = objReglasDL.ModificadoPor;
                
                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.ActualizarReglaResultado: " + ex.Message, new Exception());
            }
        }

        public void InsertarReglas(DataTable datos)
        {
            // Hands the rows to the inherited Insert together with the Reglas table name. The
            // DataTable columns are expected to match that table.
            Insert("Reglas", datos);
        }

        public void InsertarReglasMasivo(DataTable datos)
        {
            // Uses the inherited InsertMasivo instead of Insert for the same Reglas table.
            InsertMasivo("Reglas", datos);
        }

        public void InsertarReglascondiciones(DataTable datos)
        {
            // Writes condition rows to Reglas_Condiciones through the inherited Insert.
            Insert("Reglas_Condiciones", datos);
        }

        public void InsertarReglascondicionesMasivo(DataTable datos)
        {
            // Bulk variant for Reglas_Condiciones.
            InsertMasivo("Reglas_Condiciones", datos);
        }

        public void InsertarReglasResultados(DataTable datos)
        {
            // Writes result rows to Reglas_Resultados through the inherited Insert.
            Insert("Reglas_Resultados", datos);
        }

        public void InsertarReglasResultadosMasivo(DataTable datos)
        {
            // Bulk variant for Reglas_Resultados.
            InsertMasivo("Reglas_Resultados", datos);
        }

        /// <summary>
        /// Eliminar 1 regla dado su ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public int DeleteReglaByID(int ID)
        {
            try
            {
                // Only the Reglas row is deleted here. Its conditions and results are removed by
                // their own delete methods.
                string strSQL = "DELETE FROM reglas WHERE id = @id";
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@id", SqlDbType.Int).Value = ID;

                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch (Exception)
            {
                // Unlike the other deletes, this one swallows the exception and returns 0, the
                // same value it returns when no row matched.
                return 0;
            }
        }

        /// <summary>
        /// Eliminar 1 condición de regla dado su ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public int DeleteReglaCondicionesByID(int ID)
        {
            try
            {
                // Removes a single condition by its own id, leaving the rule and its other
                // conditions in place.
                string strSQL = "DELETE FROM reglas_Condiciones WHERE id = @id";
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@id", SqlDbType.Int).Value = ID;

                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch(Exception ex)
            {
                throw new Exception("Reglas_DAL.DeleteReglaCondicionesByID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Eliminar 1 resultado de regla dado su ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public int DeleteReglaResultadoByID(int ID)
        {
            try
            {
                // Removes a single result by its own id.
                string strSQL = "DELETE FROM reglas_resultados WHERE id = @id";
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@id", SqlDbType.Int).Value = ID;
                
                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.DeleteReglaResultadoByID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Devuelve un DataTable a partir de una consulta Sql pasada 
        /// como parámetro
        /// </summary>
        /// <param name="sqlQuerry"></param>
        /// <returns></returns>
        public DataTable ObtenerDataTableResultados(string sqlQuerry)
        {
            // Runs the SQL text passed in as is, through the string overload of GetDataTable. The
            // string built by ObtenerValoresQueCumplenLaRegla is SQL text of this kind.
            return GetDataTable(sqlQuerry);
        }

        public DataTable SelectReglasResultadosMateriales(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Materials variant: the result id is a material id, and the material name fills
                // both VALOR and DESCRIPCION, so the column set matches the other result queries.
                // Inner join drops results with no matching material.
                string strSQL = @"SELECT rr.ID,rr.ID_REGLA, rr.ID_VALORRESULTADO, m.Nombre AS VALOR,  m.Nombre AS DESCRIPCION , rr.VALORMANUAL as VALORMANUAL , rr.IMAGEN as IMAGEN, rr.ACTIVO, rr.MODIFICADOPOR as MODIFICADOPOR FROM reglas_resultados rr
                            INNER JOIN reglas r ON r.id = rr.id_regla
                            INNER JOIN materiales m ON m.id_material = rr.id_valorresultado
                            WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectReglasResultadosMateriales: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectReglasResultadosTextos(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Texts variant: the text name fills VALOR and DESCRIPCION, and MemoTexto is added
                // as an extra column.
                string strSQL = @"SELECT rr.ID,rr.ID_REGLA, rr.ID_VALORRESULTADO, t.NombreTexto AS VALOR, t.NombreTexto AS DESCRIPCION , t.MemoTexto , rr.VALORMANUAL as VALORMANUAL , rr.IMAGEN as IMAGEN, rr.ACTIVO, rr.MODIFICADOPOR as MODIFICADOPOR FROM reglas_resultados rr
                            INNER JOIN reglas r ON r.id = rr.id_regla
                            INNER JOIN textos t ON t.id_texto = rr.id_valorresultado
                            WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectReglasResultadosTextos: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectResultadosReglaElementos(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Elements variant: the element's ValTXTCaracteristica is returned as both VALOR
                // and DESCRIPCION.
                string strSQL = @"SELECT rr.ID,rr.ID_REGLA, rr.ID_VALORRESULTADO, e.ValTXTCaracteristica AS VALOR, e.ValTXTCaracteristica AS DESCRIPCION, rr.VALORMANUAL as VALORMANUAL, rr.IMAGEN as IMAGEN, rr.ACTIVO, rr.MODIFICADOPOR as MODIFICADOPOR FROM reglas_resultados rr
                            INNER JOIN reglas r ON r.id = rr.id_regla
                            INNER JOIN elementos e ON e.id_elemento = rr.id_valorresultado
                            WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectResultadosReglaElementos: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectResultadosReglaPlanos(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Drawings variant: VALOR is the drawing name and DESCRIPCION carries its
                // PuntoInsercion.
                string strSQL = @"SELECT rr.ID,rr.ID_REGLA, rr.ID_VALORRESULTADO, p.Nombre AS VALOR, p.PuntoInsercion AS DESCRIPCION, rr.VALORMANUAL as VALORMANUAL, rr.IMAGEN as IMAGEN, rr.ACTIVO, rr.MODIFICADOPOR as MODIFICADOPOR FROM reglas_resultados rr
                            INNER JOIN reglas r ON r.id = rr.id_regla
                            INNER JOIN planos p ON p.id = rr.id_valorresultado
                            WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectResultadosReglaPlanos: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectResultadosReglaEsquemas(int idRelacion)
        {
            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // Schemas variant: only VALOR is filled from the schema text, and no DESCRIPCION
                // column is returned.
                string strSQL = @"SELECT rr.ID,rr.ID_REGLA, rr.ID_VALORRESULTADO, e.Esquema AS VALOR, rr.VALORMANUAL as VALORMANUAL, rr.IMAGEN as IMAGEN, rr.ACTIVO, rr.MODIFICADOPOR as MODIFICADOPOR FROM reglas_resultados rr
                            INNER JOIN reglas r ON r.id = rr.id_regla
                            INNER JOIN EsquemasMateriales e ON e.id = rr.id_valorresultado
                            WHERE r.id_relacion = @idRelacion";

                myCommand.CommandText = strSQL;
                myCommand.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable dtReglasResultados = GetDataTable(myCommand);
                return dtReglasResultados;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.SelectResultadosReglaEsquemas: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Devuelve el precio de un material en función de un where
        /// </summary>
        /// <param name="pMaterial"></param>
        /// <param name="pstrWhere"></param>
        /// <returns></returns>
        public decimal ImporteMaterial(MaterialDL pMaterial, string pstrWhere)
        {
            // Returns 0 when pstrWhere is empty, when no row matches, or when the sum is NULL.
            // pMaterial is not read.
            decimal decReturn = 0;

            if (pstrWhere == string.Empty)
                return decReturn;

            try
            {
                // Variables temporales
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                // pstrWhere is appended straight after the table name, so it must carry its own
                // WHERE keyword. For example, "WHERE ID_Regla = 3" sums the ValorManual of rule
                // 3's results.
                string strSQL = "SELECT SUM(ValorManual) SUMA FROM Reglas_Resultados " + pstrWhere;

                myCommand.CommandText = strSQL;
                // This method opens and uses the inherited SqlConn itself instead of the
                // ExecuteScalar helper used elsewhere.
                myCommand.Connection = SqlConn;

                OpenSqlConnection();
                object oRetorno = myCommand.ExecuteScalar();

                // SUM over zero rows gives NULL, which arrives as DBNull, so decReturn stays 0.
                if (oRetorno != null && oRetorno != DBNull.Value)
                {
                    // The unboxing cast requires the sum to come back as a decimal, which holds
                    // when ValorManual is a decimal column.
                    decReturn = (decimal)oRetorno;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.ImporteMaterial: " + ex.Message, new Exception());
            }
            return decReturn;
        }

        /// <summary>
        /// ///////////// Validados - Bucle core /////////////
        /// Devuelve el string para el bucle de recorrer los valores que cumplan las condiciones de las reglas
        /// recibida por parámetro.
        /// </summary>
        /// <param name="id_regla"></param>
        public string ObtenerValoresQueCumplenLaRegla(int id_regla)
        {
            // Yields one row for each pairing of a condition with a result of the rule. The WHERE
            // keeps only an active rule, active conditions and conditions without a function, so
            // an inactive rule or one without such conditions gives no rows. id_regla is an int,
            // formatted into the text.
            string sqlQuerry = string.Format(@"SELECT relaciones.ID AS ID_Relacion, reglas.ID AS ID_Regla, 
 condiciones.ID AS ID_Condicion, 
 condiciones.ID_Entidad, condiciones.ID_Material, condiciones.ID_Funcion, condiciones.ID_Necesidad, condiciones.ID_Familia, 
 condiciones.ID_Caracteristica, condiciones.ID_GrupoNeces, condiciones.Operando, condiciones.ID_Valor, 
 condiciones.ValorManual AS ValorManual_Condicion, condiciones.Activo, reglas.NegarRegla
 ,resultados.ID AS ID_Resultado, resultados.Id_ValorResultado, resultados.ValorManual AS ValorManual_Resultado, resultados.Imagen
 FROM Relaciones relaciones
 LEFT JOIN Reglas reglas ON reglas.ID_Relacion = relaciones.ID
 LEFT JOIN Reglas_Condiciones condiciones ON condiciones.ID_Regla = reglas.ID
 LEFT JOIN Reglas_Resultados resultados ON resultados.ID_Regla = reglas.ID
  WHERE reglas.Activo = 1 AND reglas.ID = {0} and condiciones.Activo=1 and condiciones.ID_Funcion is null", id_regla);

            try
            {
                DataTable dt = GetDataTable(sqlQuerry);

                // No qualifying rows means no join can be built, so an empty string is returned
                // instead of a query.
                if (dt.Rows.Count == 0)
                {
                    return "";
                }

                // The conversion turns each row into a condition, so a condition appears once per
                // result row. Such repeats share key and operand and end up in the same group
                // below.
                ReglaDL objRegla = Convert_DT_Reglas(dt);
                RelacionesDAL relacionesDal = new RelacionesDAL();
                MaterialesDAL materialesDal = new MaterialesDAL();
                CaracteristicasDAL caracteristicasDAL = new CaracteristicasDAL();
                EntidadesDAL entidadesDal = new EntidadesDAL();
                NecesidadesDAL necesidadesDal = new NecesidadesDAL();
                TextosDAL textosDAL = new TextosDAL();

                EntidadDL entidad = new EntidadDL();
                ValoresDAL valoresDAL = new ValoresDAL();

                string strSql = string.Empty;
                string strSql1 = string.Empty;
                string strreturn = string.Empty;
                string gruposRel = string.Empty;
                //Para cada relación ID_Relacion, relación y resultado a buscar
                Dictionary<string, string> dicJoins = new Dictionary<string, string>();
                // listJoins and listRelacion receive an entry only when a new alias key enters
                // dicJoins, so index i of all three refers to the same alias.
                List<string> listJoins = new List<string>();
                List<string> listRelacion = new List<string>();

                // The relation type decides which result column the final SELECT adds. A
                // non-numeric type string makes int.Parse throw, which the catch below rewraps.
                int iRelAux = int.Parse(relacionesDal.ObtenerTipoRelacion(objRegla.ID_Relacion));
                
                bool valorNumerico = false;
                string cadTabla = "";
                string cadCampo = "";
                string valWhereAux = "";
                string cadDescri = "";
                string valAux = "";

                // Reused for every group: cleared before each pass and then turned into that
                // group's join condition.
                StringBuilder sbJoinWhere = new StringBuilder(1000);
                
                // _music_guitar_value collects values for "=", _music2_csharp_notvalue values for
                // "<>", and _music3_csharp_notvalue full comparison expressions for any other
                // operator.
                List<string> _music_guitar_value = new List<string>();
                List<string> _music2_csharp_notvalue = new List<string>();
                List<string> _music3_csharp_notvalue = new List<string>();

                List<Regla_CondicionDL> reglasFiltradasPorEntidad = null;
                // Each pass that reaches the body handles one group: the current condition plus
                // every still-active condition with the same key and operand. All of them are
                // switched off, so later iterations skip them.
                foreach (Regla_CondicionDL condicionRegla in objRegla.Condiciones)
                {
                    // Si está desactivada, no nos interesa
                    if (condicionRegla.Activo == false)
                    {
                        // Skips both conditions loaded as inactive and those already absorbed into
                        // an earlier group.
                        continue;
                    }
                    
                    _music_guitar_value.Clear();
                    _music2_csharp_notvalue.Clear();
                    _music3_csharp_notvalue.Clear();
                    strSql1 = "";

                    // Marcamos la condición como ya recorrida
                    condicionRegla.Activo = false;
                    // Reset per group, because only the entity branch sets it, and a stale true
                    // would make later groups look up Valores.
                    valorNumerico = false;

                    // The first non-zero key wins, in the order Entidad, Necesidad,
                    // Caracteristica, Familia, GrupoNeces, Material. For entity 5, the alias is
                    // Valores5 and the join key is "Valores5.ID_EntidadValor=5".
                    if (condicionRegla.ID_Entidad != 0)
                    {
                        cadTabla = "Valores";
                        gruposRel = cadTabla + condicionRegla.ID_Entidad.ToString();
                        strSql1 = gruposRel + ".ID_EntidadValor=" + condicionRegla.ID_Entidad;
                        entidad = entidadesDal.SelectEntidad(condicionRegla.ID_Entidad);

                        // Numeric and enumerated entities compare on ValorNumerico. Other entity
                        // types compare on the Valores row id.
                        if (entidad.TipoEntidad.Equals("numerico") || entidad.TipoEntidad.Equals("enumerado"))
                        {
                            cadCampo = ".ValorNumerico";
                            valorNumerico = true;
                        }
                        else
                            cadCampo = ".ID_Valor";

                        // The current condition was already switched off, so this picks only its
                        // siblings with the same entity and operand. A condition on the same
                        // entity with another operand stays for a later pass and adds to the same
                        // alias.
                        reglasFiltradasPorEntidad = objRegla.Condiciones.Where(x => x.ID_Entidad == condicionRegla.ID_Entidad && x.Operando == condicionRegla.Operando && x.Activo == true).ToList();
                        // Produces a select column such as "Valores5.Descripcion '((5) Entidad)
                        // Nombre'", where Nombre is the entity's name.
                        cadDescri = gruposRel + ".Descripcion '((" + condicionRegla.ID_Entidad.ToString() + ") Entidad) " + entidad.Nombre + "'";
                    }
                    else if (condicionRegla.ID_Necesidad != 0)
                    {
                        // A need condition compares material ids on an alias like Materiales4. It
                        // has no join key, so that alias is restricted only by the value list.
                        cadTabla = "Materiales";
                        gruposRel = cadTabla + condicionRegla.ID_Necesidad.ToString();
                        cadCampo = ".ID_Material";

                        reglasFiltradasPorEntidad = objRegla.Condiciones.Where(x => x.ID_Necesidad == condicionRegla.ID_Necesidad && x.Operando == condicionRegla.Operando && x.Activo == true).ToList();
                        cadDescri = gruposRel + ".Nombre '((" + condicionRegla.ID_Necesidad.ToString() + ") " + necesidadesDal.ObtenerNombreNecesidad(condicionRegla.ID_Necesidad) + ") Material'";
                    }
                    else if (condicionRegla.ID_Caracteristica != 0)
                    {
                        // Characteristic conditions compare element ids and restrict the alias to
                        // that characteristic through ID_Caracteristica.
                        cadTabla = "Elementos";
                        gruposRel = cadTabla + condicionRegla.ID_Caracteristica.ToString();
                        cadCampo = ".ID_Elemento";
                        strSql1 = gruposRel + ".ID_Caracteristica=" + condicionRegla.ID_Caracteristica;

                        reglasFiltradasPorEntidad = objRegla.Condiciones.Where(x => x.ID_Caracteristica == condicionRegla.ID_Caracteristica && x.Operando == condicionRegla.Operando && x.Activo == true).ToList();
                        cadDescri = gruposRel + ".ValTXTCaracteristica '((" + condicionRegla.ID_Caracteristica.ToString() + ") " + caracteristicasDAL.ObtenerNombreCaracteristica(condicionRegla.ID_Caracteristica) + ") Elemento'";
                    }
                    else if (condicionRegla.ID_Familia != 0)
                    {
                        // Every family condition shares the single alias Familias. The filter
                        // gathers all family conditions with the same operand, whatever their
                        // family id.
                        cadTabla = "Familias";
                        gruposRel = cadTabla;
                        cadCampo = ".ID_Familia";

                        reglasFiltradasPorEntidad = objRegla.Condiciones.Where(x => x.ID_Familia != 0 && x.Operando == condicionRegla.Operando && x.Activo == true).ToList();
                        cadDescri = gruposRel + ".Nombre Familia";
                    }
                    else if (condicionRegla.ID_GrupoNeces != 0)
                    {
                        // A need-group condition compares need ids on an alias per group, such as
                        // Necesidades2.
                        cadTabla = "Necesidades";
                        gruposRel = cadTabla + condicionRegla.ID_GrupoNeces.ToString();
                        cadCampo = ".ID_Necesidad";

                        reglasFiltradasPorEntidad = objRegla.Condiciones.Where(x => x.ID_GrupoNeces == condicionRegla.ID_GrupoNeces && x.Operando == condicionRegla.Operando && x.Activo == true).ToList();
                        cadDescri = gruposRel + ".Nombre '((" + condicionRegla.ID_GrupoNeces.ToString() + ") " + necesidadesDal.ObtenerNombreGrupoNecesidades(condicionRegla.ID_GrupoNeces) + ") Necesidad'";
                    }
                    else if (condicionRegla.ID_Material != 0)
                    {
                        // A material condition also compares need ids, on an alias built from the
                        // material id. A material and a group with the same number therefore share
                        // one alias name.
                        cadTabla = "Necesidades";
                        gruposRel = cadTabla + condicionRegla.ID_Material.ToString();
                        cadCampo = ".ID_Necesidad";

                        reglasFiltradasPorEntidad = objRegla.Condiciones.Where(x => x.ID_Material == condicionRegla.ID_Material && x.Operando == condicionRegla.Operando && x.Activo == true).ToList();
                        cadDescri = gruposRel + ".Nombre '((" + condicionRegla.ID_Material.ToString() + ") " + materialesDal.ObtenerNombreMaterial(condicionRegla.ID_Material) + ") Necesidad'";
                    }

                    // For numeric comparisons, the number comes from the referenced Valores row,
                    // or "0" if that row is not found, or from ValorManual when ID_Valor is 0.
                    // Invariant culture keeps 2.5 as "2.5" rather than "2,5".
                    if (valorNumerico == true)
                    {
                        if (condicionRegla.ID_Valor != 0)
                        {
                            NorveVia.ValorDL val = valoresDAL.SelectValor(condicionRegla.ID_Entidad, condicionRegla.ID_Valor);
                            if (val.ID_Valor != 0)
                                valAux = val.ValorNumerico.ToString(CultureInfo.InvariantCulture);
                            else
                                valAux = "0";
                        }
                        else
                            valAux = condicionRegla.ValorManual.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                        valAux = condicionRegla.ID_Valor.ToString();

                    // Because a group only gathers one operand, at most one of the three lists is
                    // filled during a pass.
                    if (condicionRegla.Operando == "=")
                    {
                        _music_guitar_value.Add(valAux);
                    }
                    else if (condicionRegla.Operando == "<>")
                    {
                        _music2_csharp_notvalue.Add(valAux);
                    }
                    else
                    {
                        // Any other operator becomes a bracketed comparison, so ">" with 10 on
                        // alias Valores5 gives "(Valores5.ValorNumerico>10)".
                        _music3_csharp_notvalue.Add("(" + gruposRel + cadCampo + condicionRegla.Operando + valAux + ")");
                    }
                    
                    // Applies the same value extraction and sorting to every sibling and switches
                    // each one off.
                    foreach (Regla_CondicionDL condReg in reglasFiltradasPorEntidad)
                    {
                        // Desactivamos
                        condReg.Activo = false;
                        if (valorNumerico == true)
                        {
                            if (condReg.ID_Valor != 0)
                            {
                                ValorDL val = valoresDAL.SelectValor(condReg.ID_Entidad, condReg.ID_Valor);
                                if (val.ID_Valor != 0)
                                    valAux = val.ValorNumerico.ToString(CultureInfo.InvariantCulture);
                                else
                                    valAux = "0";
                            }
                            else
                                valAux = condReg.ValorManual.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                            valAux = condReg.ID_Valor.ToString();

                        if (condReg.Operando == "=")
                        {
                            _music_guitar_value.Add(valAux);
                        }
                        else if (condReg.Operando == "<>")
                        {
                            _music2_csharp_notvalue.Add(valAux);
                        }
                        else
                        {
                            _music3_csharp_notvalue.Add("(" + gruposRel + cadCampo + condReg.Operando + valAux + ")");
                        }
                    }

                    // Each pass starts a fresh clause for its own group.
                    sbJoinWhere.Clear();

                    // For "<>" with values 3 and 4, this builds "Valores5.ValorNumerico not in
                    // (3,4)".
                    if (_music2_csharp_notvalue.Count > 0)
                    {
                        sbJoinWhere.Append(gruposRel + cadCampo + " not in (");

                        foreach (string s in _music2_csharp_notvalue)
                            sbJoinWhere.Append(s + ",");

                        // Drops the trailing comma left by the loop above.
                        sbJoinWhere.Remove(sbJoinWhere.Length - 1, 1);

                        sbJoinWhere.Append(")");
                    }
                    else if (_music_guitar_value.Count > 0)
                    {
                        // For "=" with values 10 and 20, this builds "Valores5.ValorNumerico in
                        // (10,20)".
                        sbJoinWhere.Append(gruposRel + cadCampo + " in (");

                        foreach (string s in _music_guitar_value)
                            sbJoinWhere.Append(s + ",");

                        sbJoinWhere.Remove(sbJoinWhere.Length - 1, 1);

                        sbJoinWhere.Append(")");
                    }
                    else if (_music3_csharp_notvalue.Count > 0)
                    {
                        // Other comparisons are chained with " and ", so a value has to satisfy
                        // all of them.
                        foreach (string s in (_music3_csharp_notvalue))
                        {
                            if (sbJoinWhere.Length == 0)
                                sbJoinWhere.Append(s);
                            else
                                sbJoinWhere.Append(" and " + s);
                        }
                    }

                    // The first time an alias appears, its table and description column are
                    // registered. Later groups on the same alias only extend its ON clause.
                    if (!dicJoins.ContainsKey(gruposRel))
                    {
                        dicJoins.Add(gruposRel, "");
                        listJoins.Add(cadTabla);
                        listRelacion.Add(cadDescri);
                    }
                    // Appends the join key, such as "and Valores5.ID_EntidadValor=5", so each
                    // group's clause repeats the key for its alias.
                    if(strSql1.Length>0)
                        sbJoinWhere.Append(" and " + strSql1);

                    // With NegarRegla, each group's whole clause, key included, is wrapped, as in
                    // "NOT (Valores5.ValorNumerico in (10,20) and Valores5.ID_EntidadValor=5)".
                    if (objRegla.NegarRegla == true)
                    {
                        dicJoins[gruposRel] = dicJoins[gruposRel] + (dicJoins[gruposRel].Length > 0 ? " and " : "") + " NOT (" + sbJoinWhere.ToString() + ")";
                    }
                    else
                    {
                        // Several groups on one alias are combined with " and " into that alias's
                        // ON clause.
                        dicJoins[gruposRel] = dicJoins[gruposRel] + (dicJoins[gruposRel].Length > 0 ? " and " : "") + sbJoinWhere.ToString();
                    }
                }

                ///////////////////////SELECT DE CONSULTA MASTER //////////////////////////////////
                strSql = string.Format("SELECT r.ID_Relacion, r.ID AS 'ID_Regla'");
                // Results are left-joined, so a rule without results still yields rows.
                strSql1 = " FROM Reglas r LEFT JOIN Reglas_Resultados rr ON rr.ID_Regla = r.ID";

                // Adds a result column, and where needed a join on Id_ValorResultado, according to
                // the relation type. Types 2 and 5, and any type without a case, add nothing. Type
                // 8 reads ValorManual straight from rr.
                switch (iRelAux)
                {
                    case 2:
                        break;
                    case 1:
                    case 3:
                        strSql += ",resultado.Descripcion '(Resultado) Valor'";
                        strSql1 += " left join Valores resultado on resultado.ID_Valor=rr.Id_ValorResultado";
                        break;
                    case 4:
                        strSql += ",rr.Imagen";
                        break;
                    case 7:
                        strSql += ",resultado.ValTXTCaracteristica '(Resultado) Elemento'";
                        strSql1 += " left join Elementos resultado on resultado.ID_Elemento=rr.Id_ValorResultado";
                        break;
                    case 6:
                        strSql += ",resultado.Nombre '(Resultado) Material'";
                        strSql1 += " left join Materiales resultado on resultado.ID_Material=rr.Id_ValorResultado";
                        break;
                    case 5:
                        break;
                    case 11:
                        strSql += ",resultado.Esquema '(Resultado) Esquema'";
                        strSql1 += " left join EsquemasMateriales resultado on resultado.ID=rr.Id_ValorResultado";
                        break;
                    case 10:
                        strSql += ",resultado.Nombre '(Resultado) Plano'";
                        strSql1 += " left join Planos resultado on resultado.ID=rr.Id_ValorResultado";
                        break;
                    case 8:
                        strSql += ",rr.ValorManual '(Resultado) Precio'";
                        break;
                    case 9:
                        strSql += ",resultado.NombreTexto '(Resultado) Texto'";
                        strSql1 += " left join Textos resultado on resultado.ID_Texto=rr.Id_ValorResultado";
                        break;
                }

                // Pairs dicJoins entries with the lists by index. This relies on the dictionary
                // enumerating keys in insertion order, which holds while nothing is removed from
                // it.
                for (int i = 0; i < dicJoins.Count; i++)
                {
                    // Produces, for example, " left join Valores Valores5 on
                    // Valores5.ValorNumerico in (10,20) and Valores5.ID_EntidadValor=5".
                    strSql1 = strSql1 + " left join " + listJoins[i] + " " + ((KeyValuePair<string, string>)(dicJoins)
                        .ElementAt(i)).Key + " on " + ((KeyValuePair<string, string>)(dicJoins)
                        .ElementAt(i)).Value;

                    // Adds each alias's description column in the same order as its join.
                    strSql = strSql + "," + listRelacion[i];
                }

                // The outer filter only picks the rule. The conditions sit in the ON clauses, so
                // non-matching aliases give NULL columns instead of removing the rule row.
                strSql1 += string.Format(" WHERE r.ID = {0}", id_regla);

                // For rule 3 of a type-2 relation, the result reads "SELECT r.ID_Relacion, r.ID AS
                // 'ID_Regla',Valores5.Descripcion ... FROM Reglas r LEFT JOIN Reglas_Resultados rr
                // ON rr.ID_Regla = r.ID left join Valores Valores5 on ... WHERE r.ID = 3".
                strreturn = strSql + strSql1;
                return strreturn;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.ObtenerValoresQueCumplenLaRegla: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Convierte un DataTable a un Objeto de tipo ReglaDL
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private ReglaDL Convert_DT_Reglas(DataTable dt)
        {
            // Returns null for a null or empty table, so callers must check Rows first, as
            // ObtenerValoresQueCumplenLaRegla does.
            ReglaDL objReglaDL = null;
            List<Regla_CondicionDL> lstObjRegla_Condiciones = null;
            List<Regla_ResultadoDL> lstObjRegla_Resultados = null;
            if (dt == null || dt.Rows.Count.Equals(0))
                return objReglaDL;

            objReglaDL = new ReglaDL();
            lstObjRegla_Condiciones = new List<Regla_CondicionDL>();
            lstObjRegla_Resultados = new List<Regla_ResultadoDL>();

            // Each row yields one condition and one result object. A field whose column is NULL
            // keeps its default, so id fields stay 0, which the rule builder reads as "key not
            // set".
            foreach (DataRow dr in dt.Rows)
            {
                //Regla_Condiciones
                Regla_CondicionDL objRegla_Condiciones = new Regla_CondicionDL();
                // A NULL column converts to an empty string, which is how these checks detect it.
                if (!string.IsNullOrEmpty(dr["ID_Condicion"].ToString()))
                {
                    objRegla_Condiciones.ID = Convert.ToInt32(dr["ID_Condicion"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Entidad"].ToString()))
                {
                    objRegla_Condiciones.ID_Entidad = Convert.ToInt32(dr["ID_Entidad"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Material"].ToString()))
                {
                    objRegla_Condiciones.ID_Material = Convert.ToInt32(dr["ID_Material"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Funcion"].ToString()))
                {
                    objRegla_Condiciones.ID_Funcion = Convert.ToInt32(dr["ID_Funcion"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Necesidad"].ToString()))
                {
                    objRegla_Condiciones.ID_Necesidad = Convert.ToInt32(dr["ID_Necesidad"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Familia"].ToString()))
                {
                    objRegla_Condiciones.ID_Familia = Convert.ToInt32(dr["ID_Familia"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Caracteristica"].ToString()))
                {
                    objRegla_Condiciones.ID_Caracteristica = Convert.ToInt32(dr["ID_Caracteristica"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_GrupoNeces"].ToString()))
                {
                    objRegla_Condiciones.ID_GrupoNeces = Convert.ToInt32(dr["ID_GrupoNeces"].ToString());
                }
                
                if (!string.IsNullOrEmpty(dr["Operando"].ToString()))
                {
                    objRegla_Condiciones.Operando = dr["Operando"].ToString();
                }

                if (!string.IsNullOrEmpty(dr["ID_Valor"].ToString()))
                {
                    objRegla_Condiciones.ID_Valor = Convert.ToInt32(dr["ID_Valor"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ValorManual_Condicion"].ToString()))
                {
                    // The value is parsed from its string form with the current culture, through
                    // Convert.ToDecimal.
                    objRegla_Condiciones.ValorManual = Convert.ToDecimal(dr["ValorManual_Condicion"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["Activo"].ToString()))
                {
                    // A bit column converts to "True" or "False", which Convert.ToBoolean accepts.
                    objRegla_Condiciones.Activo = Convert.ToBoolean(dr["Activo"].ToString());
                }
                lstObjRegla_Condiciones.Add(objRegla_Condiciones);

                //Regla_Resultados
                Regla_ResultadoDL objRegla_Resultados = new Regla_ResultadoDL();
                // Every row also feeds a result, even when the rule has none and the result
                // columns are NULL.
                if (!string.IsNullOrEmpty(dr["ID_Resultado"].ToString()))
                {
                    objRegla_Resultados.ID = Convert.ToInt32(dr["ID_Resultado"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_ValorResultado"].ToString()))
                {
                    objRegla_Resultados.ID_ValorResultado = Convert.ToInt32(dr["ID_ValorResultado"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ValorManual_Resultado"].ToString()))
                {
                    objRegla_Resultados.ValorManual = Convert.ToDecimal(dr["ValorManual_Resultado"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["Imagen"].ToString()))
                {
                    objRegla_Resultados.Imagen = dr["Imagen"].ToString();
                }
                lstObjRegla_Resultados.Add(objRegla_Resultados);

                //Regla
                if (!string.IsNullOrEmpty(dr["ID_Regla"].ToString()))
                {
                    // Rule-level fields are overwritten on every row. All rows come from the same
                    // rule, so the last row's values equal the first row's.
                    objReglaDL.ID = Convert.ToInt32(dr["ID_Regla"].ToString());
                }

                if (!string.IsNullOrEmpty(dr["ID_Relacion"].ToString()))
                {
                    objReglaDL.ID_Relacion = Convert.ToInt32(dr["ID_Relacion"].ToString());
                }

                // Parsed without an emptiness check, so this relies on NegarRegla never being NULL
                // in these rows.
                objReglaDL.NegarRegla = Convert.ToBoolean(dr["NegarRegla"].ToString());
            }
            
            // Keeps any list the new ReglaDL already provides and appends to it, instead of
            // replacing it.
            if (objReglaDL.Condiciones == null)
                objReglaDL.Condiciones = new List<Regla_CondicionDL>();

            foreach (Regla_CondicionDL condicion in lstObjRegla_Condiciones)
            {
                objReglaDL.Condiciones.Add(condicion);
            }

            if (objReglaDL.Resultados == null)
                objReglaDL.Resultados = new List<Regla_ResultadoDL>();

            foreach (Regla_ResultadoDL resultado in lstObjRegla_Resultados)
            {
                // Contains uses Regla_ResultadoDL's equality. Unless that type defines value
                // equality, each row's result is a distinct object, so all of them are added.
                if (!objReglaDL.Resultados.Contains(resultado))
                {
                    objReglaDL.Resultados.Add(resultado);
                }
            }
                        
            return objReglaDL;
        }

        /// <summary>
        /// Inserta un registro en la tabla reglas_condiciones
        /// con los parámetros correspondientes de una función
        /// </summary>
        /// <param name="id"></param>
        /// <param name="idRegla"></param>
        /// <param name="idFuncion"></param>
        /// <param name="parametros"></param>
        /// <param name="modificadoPor"></param>
        /// <returns></returns>
        public int InsertarParametros(int id, int idRegla, int idFuncion, string parametros, string modificadoPor)
        {
            string strSQL = "";
            // A function condition stores only the function id and its parameter string. The other
            // key and value columns are not listed and are left to their defaults in the table.
            strSQL += @"INSERT INTO Reglas_Condiciones (ID, ID_Regla, ID_Funcion, Parametros, ModificadoPor) 
                          Values (@id, @idRegla, @idFuncion, @parametros, @modificadoPor) ";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQL;

            try
            {
                myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id.Equals(string.Empty) ? (object)DBNull.Value : (object)id;
                myCommand.Parameters.Add("@idRegla", SqlDbType.Int).Value = idRegla.Equals(string.Empty) ? (object)DBNull.Value : (object)idRegla;
                myCommand.Parameters.Add("@idFuncion", SqlDbType.Int).Value = idFuncion.Equals(string.Empty) ? (object)DBNull.Value : (object)idFuncion;
                // An empty parameter string is stored as NULL. A null string cannot be passed,
                // because Equals is called on it.
                myCommand.Parameters.Add("@parametros", SqlDbType.VarChar).Value = !parametros.Equals(string.Empty) ? parametros: (object)DBNull.Value;
                myCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = !modificadoPor.Equals(string.Empty) ? modificadoPor : (object)DBNull.Value;
                
                // Returns the inserted row count, normally 1.
                int insertReg = ExecuteNoneQuery(myCommand);
                return insertReg;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.InsertarParametros: " + ex.Message, new Exception());
            }
        }
        
        /// <summary>
        /// Obtiene el string de los parámetros de una regla a partir
        /// del id de la regla y el id de la función relacionados en la tabla
        /// reglas_condiciones
        /// </summary>
        /// <param name="idRegla"></param>
        /// <param name="idFuncion"></param>
        /// <returns></returns>
        public string ObtenerParametros(int idRegla, int idFuncion)
        {
            string strSQL = "";
            // A rule and function pair is expected to have one condition row. With several rows,
            // ExecuteScalar returns the first row's Parametros.
            strSQL += @"SELECT Parametros FROM Reglas_Condiciones WHERE ID_REGLA = @idRegla AND ID_Funcion = @idFuncion";
            
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQL;

            try
            {
                myCommand.Parameters.Add("@idRegla", SqlDbType.Int).Value = idRegla.Equals(string.Empty) ? (object)DBNull.Value : (object)idRegla;
                myCommand.Parameters.Add("@idFuncion", SqlDbType.Int).Value = idFuncion.Equals(null) ? (object)DBNull.Value : (object)idFuncion;
                
                // Convert.ToString maps both "no row" (null) and a NULL column (DBNull) to an
                // empty string, so callers never receive null.
                string parametros = System.Convert.ToString(ExecuteScalar(myCommand));
                return parametros;
            }
            catch (Exception ex)
            {
                throw new Exception("Reglas_DAL.ObtenerParametros: " + ex.Message, new Exception());
            }
        }
    }
}
