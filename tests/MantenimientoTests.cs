/*
 * Tests for the maintenance calls of LanvoTor and GalleRel, run against the shared database. Most
 * tests insert rows, read them back, change them and delete them, asserting affected-row counts of
 * 1. Tests that need tables with no business call seed them with raw SQL through
 * AccesoDatosTests.Ejecutar and Comando. The rule tests build a preferred-value list with
 * Preferentes for each pair in Casos. They then check that the database-side calls give the same
 * result as the in-program calculation in EntidadRelacionesQueryBL. The "BaseDatos" collection
 * keeps xUnit from running these tests in parallel with the other classes that share that
 * database.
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
    /// Las llamadas de LanvoTor y GalleRel que no tienen pantalla: mantenimiento del catálogo, copia de materiales,
    /// procedimientos de reglas (frente al cálculo en C# del programa), versiones, usuarios, estadísticas,
    /// histórico y actualización desde el servidor. Las filas de prueba usan ids a partir de 9100.
    /// </summary>
    [Collection("BaseDatos")]
    public class MantenimientoTests
    {
        [Fact]
        public void SeccionYGrupo_SeInsertanLeenModificanYBorran()
        {
            var secciones = new SeccionesBL();
            var grupos = new GruposBL();
            var seccion = new SeccionDL(9100, "Sección de prueba", 91, true) { ModificadoPor = "test" };
            var grupo = new GrupoDL(9100, 9100, "Grupo de prueba", 1, true, "test");

            // The section goes in before the group, and the group is later read back through
            // SelectGruposPorSeccion(9100), so the group's rows depend on that section existing.
            Assert.Equal(1, secciones.Insert(seccion));
            Assert.Equal(1, grupos.Insert(grupo));
            Assert.Equal("Sección de prueba", secciones.SelectAllList().Single(s => s.ID == 9100).Nombre);
            seccion.Nombre = "Sección cambiada";
            grupo.Nombre = "Grupo cambiado";
            Assert.Equal(1, secciones.UpdateAll(seccion));
            Assert.Equal(1, grupos.UpdateAll(grupo));
            Assert.Equal("Sección cambiada", secciones.ObtenerNombreSecciones(9100));
            // SelectGruposPorSeccion returns a DataTable, so the name is read from its NGrupo
            // column; Single also asserts that section 9100 has exactly one group.
            Assert.Equal("Grupo cambiado", grupos.SelectGruposPorSeccion(9100).Rows.Cast<DataRow>().Single()["NGrupo"]);
            // Deletion runs in reverse order, group before section. Once both are gone,
            // TieneGrupos(9100) must report 0.
            Assert.Equal(1, grupos.Delete(grupo));
            Assert.Equal(1, secciones.Delete(seccion));
            Assert.Equal(0, secciones.TieneGrupos(9100));
            Assert.DoesNotContain(secciones.SelectAllList(), s => s.ID == 9100);
        }

        [Fact]
        public void EntidadYValor_SeInsertanLeenModificanYBorran()
        {
            var entidades = new EntidadesBL();
            var valores = new ValoresBL();
            // The entity's preferred value id 91010 is the id of the value inserted next, so the
            // pair stays consistent while both exist.
            var entidad = new EntidadDL(9101, "Entidad de prueba", "enumerado", 1, 1, 1, true, true, 91010, 0, false, "") { ModificadoPor = "test" };
            var valor = new ValorDL { ID_Valor = 91010, ID_EntidadValor = 9101, Descripcion = "Uno", Valor = "1", ValorNumerico = 1, ToolTip = "", Imagen = "", OrdenValor = 1, Valor_Visible = true, ModificadoPor = "test" };

            Assert.Equal(1, entidades.Insert(entidad));
            Assert.Equal(1, valores.Insert(valor));
            Assert.Equal("Uno", valores.SelectValor(9101, 91010).Descripcion);
            entidad.Nombre = "Entidad cambiada";
            // 2.5 checks that the fractional part of ValorNumerico survives the update and the
            // read in SelectValor.
            valor.ValorNumerico = 2.5m;
            Assert.Equal(1, entidades.UpdateAll(entidad));
            Assert.Equal(1, valores.UpdateAll(valor));
            Assert.Equal("Entidad cambiada", entidades.ObtenerNombreEntidad(9101));
            Assert.Equal(2.5m, valores.SelectValor(9101, 91010).ValorNumerico);
            // With one value stored, TieneValores counts 1. The value is deleted before the
            // entity, and the count then drops to 0.
            Assert.Equal(1, entidades.TieneValores(9101));
            Assert.Equal(1, valores.Delete(valor));
            Assert.Equal(1, entidades.Delete(entidad));
            Assert.Equal(0, entidades.TieneValores(9101));
            // SelectEntidadByID returns a DataTable, so an empty Rows collection is how "not
            // found" shows here.
            Assert.Empty(entidades.SelectEntidadByID(9101).Rows);
        }

        [Fact]
        public void MaterialYTexto_SeInsertanLeenModificanYBorran()
        {
            var materiales = new MaterialesBL();
            var textos = new TextosBL();
            var material = new MaterialDL { ID_Material = 9102, ID_Familia = 9102, Nombre_Material = "Material de prueba", ID_Modelo = 9102, Importe = 120.5m, Orden = 1, ModificadoPorMateriales = "test" };
            var texto = new TextoDL { ID_Texto = 9102, NombreTexto = "Texto de prueba", OrdenTexto = 1, MemoTexto = "Memoria", ModificadoPor = "test" };

            Assert.Equal(1, materiales.InsertMaterial(material));
            Assert.Equal(1, textos.Insert(texto));
            Assert.Equal("Material de prueba", materiales.ObtenerNombreMaterial(9102));
            Assert.True(textos.comprobarExiste(9102));
            material.Importe = 99m;
            texto.MemoTexto = "Memoria cambiada";
            Assert.Equal(1, materiales.UpdateAllMaterial(material));
            // Texts are updated through Modificar, not UpdateAll, and their memo is read back on
            // its own with SelectMemoByID.
            Assert.Equal(1, textos.Modificar(texto));
            // ObteneTodosrMateriales returns a DataTable, which is filtered with a
            // DataTable.Select expression; Importe comes back boxed and is cast to decimal before
            // comparing with 99.
            Assert.Equal(99m, (decimal)materiales.ObteneTodosrMateriales().Select("ID_Material = 9102").Single()["Importe"]);
            Assert.Equal("Memoria cambiada", textos.SelectMemoByID(9102));
            Assert.Equal(1, materiales.DeleteMaterial(material));
            // TextosBL.Delete takes the id, while MaterialesBL.DeleteMaterial takes the whole
            // object.
            Assert.Equal(1, textos.Delete(9102));
            Assert.Empty(materiales.ObtenerMaterial(9102).Rows);
            Assert.False(textos.comprobarExiste(9102));
        }

        [Fact]
        public void ListasDeMateriales_LlevanSuLineaYUnNombreVacio()
        {
            var materiales = new MaterialesBL();
            // Family 7 is used by other tests with catalog data, and the name is deliberately
            // empty.
            var material = new MaterialDL { ID_Material = 9107, ID_Familia = 7, Nombre_Material = "", ID_Modelo = 9107, Importe = 1m, Orden = 1, ModificadoPorMateriales = "test" };
            Assert.Equal(1, materiales.InsertMaterial(material));

            // An empty material name comes back as null in the needs-window grid list, not as an
            // empty string.
            Assert.Null(materiales.ObtenerListaGridVentanaNecesidadesMateriales().Single(m => m.ID_Material == 9107).Nombre);
            // Material 201 belongs to the loaded catalog; ObtenerListaMateriales must carry its
            // line id, 2.
            Assert.Equal(2, materiales.ObtenerListaMateriales().Single(m => m.ID_Material == 201).ID_Linea);
            Assert.Equal(1, materiales.DeleteMaterial(material));
        }

        [Fact]
        public void MaterialNoSustituible_SeModificaConSuAñadir()
        {
            var materiales = new MaterialesBL();
            var regla = new MaterialesNoSustituiblesDL { ID_MaterialesNoSustituibles = 9108, ID_Familia = 7, Añadir = false };
            Assert.Equal(1, materiales.InsertMaterialNoSustituible(regla));

            regla.Añadir = true;
            Assert.Equal(1, materiales.UpdateMaterialNoSustituible(regla));
            // The stored column is read with raw SQL to confirm that Añadir was written as true;
            // the cell is a boxed bool.
            Assert.Equal(true, new MaterialesDAL().GetDataTable(AccesoDatosTests.Comando("SELECT Añadir FROM MaterialesNoSustituibles WHERE ID_MaterialesNoSustituibles = @p0", 9108)).Rows[0][0]);
            Assert.Equal(1, materiales.DeleteMaterialNoSustituible(regla));
        }

        [Fact]
        public void ObtenerQueryResultadosMaterial_LasFamiliasDeUnaReglaNoPasanALaSiguiente()
        {
            // Relation 9109, of type 6, has two active rules. Rule 9109 has a family condition
            // (family 7 = value 201) and rule 9110 has an entity condition (entity 12 = value
            // 651).
            var dal = new ReglasDAL();
            // El objetivo es una necesidad que Relaciones lee junto a la entidad con su mismo id.
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Entidades (ID_Entidad, Entidad) VALUES (9109, 'prueba')");
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Necesidades (ID_Necesidad, Nombre) VALUES (9109, 'prueba')");
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (@p0, @p1, @p2, @p3)", 9109, "prueba", 9109, 6);
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Reglas (ID, ID_Relacion, Activo, NegarRegla) VALUES (9109, 9109, 1, 0), (9110, 9109, 1, 0)");
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Reglas_Condiciones (ID, ID_Regla, ID_Familia, Operando, ID_Valor, Activo) VALUES (@p0, @p0, @p1, @p2, @p3, 1)", 9109, 7, "=", 201);
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (@p0, @p0, @p1, @p2, @p3, 1)", 9110, 12, "=", 651);

            // Builds the SQL text for relation 9109; the second argument is 0.
            string sql = new EntidadResultadosTempBL().ObtenerQueryResultadosMaterial(9109, 0);

            // The family filter of rule 9109 must appear in the text. None of it may appear from
            // the "r.ID=9109" marker onward, which is where rule 9110, with only an entity
            // condition, is written.
            Assert.Contains("ID_Material in (201)", sql);
            Assert.DoesNotContain("ID_Material in (201)", sql.Substring(sql.IndexOf("r.ID=9109")));
            // Cleanup runs in reverse dependency order: conditions, rules, relation, necessity,
            // entity.
            AccesoDatosTests.Ejecutar(dal, "DELETE FROM Reglas_Condiciones WHERE ID_Regla IN (9109, 9110)");
            AccesoDatosTests.Ejecutar(dal, "DELETE FROM Reglas WHERE ID_Relacion = 9109");
            AccesoDatosTests.Ejecutar(dal, "DELETE FROM Relaciones WHERE ID = 9109");
            AccesoDatosTests.Ejecutar(dal, "DELETE FROM Necesidades WHERE ID_Necesidad = 9109");
            AccesoDatosTests.Ejecutar(dal, "DELETE FROM Entidades WHERE ID_Entidad = 9109");
        }

        [Fact]
        public void CopiarMaterial_CopiaElMaterialConSusFilasYDevuelveSuId()
        {
            var dal = new MaterialesDAL();
            // Material 9103 gets exactly one row in each dependent table, so the join below yields
            // one row only if every table was copied.
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Materiales (ID_Material, ID_Familia, Nombre, Importe) VALUES (@p0, @p1, @p2, @p3)", 9103, 9103, "original", 10m);
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO MaterialesCaracteristicas (ID_Caracteristica, ID_Material) VALUES (@p0, @p1)", 9103, 9103);
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Elementos (ID_Elemento, ID_Material, ID_Caracteristica, ValTXTCaracteristica) VALUES (@p0, @p1, @p2, @p3)", 9103, 9103, 9103, "24 kV");
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Propiedades (ID_PropiedadElemento, ID_PropiedadGeneral, ID_Material, ID_Elemento, ValorPropiedad) VALUES (@p0, @p1, @p2, @p3, @p4)", 9103, 1, 9103, 9103, "rojo");
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO MaterialesNecesidades (ID_Necesidad, ID_Material, Cubierto, OrdenMaterial) VALUES (@p0, @p1, @p2, @p3)", 9103, 9103, true, 1);
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO Planos (ID, ID_Material, Nombre) VALUES (@p0, @p1, @p2)", 9103, 9103, "plano.dwg");
            AccesoDatosTests.Ejecutar(dal, "INSERT INTO EsquemasMateriales (ID, ID_Material, Esquema) VALUES (@p0, @p1, @p2)", 9103, 9103, "esquema");

            // CopiarMaterial takes the source id and the new name, and returns the id of the copy.
            int nuevo = new MaterialesBL().CopiarMaterial(9103, "copia");

            Assert.Equal("copia", new MaterialesBL().ObtenerNombreMaterial(nuevo));
            // Every join is on the new material id. Single fails if any dependent table has no
            // copied row, or has more than one.
            DataRow copia = dal.GetDataTable(AccesoDatosTests.Comando("SELECT m.ID_Familia, m.Importe, e.ValTXTCaracteristica, p.ValorPropiedad, n.ID_Necesidad, l.Nombre, s.Esquema, c.ID_Caracteristica FROM Materiales m " +
                "JOIN Elementos e ON e.ID_Material = m.ID_Material JOIN Propiedades p ON p.ID_Elemento = e.ID_Elemento AND p.ID_Material = m.ID_Material " +
                "JOIN MaterialesNecesidades n ON n.ID_Material = m.ID_Material JOIN Planos l ON l.ID_Material = m.ID_Material " +
                "JOIN EsquemasMateriales s ON s.ID_Material = m.ID_Material JOIN MaterialesCaracteristicas c ON c.ID_Material = m.ID_Material WHERE m.ID_Material = @p0", nuevo)).Rows.Cast<DataRow>().Single();
            // ItemArray follows the SELECT order. The ids 9103 for need and characteristic show
            // that the copy keeps the original references, and only the material id changes.
            Assert.Equal(new object[] { 9103, 10m, "24 kV", "rojo", 9103, "plano.dwg", "esquema", 9103 }, copia.ItemArray);
        }

        // Lista de valores preferentes como la arma el programa al empezar (Program.VentanaPrincipal), con
        // el tipo de centro (12) y la potencia (22) dados.
        static List<TVPEntidadValorDL> Preferentes(int tipoCentro, int potencia)
        {
            // All values are loaded once as a DataTable, so each entity's numeric value is a
            // filter on it rather than a new query.
            var valores = new ValoresBL().SelectAll();
            return new EntidadesBL().ObtenerTodasEntidades().Select(e =>
            {
                // Entity 12 takes tipoCentro, entity 22 takes potencia, and every other entity
                // keeps its own IDValorPreferente.
                int id = e.IDEntidad == 12 ? tipoCentro : e.IDEntidad == 22 ? potencia : e.IDValorPreferente;
                // Single throws if the chosen id has no value row, so every id in Casos must exist
                // in the catalog.
                double numero = Convert.ToDouble(valores.Select("ID_Valor = " + id).Single()["ValorNumerico"]);
                // Valor is the numeric value as text; for example, a ValorNumerico of 400 gives
                // "400".
                return new TVPEntidadValorDL(e.IDEntidad, id, numero.ToString(), numero);
            }).ToList();
        }

        /// <summary>
        /// Each pair holds a type-of-centre value for entity 12 and a power value for entity 22.
        /// The four combinations are passed to Preferentes by every comparison test.
        /// </summary>
        static readonly int[][] Casos = { new[] { 651, 222 }, new[] { 651, 223 }, new[] { 652, 223 }, new[] { 653, 221 } };

        /// <summary>
        /// Flattens a preferred value to "entity:value:text:number" so that sequences can be
        /// compared by content.
        /// </summary>
        static string Texto(TVPEntidadValorDL v) => v.IDEntidad + ":" + v.IDValorPreferente + ":" + v.Valor + ":" + v.ValorNumerico;

        [Fact]
        public void ObtenerTodasEntidades_DaLasEntidadesConSuGrupoYPreferente()
        {
            List<EntidadDL> todas = new EntidadesBL().ObtenerTodasEntidades();
            DataTable tabla = new EntidadesBL().SelectAllDataTable();

            // Both id lists are ordered before comparing, because the list and the DataTable need
            // not share an order.
            Assert.Equal(tabla.Rows.Cast<DataRow>().Select(r => (int)r["ID_Entidad"]).OrderBy(i => i), todas.Select(e => e.IDEntidad).OrderBy(i => i));
            // The visible-by-default call must return the same ids, in the same order, as
            // filtering the full list.
            Assert.Equal(todas.Where(e => e.VisiblePorDefecto).Select(e => e.IDEntidad), new EntidadesBL().ObtenerEntidadesVisiblePorDefecto().Select(e => e.IDEntidad));
            EntidadDL potencia = todas.Single(e => e.IDEntidad == 22);
            // Entity 22 is in group 3 and section 2, is hidden by default, and has preferred value
            // 222 with numeric value 400.
            Assert.Equal(new object[] { 3, 2, false, 222, 400.0 }, new object[] { potencia.IDGrupoEntidad, potencia.IDSeccionEntidad, potencia.VisiblePorDefecto, potencia.IDValorPreferente, potencia.ValorNumerico });
        }

        [Fact]
        public void ObtenerValoresPosibilesV2_DaLoMismoQueElCalculoDelPrograma()
        {
            // Every entity id is passed, wrapped in TVPIntegerDL.
            List<TVPIntegerDL> ids = new EntidadesBL().ObtenerTodasEntidades().Select(e => new TVPIntegerDL(e.IDEntidad)).ToList();
            foreach (int[] caso in Casos)
            {
                List<TVPEntidadValorDL> preferentes = Preferentes(caso[0], caso[1]);
                // The description and tooltip are included in the text, so a difference in either
                // one fails the comparison.
                Func<ValorPosibleDL, string> texto = v => v.IDEntidad + ":" + v.IDValor + ":" + v.Valor + ":" + v.ValorNumerico + ":" + v.Descripcion + ":" + v.ToopTip;

                // There is no OrderBy here, so both calculations must also return the values in
                // the same order.
                Assert.Equal(new EntidadRelacionesQueryBL().ObtenerValoresPosibleDeEntidades(ids, preferentes).Select(texto),
                    new ValoresBL().ObtnerValoresPosibleDeEntidades(ids, preferentes).Select(texto));
            }
        }

        [Fact]
        public void ObtenerEntidadesVisiblesV2_DaLoMismoQueElCalculoDelPrograma()
        {
            // Only entities hidden by default are passed, and the returned ids are compared in
            // order.
            List<TVPIntegerDL> ocultas = new EntidadesBL().ObtenerTodasEntidades().Where(e => !e.VisiblePorDefecto).Select(e => new TVPIntegerDL(e.IDEntidad)).ToList();
            foreach (int[] caso in Casos)
            {
                List<TVPEntidadValorDL> preferentes = Preferentes(caso[0], caso[1]);

                Assert.Equal(new EntidadRelacionesQueryBL().ObtenerEntidadesVisibles(ocultas, preferentes).Select(i => i.ID),
                    new EntidadesBL().ObtenerEntidadesVisibles(ocultas, preferentes).Select(i => i.ID));
            }
        }

        [Fact]
        public void ObtenerImagenesDeEntidadesV2_DaLoMismoQueElCalculoDelPrograma()
        {
            List<TVPIntegerDL> conImagen = new EntidadesBL().ObtenerTodasEntidades().Where(e => e.TieneImagen).Select(e => new TVPIntegerDL(e.IDEntidad)).ToList();
            foreach (int[] caso in Casos)
            {
                List<TVPEntidadValorDL> preferentes = Preferentes(caso[0], caso[1]);
                Func<EntidadImagenValorDL, string> texto = i => i.IDEntidad + ":" + i.IDValor + ":" + i.NombreImagen;

                // Both image lists are sorted, because only their content must match. The
                // EntidadesBL call takes only the preferred values, not the entity list.
                Assert.Equal(new EntidadRelacionesQueryBL().ObtenerImagenesDeEntidades(conImagen, preferentes).Select(texto).OrderBy(s => s),
                    new EntidadesBL().ObtenerImagenesDeEntidades(preferentes).Select(texto).OrderBy(s => s));
            }
        }

        [Fact]
        public void ObtenerValoresPreferentesEntidadesV2YV3_DanLoMismoQueElCalculoDelPrograma()
        {
            // Entities without preferred-value rules are left out, so only entities that have
            // rules reach the three calls.
            List<int> sinReglas = new EntidadesBL().EntitiesWithNoRulesPreferentes();
            List<TVPIntegerDL> conReglas = new EntidadesBL().ObtenerTodasEntidades().Where(e => !sinReglas.Contains(e.IDEntidad)).Select(e => new TVPIntegerDL(e.IDEntidad)).ToList();
            foreach (int[] caso in Casos)
            {
                // The in-program result is sorted by entity; the V2 and V3 calls must already
                // return that order.
                var programa = new EntidadRelacionesQueryBL().ObtenerEntidadesPreferentes(conReglas, Preferentes(caso[0], caso[1])).OrderBy(v => v.IDEntidad).Select(Texto).ToList();

                // Each call gets a fresh list from Preferentes, so no call receives a list that
                // another call has already used.
                Assert.Equal(programa, new EntidadesBL().ObtenerEntidadesPreferentes(conReglas, Preferentes(caso[0], caso[1])).Select(Texto));
                Assert.Equal(programa, new EntidadesBL().ObtenerEntidadesPreferentes3(conReglas, Preferentes(caso[0], caso[1])).Select(Texto));
            }
        }

        [Fact]
        public void CalcularValoresPreferentesEntidadPrimera_DerivaLaCacheDeLosResultadosDeLasReglas()
        {
            var temporal = new EntidadResultadosTempBL();
            var consultas = new EntidadRelacionesQueryDAL();
            // Relation 2 is set up before the cache is computed. EliminarRelacion(2) below removes
            // it, and the second computation must then leave the cache empty.
            temporal.updateRelacion(2);

            temporal.CalcularValoresPreferentesEntidadPrimera();

            // The cache holds one row per result of the rules: target entity 18 takes value 180
            // when entity 12 is 653, and value 182 when entity 12 is 651.
            Assert.Equal(new[] { "18:180:12:653", "18:182:12:651" }, consultas.SelectEntidadRelacionesQueryCache().Rows.Cast<DataRow>()
                .Select(r => r["ID_EntidadObjetivo"] + ":" + r["ID_ValorPreferenteEntidadObjetivo"] + ":" + r["ID_Entidad"] + ":" + r["ID_ValorPreferente"]).OrderBy(s => s));
            temporal.EliminarRelacion(2);
            temporal.CalcularValoresPreferentesEntidadPrimera();
            Assert.Empty(consultas.SelectEntidadRelacionesQueryCache().Rows);
        }

        [Fact]
        public void Versiones_SeInsertanLeenModificanYBorranConSusImagenes()
        {
            var versiones = new VersionesBL();
            var version = new VersionDL { ID_Version = 9104, Version = "9.1.4", Observaciones = "prueba", Fecha = new DateTime(2030, 1, 2), Link = "http://127.0.0.1/", ModificadoPor = "test" };
            var imagen = new Actualizacion_DL { ID = 9104, Nombre = "logo", Imagen = new byte[] { 1, 2, 3 }, Formato = "png", Tipo = "prueba", ID_Version = 9104 };

            Assert.Equal(1, versiones.Insert(version));
            version.Observaciones = "cambiada";
            Assert.Equal(1, versiones.UpdateVersion(version));
            Assert.Equal("cambiada", versiones.Select(version).Rows[0]["Observaciones"]);
            // A range of one day on each side of the version date finds exactly that one version.
            Assert.Single(versiones.ObtenerVersionesFecha(new DateTime(2030, 1, 1), new DateTime(2030, 1, 3)).Rows);
            // maxVersion returns the highest ID_Version, and MaxVersion on Actualizacion_BL
            // returns the row, whose Version text is checked.
            Assert.Equal(9104, versiones.maxVersion());
            Assert.Equal("9.1.4", new Actualizacion_BL().MaxVersion()["Version"]);
            // insertImagen returns 0 here, not an affected-row count; the image is then read back
            // to confirm it was stored.
            Assert.Equal(0, versiones.insertImagen(imagen, "test"));
            Assert.Equal(9104, versiones.maxActualizacion());
            Assert.Equal(new byte[] { 1, 2, 3 }, new Actualizacion_BL().SelectDatosImg(9104).Rows[0]["Imagen"]);
            Assert.Equal(1, versiones.DeleteVersion(version));
            Assert.Empty(versiones.Select(version).Rows);
            // The image row in Actualizacion is removed with raw SQL after the version is deleted.
            AccesoDatosTests.Ejecutar(new ErroresDAL(), "DELETE FROM Actualizacion WHERE ID = @p0", 9104);
        }

        [Fact]
        public void Usuarios_SeInsertanIdentificanModificanYBorran()
        {
            var usuarios = new UsuariosBL();
            var usuario = new UsuarioDL { ID_Usuario = 9105, Nombre = "Ana", Apellidos = "Prueba", Login = "ana", Contraseña = "secreta", ModificadoPor = "test" };

            Assert.Equal(1, usuarios.Insert(usuario));
            // Select matches on login and password together, so a wrong password returns no rows.
            Assert.Single(usuarios.Select("ana", "secreta").Rows);
            Assert.Empty(usuarios.Select("ana", "otra").Rows);
            usuario.Contraseña = "nueva";
            Assert.Equal(1, usuarios.Update(usuario));
            Assert.Single(usuarios.Select("ana", "nueva").Rows);
            // A separate instance sets the session context and reads it back.
            var sesion = new UsuariosBL();
            sesion.setContextInfo("ana");
            // The context comes back padded with NUL characters, which are trimmed before
            // comparing.
            Assert.Equal("ana", sesion.getContextInfo().TrimEnd('\0'));
            Assert.Equal(1, usuarios.Delete(usuario));
            Assert.Empty(usuarios.SelectUsuario("ana").Rows);
        }

        [Fact]
        public void Estadisticas_SeInsertanYActualizan()
        {
            var estadisticas = new EstadisticasBL();
            // A new Guid per run keeps this client apart from rows left by earlier runs.
            var cliente = Guid.NewGuid();
            var estadistica = new EstadisticaDL { Id_cliente = cliente, Fecha = new DateTime(2030, 2, 1), Cantidad_proyectos = 3 };

            Assert.Equal(1, estadisticas.Insert(estadistica));
            estadistica.Cantidad_proyectos = 5;
            Assert.Equal(1, estadisticas.Update(estadistica));
            DataTable tabla = estadisticas.SelectAll();
            // The DataTable columns are lower-case, and the row is found by the Guid's text in a
            // Select filter.
            Assert.Equal(5, tabla.Select("id_cliente = '" + cliente + "'").Single()["cantidad_proyectos"]);
        }

        [Fact]
        public void Historico_SeAnotaConsultaPorFechasYTablaYSeBorra()
        {
            var historico = new HistoricoBL();
            // The entry is stamped at ten o'clock on that day, and a search from that day to the
            // same day still finds it, so the end date covers the whole day.
            var dia = new DateTime(2031, 3, 4);
            var cambio = new HistoricoDL { Tipo = "U", Tabla = "Valores", ValorOriginal = "1", ValorNuevo = "2", Fecha = dia.AddHours(10), Usuario = "test" };

            Assert.Equal(1, historico.Insert(cambio));
            DataRow fila = historico.ObtenerHistorico(dia, dia).Rows.Cast<DataRow>().Single();
            Assert.Single(historico.ObtenerHistoricoFecha("Valores", dia, dia).Rows);
            // ObtenerHistoricoFecha also filters on the table name, so "Reglas" finds nothing for
            // an entry on "Valores".
            Assert.Empty(historico.ObtenerHistoricoFecha("Reglas", dia, dia).Rows);
            Assert.Contains("Valores", historico.ObtenerNombresTablas().Rows.Cast<DataRow>().Select(r => r["name"]));
            // The update carries only the id and the observation; the observation is read back to
            // confirm it.
            Assert.Equal(1, historico.Update(new HistoricoDL { ID_Historico = (int)fila["ID_Historico"], Observacion = "revisado" }));
            Assert.Equal("revisado", historico.ObtenerHistorico(dia, dia).Rows[0]["Observacion"]);
            // The delete range runs from the day to the next day and removes the single entry.
            Assert.Equal(1, historico.Delete(dia, dia.AddDays(1)));
        }

        [Fact]
        public void Actualizacion_CambiaUnaTablaEnUnaTransaccionYVuelveACheckearSusClaves()
        {
            var actualizacion = new Actualizacion_BL();
            var er = new ERDAL();
            // A snapshot of ER is taken first; it is used to restore the table at the end.
            DataTable original = er.GetDataTable("SELECT * FROM ER");
            DataTable servidor = original.Copy();
            // The extra row, 9106, is for entity 12 and makes the server copy break the table's
            // keys.
            servidor.Rows.Add(9106, 12, "servidor");

            // Constraints are switched off first, so the truncate and reload accept the breaking
            // row; TruncarActualizarTabla returns 0 when it succeeds.
            actualizacion.DesactivarRestricciones(new List<string> { "ER" });
            Assert.Equal(0, actualizacion.TruncarActualizarTabla("ER", servidor));
            Assert.Equal(original.Rows.Count + 1, er.GetDataTable("SELECT * FROM ER").Rows.Count);
            // Switching constraints back on rechecks the existing rows, so the extra row makes it
            // throw SqlException.
            Assert.Throws<SqlException>(() => actualizacion.ActivarRestricciones(new List<string> { "ER" }));
            // The original rows are loaded back, and only then can constraints be switched on
            // again.
            Assert.Equal(0, actualizacion.TruncarActualizarTabla("ER", original));
            actualizacion.ActivarRestricciones(new List<string> { "ER" });
            Assert.Equal(original.Rows.Count, er.GetDataTable("SELECT * FROM ER").Rows.Count);
        }
    }
}
