-- Procedimientos y funciones de Construir: necesidades por grupos, cálculo de los edificios y de la puesta a
-- tierra, y las funciones que nombran las reglas y el presupuesto (catálogo en 05_Catalogo_Construir.sql).

-- Resultado de EdificiosCalcular: si cada edificio vale para el proyecto; lo lee dimEdificioValida.
CREATE TABLE dbo.EdificiosCalculos (
    ID_Material int NOT NULL PRIMARY KEY,
    Valido bit NOT NULL)
GO

-- Todas las necesidades con su grupo, por orden de grupo y de necesidad.
CREATE PROCEDURE dbo.ObtenerNecesidadesGruposOrdenado
AS
BEGIN
    SELECT n.ID_Necesidad, n.ID_GrupoNecesidades, n.Nombre AS Necesidad, g.Nombre AS Grupo, n.Compuesta
    FROM dbo.Necesidades n
    INNER JOIN dbo.GrupoNecesidades g ON g.ID_GrupoNecesidades = n.ID_GrupoNecesidades
    ORDER BY g.Orden, n.Orden
END
GO
-- Las de los grupos de puesta a tierra: grupos con alguna necesidad que cubre un electrodo (material con
-- configuración en MaterialConexionATierra).
CREATE PROCEDURE dbo.ObtenerNecesidadesPicasGruposOrdenado
AS
BEGIN
    SELECT n.ID_Necesidad, n.ID_GrupoNecesidades, n.Nombre AS Necesidad, g.Nombre AS Grupo, n.Compuesta
    FROM dbo.Necesidades n
    INNER JOIN dbo.GrupoNecesidades g ON g.ID_GrupoNecesidades = n.ID_GrupoNecesidades
    WHERE n.ID_GrupoNecesidades IN (SELECT x.ID_GrupoNecesidades FROM dbo.Necesidades x
        INNER JOIN dbo.MaterialesNecesidades mn ON mn.ID_Necesidad = x.ID_Necesidad
        INNER JOIN dbo.MaterialConexionATierra t ON t.ID_Material = mn.ID_Material)
    ORDER BY g.Orden, n.Orden
END
GO
-- Las de los grupos de edificios: grupos con alguna necesidad que cubre un material de la línea Edificio (2).
CREATE PROCEDURE dbo.ObtenerNecesidadesEdificiosGruposOrdenado
AS
BEGIN
    SELECT n.ID_Necesidad, n.ID_GrupoNecesidades, n.Nombre AS Necesidad, g.Nombre AS Grupo, n.Compuesta
    FROM dbo.Necesidades n
    INNER JOIN dbo.GrupoNecesidades g ON g.ID_GrupoNecesidades = n.ID_GrupoNecesidades
    WHERE n.ID_GrupoNecesidades IN (SELECT x.ID_GrupoNecesidades FROM dbo.Necesidades x
        INNER JOIN dbo.MaterialesNecesidades mn ON mn.ID_Necesidad = x.ID_Necesidad
        INNER JOIN dbo.Materiales m ON m.ID_Material = mn.ID_Material
        INNER JOIN dbo.Familias f ON f.ID_Familia = m.ID_Familia
        WHERE f.ID_Linea = 2)
    ORDER BY g.Orden, n.Orden
END
GO

-- Edificios, con los materiales ya elegidos (TempElementosMateriales): un edificio (línea 2) vale si aloja
-- tantos transformadores como pide el proyecto (entidad 18 contra su característica 68) y admite la potencia
-- del transformador elegido (elemento de su característica 66 contra la 67 del edificio).
CREATE PROCEDURE dbo.EdificiosCalcular
    @EVP dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    DECLARE @Trafos decimal(18,4)
    DECLARE @Potencia decimal(18,4)
    SELECT @Trafos = ValorNumerico FROM @EVP WHERE Id_Entidad = 18
    SELECT @Potencia = MAX(e.ValNumCaracteristica) FROM dbo.TempElementosMateriales t
        INNER JOIN dbo.Elementos e ON e.ID_Elemento = t.id_elemento
        WHERE t.id_linea = 14 AND t.id_caracteristica = 66
    DELETE FROM dbo.EdificiosCalculos
    INSERT INTO dbo.EdificiosCalculos (ID_Material, Valido)
    SELECT n.ID_Material, CASE WHEN n.ValNumCaracteristica = @Trafos AND p.ValNumCaracteristica >= ISNULL(@Potencia, 0) THEN 1 ELSE 0 END
    FROM dbo.Elementos n
    INNER JOIN dbo.Elementos p ON p.ID_Material = n.ID_Material AND p.ID_Caracteristica = 67
    INNER JOIN dbo.Materiales m ON m.ID_Material = n.ID_Material
    INNER JOIN dbo.Familias f ON f.ID_Familia = m.ID_Familia
    WHERE n.ID_Caracteristica = 68 AND f.ID_Linea = 2
END
GO
-- Regla de los materiales de edificio: 1 si vale el edificio dueño del elemento (el de su característica 66).
CREATE FUNCTION dbo.dimEdificioValida(@ID_Elemento int)
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(*) FROM dbo.EdificiosCalculos c INNER JOIN dbo.Elementos e ON e.ID_Material = c.ID_Material
        WHERE e.ID_Elemento = @ID_Elemento AND c.Valido = 1)
END
GO

