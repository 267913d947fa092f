-- Edición de la lista de materiales tras Construir (AñadirSustituirMaterial, DefinicionMaterial y el borrado del
-- presupuesto): lo que caben las celdas y los transformadores en el edificio, la tensión, las filas de
-- MaterialesNoSustituibles y el catálogo que ejercitan (sobre 05_Catalogo_Construir.sql).

-- Celdas de media tensión en módulos: las que ocupa cada celda (109) y las que caben en cada edificio (110).
-- Los transformadores que caben son el elemento de la característica 68 del edificio (ninguno sin ella).
-- Tensión asignada del primario del transformador (característica 38): su tensión nominal (106) ha de ser la
-- de la aparamenta. Mando de las celdas de línea (71): el motorizado sube el precio (regla de Precio).

INSERT INTO dbo.Caracteristicas (ID_Caracteristica, Nombre, Orden) VALUES
(38, 'Tensión asignada del primario', 6), (71, 'Mando', 7);
INSERT INTO dbo.Materiales (ID_Material, ID_Familia, Nombre, ID_Modelo, Importe, Orden, TipoEsquemaGrafico, Esquema, Imagen) VALUES
(105, 1, 'Tres celdas de línea 24 kV 630 A', 1, 8100, 17, 1, 'celda_linea.png', 'foto_celda_linea.png'),
(142, 4, 'Transformador de distribución en aceite 36 kV/B2', 2, 9800, 18, 5, 'transformador.png', 'foto_transformador.png');
INSERT INTO dbo.EsquemasMateriales (ID, ID_Material, Esquema) VALUES (105, 105, 'celda_linea.png'), (142, 142, 'transformador.png');
-- Sin regla de Material no los elige Construir: se añaden o sustituyen a mano.
INSERT INTO dbo.MaterialesNecesidades (ID_Necesidad, ID_Material, Cubierto, OrdenMaterial) VALUES (41, 105, 0, 2), (45, 142, 0, 2);
INSERT INTO dbo.MaterialesCaracteristicas (ID_Caracteristica, ID_Material) VALUES
(71, 101), (61, 105), (38, 141), (38, 142), (67, 203), (68, 203);
INSERT INTO dbo.Elementos (ID_Elemento, ID_Material, ID_Caracteristica, ValTXTCaracteristica, ValNumCaracteristica, OrdenPreferente, Orden, Cubierta) VALUES
(1012, 101, 71, 'Manual', 0, 1, 1, 1), (1013, 101, 71, 'Motorizado', 1, 2, 2, 0), (1051, 105, 61, '24 kV', 24, 1, 1, 1),
(1414, 141, 38, '20 kV', 20, 1, 1, 1), (1421, 142, 38, '30 kV', 30, 1, 1, 1),
(2032, 203, 67, '400 kVA', 400, 1, 1, 1), (2033, 203, 68, '1', 1, 1, 1, 1);
INSERT INTO dbo.PropiedadesGenerales (ID_PropiedadGeneral, Nombre) VALUES
(109, 'Celdas que ocupa (módulos)'), (110, 'Celdas que caben (módulos)');
INSERT INTO dbo.Propiedades (ID_PropiedadElemento, ID_PropiedadGeneral, ID_Material, ID_Elemento, ValorPropiedad, ValorNumericoPropiedad, OrdenPropiedad) VALUES
(14, 109, 101, 1011, '2', 2, 2), (15, 109, 102, 1020, '1', 1, 2), (16, 109, 103, 1031, '1', 1, 2), (17, 109, 104, 1041, '3', 3, 2),
(18, 109, 105, 1051, '3', 3, 2), (19, 106, 105, 1051, '24', 24, 1), (20, 106, 141, 1414, '24', 24, 2), (21, 106, 142, 1421, '36', 36, 1),
(22, 110, 201, 2015, '3', 3, 3), (23, 110, 202, 2025, '4', 4, 3), (24, 110, 203, 2031, '3', 3, 3), (25, 110, 204, 2041, '3', 3, 3);
-- Añadir: junto a un conjunto compacto (familia 3; aparamenta 1098) sólo caben celdas de las familias 32 y 33
-- (SePuedeAñadir), y la envolvente compacta (203) ya tiene su seccionamiento: no se le añade el edificio 204.
INSERT INTO dbo.MaterialesNoSustituibles (ID_MaterialesNoSustituibles, ID_Material, Id_MaterialEdificio, ID_Necesidad, ID_Familia, TipoAparamenta, NoSustituible, NoBorrar, Añadir) VALUES
(7, NULL, NULL, NULL, 3, 1098, 0, 0, 1), (8, 204, 203, 49, NULL, NULL, 0, 0, 0);
UPDATE dbo.Mensajes SET Mensaje = 'Esta celda no se puede añadir a la aparamenta que ya tiene el proyecto.' WHERE Campo = 'ErrorAnadir1';
UPDATE dbo.Mensajes SET Mensaje = 'Esta celda no cabe en el edificio.' WHERE Campo = 'ErrorAnadir2';
UPDATE dbo.Mensajes SET Mensaje = 'El edificio del centro ya incluye el de seccionamiento.' WHERE Campo = 'ErrorAnadir3';
GO

