-- Vista de esquema (PanelEsquema, DefinicionProyecto.CargarTrafos): tipo de esquema gráfico, esquema e imagen de
-- cada material (ficheros de Datos/Esquemas), las funciones que lee CargarTrafos y consta_de, que reparte las
-- necesidades entre los edificios de arriba (necesidad 46) y de abajo (49).

-- TipoEsquemaGrafico: 1 celda de línea, 2 protección con fusibles, 3 protección con interruptor, 4 conjunto
-- compacto (la aparamenta que admite el seccionamiento, MaterialesDAL con PantallaActivaEnum.Seccionamiento),
-- 5 transformador, 6 cuadro de baja tensión, 7 equipos auxiliares, 8 edificio, 9 electrodo. Con 0 el programa
-- no busca esquema ni planos del material.
UPDATE dbo.Materiales SET TipoEsquemaGrafico = v.Tipo, Esquema = v.Esquema, Imagen = v.Imagen
FROM (VALUES (101, 1, 'celda_linea.png', 'foto_celda_linea.png'), (102, 2, 'celda_fusibles.png', 'foto_celda_fusibles.png'),
    (103, 3, 'celda_interruptor.png', 'foto_celda_interruptor.png'), (104, 4, 'conjunto_compacto.png', 'foto_conjunto_compacto.png'),
    (141, 5, 'transformador.png', 'foto_transformador.png'), (151, 6, 'cuadro_bt.png', 'foto_cuadro_bt.png'),
    (181, 7, 'alumbrado.png', 'foto_alumbrado.png'), (201, 8, NULL, NULL), (202, 8, NULL, NULL), (203, 8, NULL, NULL),
    (204, 8, NULL, NULL), (301, 9, 'electrodo_anillo.png', 'foto_electrodo.png'), (302, 9, 'electrodo_picas.png', 'foto_electrodo.png'),
    (303, 9, 'electrodo_anillo.png', 'foto_electrodo.png'), (304, 9, 'electrodo_picas.png', 'foto_electrodo.png'),
    (305, 9, 'electrodo_picas.png', 'foto_electrodo.png')) AS v(ID_Material, Tipo, Esquema, Imagen)
WHERE v.ID_Material = dbo.Materiales.ID_Material;
-- Los edificios no tienen celda: el panel los dibuja como la fila de lo que contienen.
INSERT INTO dbo.EsquemasMateriales (ID, ID_Material, Esquema)
SELECT ID_Material, ID_Material, Esquema FROM dbo.Materiales WHERE Esquema IS NOT NULL;
GO

-- Necesidades de transformadores y de cuadros de baja tensión: las que cubren materiales de las líneas 14 y 5.
CREATE FUNCTION dbo.NecesidadesTrafos()
RETURNS TABLE
AS
RETURN (SELECT DISTINCT mn.ID_Necesidad FROM dbo.MaterialesNecesidades mn
    INNER JOIN dbo.Materiales m ON m.ID_Material = mn.ID_Material
    INNER JOIN dbo.Familias f ON f.ID_Familia = m.ID_Familia WHERE f.ID_Linea = 14)
GO
CREATE FUNCTION dbo.NecesidadesCuadrosBT()
RETURNS TABLE
AS
RETURN (SELECT DISTINCT mn.ID_Necesidad FROM dbo.MaterialesNecesidades mn
    INNER JOIN dbo.Materiales m ON m.ID_Material = mn.ID_Material
    INNER JOIN dbo.Familias f ON f.ID_Familia = m.ID_Familia WHERE f.ID_Linea = 5)
GO
-- Edificios (línea 2) con sitio para transformadores junto a las celdas, con cuántos (su característica 68).
CREATE FUNCTION dbo.EdificiosConTrafosLaterales()
RETURNS TABLE
AS
RETURN (SELECT e.ID_Material AS id_edificio, CAST(e.ValNumCaracteristica AS int) AS nTrafos FROM dbo.Elementos e
    INNER JOIN dbo.Materiales m ON m.ID_Material = e.ID_Material
    INNER JOIN dbo.Familias f ON f.ID_Familia = m.ID_Familia WHERE f.ID_Linea = 2 AND e.ID_Caracteristica = 68)
GO

-- Lo que contiene cada edificio (@EdificioSuperior, @EdificioInferior: sus materiales, 0 si no lo hay), en el orden
-- de su fila (grupo y necesidad). El de arriba lleva la aparamenta (tipos 1 a 4); el de abajo, los tipos 5 a 7, y
-- también la aparamenta si no hay edificio arriba.
CREATE FUNCTION dbo.consta_de(@EdificioSuperior int, @EdificioInferior int)
RETURNS TABLE
AS
RETURN (SELECT DISTINCT p.ID_Necesidad AS NecesidadPadre, h.ID_Necesidad AS NecesidadHija, g.Orden * 100 + n.Orden AS orden
    FROM dbo.MaterialesNecesidades p
    INNER JOIN dbo.MaterialesNecesidades h ON h.ID_Necesidad <> p.ID_Necesidad
    INNER JOIN dbo.Materiales m ON m.ID_Material = h.ID_Material
    INNER JOIN dbo.Necesidades n ON n.ID_Necesidad = h.ID_Necesidad
    INNER JOIN dbo.GrupoNecesidades g ON g.ID_GrupoNecesidades = n.ID_GrupoNecesidades
    WHERE p.ID_Material = @EdificioSuperior AND m.TipoEsquemaGrafico BETWEEN 1 AND 4
       OR p.ID_Material = @EdificioInferior AND m.TipoEsquemaGrafico BETWEEN CASE WHEN @EdificioSuperior = 0 THEN 1 ELSE 5 END AND 7)
GO
-- MaterialesDAL.Consta_De pasa los dos edificios en lugar de Param1 y Param2; no hay más parámetros (Param3 vacío).
INSERT INTO dbo.Funciones (ID, Funcion, Comentario, Param1, Param2, VisibleReglas, ParametrosNoFijos) VALUES
(21, 'consta_de', 'Necesidades que contiene cada edificio de la vista de esquema, en orden.', 'pEdificioSuperior', 'pEdificioInferior', 0, 0);
GO
