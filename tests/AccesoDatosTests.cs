/*
 * Drives the data-layer classes (RangosBL, ValoresBL and several DAL classes) through single-row
 * edits, scalars, bulk copies, command-builder updates, output parameters and transactional
 * rewrites, then reads the rows back with plain SQL to check what reached the database. Comando
 * and Ejecutar bind values to @p0, @p1… by position, so each SQL string must use those names in
 * the same order as its arguments. Each test inserts its own rows under its own id, and some
 * remove them afterwards while others leave them in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using GalleRel;
using LanvoTor;
using NorveVia;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Las llamadas de la capa de datos contra el sustituto de SQL Server con el esquema de Database/.
    /// Usan ids a partir de 9000 para no tocar el catálogo.
    /// </summary>
    [Collection("BaseDatos")]
    public class AccesoDatosTests
    {
        internal static SqlCommand Comando(string sql, params object[] valores)
        {
            var cmd = new SqlCommand(sql);
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, valores[i]);
            return cmd;
        }

        /// <summary>
        /// The affected-row count that ExecuteNoneQuery returns is discarded; a failure reaches the
        /// caller as an exception.
        /// </summary>
        internal static void Ejecutar(BaseDAL dal, string sql, params object[] valores)
        {
            dal.ExecuteNoneQuery(Comando(sql, valores));
        }

        [Fact]
        public void Rangos_InsertarModificarYBorrarDevuelvenLasFilasAfectadas()
        {
            var rangos = new RangosBL();
            var rango = new RangoDL { ID = 9001, ID_Entidad = 9001, ValorMin = 1.5m, ValorMax = 10m, ID_Error = 9001, ID_Funcion = 0, Usuario_Rango = "test" };

            // Insert, Update and Delete return the number of affected rows, so a second Delete of
            // the same row returns 0.
            Assert.Equal(1, rangos.Insert(rango));
            rango.ValorMax = 20.25m;
            Assert.Equal(1, rangos.Update(rango));
            DataRow fila = rangos.SelectAll().Select("ID = 9001").Single();
            // The column comes back as double; 20.25 is exact in binary, so the equality holds
            // without a tolerance.
            Assert.Equal(20.25, (double)fila["ValorMax"]);
            Assert.Equal(9001, (int)fila["ID_Entidad"]);
            Assert.Equal(1, rangos.Delete(rango));
            Assert.Equal(0, rangos.Delete(rango));
            Assert.Empty(rangos.SelectAll().Select("ID = 9001"));
        }

        [Fact]
        public void ComprobarElRango_DevuelveElTextoDelErrorSoloFueraDelRango()
        {
            var dal = new ErroresDAL();
            Ejecutar(dal, "INSERT INTO Errores (ID, Error) VALUES (@p0, @p1)", 9002, "Valor fuera de rango");
            Ejecutar(dal, "INSERT INTO Rangos (ID, ID_Entidad, ValorMin, ValorMax, ID_Error) VALUES (@p0, @p1, @p2, @p3, @p4)", 9002, 9002, 1m, 10m, 9002);
            var preferentes = new List<TVPEntidadValorDL> { new TVPEntidadValorDL(9002, 0, "", 0), new TVPEntidadValorDL(5, 1, "", 3) };
            var valores = new ValoresBL();

            // With the range 1 to 10 stored for entity 9002, 25.5 falls outside and yields the
            // error text, while 7 falls inside and yields an empty string.
            Assert.Equal("Valor fuera de rango", valores.ComprobarElRango(preferentes, 9002, 25.5));
            Assert.Equal("", valores.ComprobarElRango(preferentes, 9002, 7));
        }

        [Fact]
        public void ClaveDuplicada_LlegaComoSqlExceptionConSuNumero()
        {
            var dal = new ErroresDAL();
            Ejecutar(dal, "INSERT INTO Errores (ID, Error) VALUES (@p0, @p1)", 9003, "uno");

            SqlException ex = Assert.Throws<SqlException>(() => Ejecutar(dal, "INSERT INTO Errores (ID, Error) VALUES (@p0, @p1)", 9003, "dos"));
            // 2627 is SQL Server's error number for a primary or unique key violation, so the
            // error number must survive the trip to the client.
            Assert.Equal(2627, ex.Number);
            // Un escalar que falla no se confunde con una consulta sin filas.
            Assert.Throws<SqlException>(() => dal.ExecuteScalar("SELECT Error FROM Errores WHERE"));
        }

        [Fact]
        public void InsertarReglasMasivo_CopiaLasFilasConSqlBulkCopy()
        {
            var dal = new ReglasDAL();
            Ejecutar(dal, "INSERT INTO Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (@p0, @p1, @p2, @p3)", 9004, "prueba", 9004, 1);
            // WHERE 1=2 returns no rows but keeps the table's columns, so NewRow and Rows.Add get
            // the real schema.
            DataTable reglas = dal.GetDataTable("SELECT * FROM Reglas WHERE 1=2");
            DataRow fila = reglas.NewRow();
            fila["ID"] = 9004; fila["ID_Relacion"] = 9004; fila["Descripcion"] = "regla masiva"; fila["Activo"] = true; fila["NegarRegla"] = false;
            reglas.Rows.Add(fila);

            dal.InsertarReglasMasivo(reglas);

            DataRow leida = dal.GetDataTable(Comando("SELECT ID_Relacion, Descripcion, Activo FROM Reglas WHERE ID = @p0", 9004)).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { 9004, "regla masiva", true }, leida.ItemArray);

            DataTable resultados = dal.GetDataTable("SELECT * FROM Reglas_Resultados WHERE 1=2");
            // Rows.Add fills columns in table order; null leaves a nullable column unset.
            resultados.Rows.Add(9004, 9004, 1, 1.5m, null, true, null);
            resultados.Rows.Add(9005, 9004, 2, -12345.6789m, null, false, null);
            dal.InsertarReglasResultadosMasivo(resultados);

            DataTable leidos = dal.GetDataTable(Comando("SELECT ID_Regla, Id_ValorResultado, ValorManual, Activo FROM Reglas_Resultados WHERE ID_Regla = @p0 ORDER BY ID", 9004));
            Assert.Equal(new object[] { 9004, 1, 1.5m, true }, leidos.Rows[0].ItemArray);
            // Negative decimals with four places must be read back unchanged after the bulk copy.
            Assert.Equal(new object[] { 9004, 2, -12345.6789m, false }, leidos.Rows[1].ItemArray);
        }

        [Fact]
        public void EntidadRelacionesQuery_ElCommandBuilderInsertaModificaYBorra()
        {
            var dal = new EntidadRelacionesQueryDAL();
            DataTable dt = dal.Select(9005, 1);
            dt.Rows.Add(9005, 1, "", "Entity9005.ID_Valor = 1", "", "1");
            dt.Rows.Add(9005, 2, "", "", "", "");
            // Both new rows are sent as inserts; the second UpdateDatatable sends one update and
            // one delete from the same table.
            dal.UpdateDatatable(dt);

            dt = dal.SelectAll();
            dt.Select("ID_Entidad = 9005 AND ID_Tipo_Relacion = 1").Single()["whereQuery"] = "Entity9005.ID_Valor = 2";
            dt.Select("ID_Entidad = 9005 AND ID_Tipo_Relacion = 2").Single().Delete();
            dal.UpdateDatatable(dt);

            DataRow[] filas = dal.SelectAll().Select("ID_Entidad = 9005");
            Assert.Equal("Entity9005.ID_Valor = 2", filas.Single()["whereQuery"]);
            // Removes the entity's rows so that later runs start without them.
            dal.EliminarEntidad(9005);
        }

        [Fact]
        public void CopiarRelacion_DevuelveElNuevoIdEnElParametroDeSalida()
        {
            var dal = new RelacionesDAL();
            Ejecutar(dal, "INSERT INTO Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (@p0, @p1, @p2, @p3)", 9006, "original", 9006, 2);

            // The new id is read from the procedure's output parameter and must differ from the
            // source id.
            int nuevo = dal.CopiarMaterial(9006, "copia");

            Assert.NotEqual(9006, nuevo);
            DataRow copia = dal.GetDataTable(Comando("SELECT Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion FROM Relaciones WHERE ID = @p0", nuevo)).Rows.Cast<DataRow>().Single();
            // The copy keeps the target entity and relation type of the original and takes only
            // the new name.
            Assert.Equal(new object[] { "copia", 9006, 2 }, copia.ItemArray);
        }

        [Fact]
        public void UpdateMasivo_DeshaceElBorradoSiFallaLaCopia()
        {
            var dal = new Actualizacion_DAL();
            var errores = new ErroresDAL();
            Ejecutar(errores, "INSERT INTO Errores (ID, Error) VALUES (@p0, @p1)", 9007, "se queda");
            int antes = errores.SelectErrores().Rows.Count;
            // Clone copies the columns but no rows.
            DataTable nuevos = errores.SelectErrores().Clone();
            nuevos.Rows.Add(1, "duplicado");
            // Two rows with ID 1 make the copy fail on the key, so the earlier delete of Errores
            // must be undone.
            nuevos.Rows.Add(1, "duplicado");

            Assert.Equal(1, dal.UpdateMasivo("Errores", nuevos));

            // An unchanged row count, together with row 9007 still present, shows that the delete
            // was rolled back.
            Assert.Equal(antes, errores.SelectErrores().Rows.Count);
            Assert.Single(errores.SelectErrores().Select("ID = 9007"));
        }

        [Fact]
        public void CrearProcFunc_DevuelveMenosUnoSiUnaDefinicionFalla()
        {
            var dal = new Actualizacion_DAL();
            var datos = new DataTable();
            datos.Columns.Add("Type");
            datos.Columns.Add("Name");
            datos.Columns.Add("Definition");
            // "V " is the view type code padded to two characters, in the same form as the type
            // column of sys.objects.
            datos.Rows.Add("V ", "vPrueba9008", "CREATE VIEW vPrueba9008 AS SELECT 1 AS Uno");

            Assert.Equal(0, dal.CrearProcFunc(datos));
            Assert.Equal(1, dal.GetDataTable(Comando("SELECT Uno FROM vPrueba9008")).Rows[0]["Uno"]);
            datos.Rows.Add("V ", "vPrueba9009", "CREATE VIEW vPrueba9009 AS SELEC 1");
            // The second definition does not parse, so the call returns -1 instead of 0.
            Assert.Equal(-1, dal.CrearProcFunc(datos));
            // Drops the view so that no extra object remains in the schema after the test.
            dal.ExecuteNoneQuery(Comando("DROP VIEW vPrueba9008"));
        }
    }
}