-- Funciones de MaterialesDAL: reciben los valores de las entidades de Param1.. y después los id que añade el
-- programa. El edificio de la obra es el de la tabla temporal (línea 2), el de transformación (49) primero.

-- Cabe el material nuevo (AñadirSustituirMaterial.Aceptar_Añadir): una celda, si las celdas caben en el
-- edificio; un transformador, si el edificio admite los del proyecto (al menos uno); un edificio, si caben en
-- él las celdas y, salvo el de seccionamiento (46), los transformadores. 1 si cabe (@Elemento no hace falta).
CREATE FUNCTION dbo.MaterialCabeAnadir(@NumTrafos decimal(18,4), @Necesidad int, @Material int, @Elemento int)
RETURNS int
AS
BEGIN
    DECLARE @Linea int
    DECLARE @Edificio int
    DECLARE @Celdas decimal(18,4)
    SELECT @Linea = f.ID_Linea FROM dbo.Materiales m INNER JOIN dbo.Familias f ON f.ID_Familia = m.ID_Familia WHERE m.ID_Material = @Material
    SELECT TOP 1 @Edificio = id_material FROM dbo.TempElementosMateriales WHERE id_linea = 2 ORDER BY id_necesidad DESC
    IF @Linea = 2 SET @Edificio = @Material
    SELECT @Celdas = ISNULL(SUM(ValorNumericoPropiedad), 0) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 109
        AND (ID_Material IN (SELECT id_material FROM dbo.TempElementosMateriales WHERE id_linea = 1) OR @Linea = 1 AND ID_Material = @Material)
    IF @Celdas > ISNULL((SELECT MAX(ValorNumericoPropiedad) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 110 AND ID_Material = @Edificio), 0)
        RETURN 0
    IF @Linea = 14 OR @Linea = 2 AND @Necesidad <> 46
        RETURN CASE WHEN ISNULL((SELECT MAX(ValNumCaracteristica) FROM dbo.Elementos WHERE ID_Material = @Edificio AND ID_Caracteristica = 68), 0)
            >= CASE WHEN @Linea = 14 AND @NumTrafos < 1 THEN 1 ELSE @NumTrafos END THEN 1 ELSE 0 END
    RETURN 1
END
GO
-- La tensión nominal (106) del elemento es la de la aparamenta del centro (sin aparamenta, cualquiera). 1 si lo
-- es. @NumTrafos es el valor que MaterialesDAL pone delante (necesita uno); la comprobación no lo usa.
CREATE FUNCTION dbo.TensionCorrecta(@NumTrafos decimal(18,4), @Material int, @Elemento int)
RETURNS int
AS
BEGIN
    DECLARE @Tension decimal(18,4)
    SELECT @Tension = MAX(ValorNumericoPropiedad) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 106
        AND ID_Material IN (SELECT id_material FROM dbo.TempElementosMateriales WHERE id_linea = 1)
    RETURN CASE WHEN @Tension IS NULL OR EXISTS (SELECT 1 FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 106
        AND ID_Material = @Material AND ID_Elemento = @Elemento AND ValorNumericoPropiedad = @Tension) THEN 1 ELSE 0 END