-- Puesta a tierra de protección por el método UNESA. Primera pasada: datos del terreno (resistividad de
-- proyecto, 400 Ω·m) y tensiones admisibles (MIE-RAT 13, t = 0,5 s, K = 72, n = 1, suelo de hormigón de
-- 3000 Ω·m): de paso 10·K/t·(1 + 6ρ/1000) y de contacto en el acceso 10·K/t·(1 + (3ρ + 3·3000)/1000).
-- Deja una sola fila, aún sin electrodo.
CREATE PROCEDURE dbo.PicasCalcular
    @EVP dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    DECLARE @Ro decimal(18,4)
    SET @Ro = 400
    DELETE FROM dbo.PicasCalculos
    INSERT INTO dbo.PicasCalculos (Resistividad, TensionPasoAdmisible, TensionContactoAdmisible, Error)
    VALUES (@Ro, 1440 * (1 + 6 * @Ro / 1000), 1440 * (1 + (3 * @Ro + 9000) / 1000), 0)
END
GO
-- Segunda pasada, con el edificio elegido (línea 2 en TempElementosMateriales): de los electrodos hechos para
-- sus medidas (Propiedades 107 y 108 contra Xedificio e Yedificio) toma el más barato que cumple; si ninguno
-- cumple, el de menor Kr, con Error = 1. Red de 20 kV con el neutro a tierra por una reactancia de 25 Ω:
-- Rt = Kr·ρ, Id = 20000 / (√3·√(Rt² + 25²)). Cumple si la tensión de paso Kp·ρ·Id y la de acceso Kc·ρ·Id no
-- pasan de las admisibles y, con transformadores, la de defecto Rt·Id no pasa del aislamiento de BT (10 kV).
CREATE PROCEDURE dbo.PicasCalcularPostMateriales
    @EVP dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    DECLARE @Ro float
    DECLARE @PasoAdm float
    DECLARE @AccesoAdm float
    DECLARE @Trafos float
    DECLARE @Edificio int
    DECLARE @Pica int
    DECLARE @Rt float
    DECLARE @Id float
    DECLARE @Kp float
    DECLARE @Kc float
    DECLARE @Cumple int
    SELECT @Ro = Resistividad, @PasoAdm = TensionPasoAdmisible, @AccesoAdm = TensionContactoAdmisible FROM dbo.PicasCalculos
    SELECT @Trafos = ValorNumerico FROM @EVP WHERE Id_Entidad = 18
    SELECT @Edificio = MIN(id_material) FROM dbo.TempElementosMateriales WHERE id_linea = 2
    SELECT TOP 1 @Pica = c.ID_Material, @Rt = c.Rt, @Id = c.Id, @Kp = c.Kp, @Kc = c.Kc, @Cumple = c.Cumple
    FROM (SELECT e.ID_Material, e.Rt, e.Id, e.Kp, e.Kc, e.Kr, e.Importe,
            CASE WHEN e.Kp * @Ro * e.Id <= @PasoAdm AND e.Kc * @Ro * e.Id <= @AccesoAdm
                AND (ISNULL(@Trafos, 0) = 0 OR e.Rt * e.Id <= 10000) THEN 1 ELSE 0 END AS Cumple
        FROM (SELECT t.ID_Material, t.Kr, t.Kp, t.Kc, m.Importe, t.Kr * @Ro AS Rt,
                20000.0 / (SQRT(3.0) * SQRT(t.Kr * @Ro * t.Kr * @Ro + 625.0)) AS Id
            FROM dbo.MaterialConexionATierra t
            INNER JOIN dbo.Materiales m ON m.ID_Material = t.ID_Material
            INNER JOIN dbo.Propiedades x ON x.ID_Material = @Edificio AND x.ID_PropiedadGeneral = 107 AND x.ValorNumericoPropiedad = t.Xedificio
            INNER JOIN dbo.Propiedades y ON y.ID_Material = @Edificio AND y.ID_PropiedadGeneral = 108 AND y.ValorNumericoPropiedad = t.Yedificio) e) c
    ORDER BY c.Cumple DESC, CASE WHEN c.Cumple = 1 THEN c.Importe ELSE c.Kr END
    UPDATE dbo.PicasCalculos SET ID_Pica = @Pica, ResistenciaTierra = @Rt, IntensidadDefecto = @Id, TensionDefecto = @Rt * @Id,
        TensionPaso = @Kp * @Ro * @Id, TensionContacto = @Kc * @Ro * @Id, Error = CASE WHEN @Cumple = 1 THEN 0 ELSE 1 END
END
GO
-- Regla de los materiales de puesta a tierra: el electrodo elegido (0 si ninguno).
CREATE FUNCTION dbo.electrodoTierra()
RETURNS int
AS
BEGIN
    RETURN ISNULL((SELECT MAX(ID_Pica) FROM dbo.PicasCalculos), 0)
END
GO

-- Presupuesto: el edificio de entrada y seccionamiento (necesidad 46) se puede borrar (1) salvo en el centro de
-- seccionamiento (valor 653 de la entidad 12), donde es el único edificio.
CREATE FUNCTION dbo.BorradoEdificioSeccionamiento(@TipoCentro int)
RETURNS int
AS
BEGIN
    RETURN CASE WHEN @TipoCentro = 653 THEN 0 ELSE 1 END
END
GO