END
GO
-- Sustituir (EntidadRelacionesQueryBL.CabenMaterialesEdifico): la celda @Material en lugar de la de su necesidad
-- cabe en el edificio, y su elemento de la característica 67 o 68, si lo da, admite la potencia o el número de
-- transformadores del proyecto. Devuelve la celda si cabe, si no 0.
CREATE FUNCTION dbo.EdificioCabenCeldas(@NumTrafos decimal(18,4), @Potencia decimal(18,4), @Necesidad int, @Material int, @Elemento int)
RETURNS int
AS
BEGIN
    DECLARE @Edificio int
    SELECT TOP 1 @Edificio = id_material FROM dbo.TempElementosMateriales WHERE id_linea = 2 ORDER BY id_necesidad DESC
    RETURN CASE WHEN ISNULL((SELECT SUM(ValorNumericoPropiedad) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 109 AND (ID_Material = @Material
            OR ID_Material IN (SELECT id_material FROM dbo.TempElementosMateriales WHERE id_linea = 1 AND id_necesidad <> @Necesidad))), 0)
        <= ISNULL((SELECT MAX(ValorNumericoPropiedad) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 110 AND ID_Material = @Edificio), 0)
        AND NOT EXISTS (SELECT 1 FROM dbo.Elementos WHERE ID_Elemento = @Elemento
            AND ValNumCaracteristica < CASE ID_Caracteristica WHEN 67 THEN @Potencia WHEN 68 THEN @NumTrafos END)
        THEN @Material ELSE 0 END
END
GO
-- Sustituir: el edificio @MaterialNuevo en lugar de @MaterialCelda (necesidad @NecesidadCelda) aloja las celdas
-- de la obra y los transformadores del proyecto, y su elemento de la 67 o la 68 los admite. Devuelve el
-- edificio si caben, si no 0.
CREATE FUNCTION dbo.CeldasCabenEdificio(@NumTrafos decimal(18,4), @Potencia decimal(18,4), @NecesidadCelda int, @MaterialCelda int, @MaterialNuevo int, @ElementoNuevo int)
RETURNS int
AS
BEGIN
    RETURN CASE WHEN ISNULL((SELECT SUM(ValorNumericoPropiedad) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 109 AND ID_Material IN
            (SELECT id_material FROM dbo.TempElementosMateriales WHERE id_linea = 1 AND NOT (id_necesidad = @NecesidadCelda AND id_material = @MaterialCelda))), 0)
        <= ISNULL((SELECT MAX(ValorNumericoPropiedad) FROM dbo.Propiedades WHERE ID_PropiedadGeneral = 110 AND ID_Material = @MaterialNuevo), 0)
        AND ISNULL((SELECT MAX(ValNumCaracteristica) FROM dbo.Elementos WHERE ID_Material = @MaterialNuevo AND ID_Caracteristica = 68), 0) >= @NumTrafos
        AND NOT EXISTS (SELECT 1 FROM dbo.Elementos WHERE ID_Elemento = @ElementoNuevo
            AND ValNumCaracteristica < CASE ID_Caracteristica WHEN 67 THEN @Potencia WHEN 68 THEN @NumTrafos END)
        THEN @MaterialNuevo ELSE 0 END
END
GO
INSERT INTO dbo.Funciones (ID, Funcion, Comentario, Param1, Param2, VisibleReglas, ParametrosNoFijos) VALUES
(14, 'MaterialCabeAnadir', 'Cabe en el edificio el material que se añade.', '18', NULL, 0, 0),
(15, 'TensionCorrecta', 'La tensión del material que se añade es la de la aparamenta.', '18', NULL, 0, 0),
(16, 'EdificioCabenCeldas', 'Cabe en el edificio la celda que sustituye a otra.', '18', '22', 0, 0),
(17, 'CeldasCabenEdificio', 'Caben las celdas y los transformadores en el edificio que sustituye a otro.', '18', '22', 0, 0);
GO

-- Regla de Precio del mando motorizado de las celdas de línea (condición sobre el elemento de la característica
-- 71) y su consulta, como la escribe updateCalculoSQLReglas (05 borra los tipos 5 a 8 antes de éste).
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (151, 'Precio de las celdas de línea según el mando', 101, 8);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (151, 151, 'Mando motorizado', 1, 0);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Caracteristica, Operando, ID_Valor, Activo) VALUES (151, 151, 71, '=', 1013, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, ValorManual, Activo) VALUES (151, 151, NULL, 1500, 1);
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas) VALUES
(101, 8, 'Select 101 ID_Material ,ValorManual', '((ElementoCaract71.ID_Valor in (1013)) and (Id_Regla=151))', '', '0', '');
GO
