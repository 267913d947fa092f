-- Exportaciones del proyecto construido: textos del fichero de Presto (.bc3) y las funciones que nombran, y planos
-- CAD (.dxf): cómo se conectan las necesidades (conecta_con) y el plano de cada material (Planos, con sus reglas de
-- tipo 10). Lo que contiene cada edificio es consta_de (10_Esquemas.sql); las plantillas dxf están en Datos/Planos.

-- Presto. El programa escribe "~T|<código>|" y detrás los textos del material, con cada <FUNC>f(p)</FUNC>
-- cambiado por "select dbo.f(p)"; cada texto cierra el registro con "|". Las funciones leen lo que dejó
-- Construir: los elementos elegidos (TempElementosMateriales) y, resistenciaTierra (09_Textos.sql), el cálculo
-- de tierras.

-- Valor (ValTXTCaracteristica) del elemento elegido para una característica de un material del proyecto.
CREATE FUNCTION dbo.caracteristicaMaterial(@ID_Material int, @ID_Caracteristica int)
RETURNS varchar(255)
AS
BEGIN
    RETURN (SELECT MAX(e.ValTXTCaracteristica) FROM dbo.TempElementosMateriales t
        INNER JOIN dbo.Elementos e ON e.ID_Elemento = t.id_elemento
        WHERE t.id_material = @ID_Material AND t.id_caracteristica = @ID_Caracteristica)
END
GO
INSERT INTO dbo.TextoPresto (ID_Texto, Nombre, Descripcion) VALUES
(1, 'Celdas de línea', 'Dos celdas de línea con interruptor-seccionador de 630 A y seccionador de puesta a tierra, aislamiento en SF6, tensión asignada <FUNC>caracteristicaMaterial(101,61)</FUNC>. Montaje y conexión incluidos.|'),
(2, 'Celda de protección con fusibles', 'Celda de protección del transformador con interruptor-seccionador combinado con fusibles limitadores de <FUNC>caracteristicaMaterial(102,70)</FUNC>, tensión asignada <FUNC>caracteristicaMaterial(102,61)</FUNC>.|'),
(3, 'Celda de protección con interruptor', 'Celda de protección del transformador con interruptor automático de corte en SF6 y relé de protección, tensión asignada <FUNC>caracteristicaMaterial(103,61)</FUNC>.|'),
(4, 'Conjunto compacto', 'Conjunto compacto de dos funciones de línea y una de protección con fusibles, tensión asignada <FUNC>caracteristicaMaterial(104,61)</FUNC>.|'),
(5, 'Transformador', 'Transformador trifásico de distribución en baño de aceite mineral, <FUNC>caracteristicaMaterial(141,66)</FUNC>, tensión primaria <FUNC>caracteristicaMaterial(141,61)</FUNC>, secundaria 420 V, grupo de conexión Dyn11.|'),
(6, 'Cuadro de baja tensión', 'Cuadro de baja tensión con cuatro salidas protegidas con bases tripolares verticales y fusibles.|'),
(7, 'Alumbrado y seguridad', 'Alumbrado interior, señalización, banqueta aislante, guantes y placas de primeros auxilios y de peligro.|'),
(8, 'Edificio prefabricado', 'Edificio prefabricado de hormigón armado con puertas y rejillas de ventilación, sobre excavación y lecho de arena. Transporte y montaje incluidos.|'),
(9, 'Envolvente compacta', 'Envolvente compacta de superficie en hormigón, con el conjunto de aparamenta y el transformador en su interior.|'),
(10, 'Electrodo de puesta a tierra', 'Electrodo de puesta a tierra de protección en anillo de cobre desnudo de 50 mm², enterrado a 0,5 m. Resistencia de puesta a tierra calculada: <FUNC>resistenciaTierra()</FUNC> ohm.|');
INSERT INTO dbo.TextoPrestoMateriales (ID_Texto, ID_Material) VALUES
(1, 101), (2, 102), (3, 103), (4, 104), (5, 141), (6, 151), (7, 181), (8, 201), (8, 202), (8, 204), (9, 203),
(10, 301), (10, 302), (10, 303), (10, 304), (10, 305);
GO

-- Punto de salida de una necesidad unido al de entrada de otra: línea a protección, protección (o conjunto
-- compacto) al transformador y transformador al cuadro de baja tensión, si el centro lleva transformadores
-- (entidad 18). El plano sólo dibuja las uniones de las necesidades que tiene el proyecto.
CREATE FUNCTION dbo.conecta_con(@NumeroTransformadores decimal(18,4))
RETURNS TABLE
AS
RETURN (
    SELECT c.id_necesidad1, c.Punto1, c.id_necesidad2, c.Punto2
    FROM (SELECT 41 AS id_necesidad1, 'SAL_MT' AS Punto1, 42 AS id_necesidad2, 'ENT_MT' AS Punto2
          UNION ALL SELECT 41, 'SAL_MT', 43, 'ENT_MT'
          UNION ALL SELECT 42, 'SAL_MT', 45, 'ENT_MT'
          UNION ALL SELECT 43, 'SAL_MT', 45, 'ENT_MT'
          UNION ALL SELECT 44, 'SAL_MT', 45, 'ENT_MT'
          UNION ALL SELECT 45, 'SAL_BT', 47, 'ENT_BT') c
    WHERE @NumeroTransformadores > 0 OR c.id_necesidad2 NOT IN (45, 47))
GO
-- MaterialesDAL.Conecta_con le pasa el valor de las entidades de Param1 en adelante: la 18.
INSERT INTO dbo.Funciones (ID, Funcion, Comentario, Param1, VisibleReglas, ParametrosNoFijos) VALUES
(82, 'conecta_con', 'Conexiones entre los puntos de los planos de las necesidades.', '18', 0, 0);

-- Plano de cada material: fichero de Datos/Planos y punto de la plantilla del edificio donde se inserta. El plano
-- del edificio es la plantilla (sin punto); los materiales que comparten punto se colocan uno al lado del otro.
INSERT INTO dbo.Planos (ID, ID_Material, Nombre, PuntoInsercion, PlanoCaracteristica) VALUES
(1, 101, 'CT_celdas_linea.dxf', 'PT_CELDAS', 0), (2, 102, 'CT_celda_fusibles.dxf', 'PT_CELDAS', 0),
(3, 103, 'CT_celda_interruptor.dxf', 'PT_CELDAS', 0), (4, 104, 'CT_conjunto_compacto.dxf', 'PT_CELDAS', 0),
(5, 141, 'CT_transformador.dxf', 'PT_TRAFO', 0), (6, 151, 'CT_cuadro_bt.dxf', 'PT_BT', 0),
(7, 201, 'CT_edificio_1t.dxf', NULL, 0), (8, 202, 'CT_edificio_2t.dxf', NULL, 0),
(9, 203, 'CT_envolvente_compacta.dxf', NULL, 0), (10, 204, 'CT_edificio_seccionamiento.dxf', NULL, 0);
-- Reglas de Planos (10): una por material, en todo centro, con su plano como resultado.
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES
(801, 'Plano de las celdas de línea', 101, 10), (802, 'Plano de la celda de fusibles', 102, 10),
(803, 'Plano de la celda de interruptor', 103, 10), (804, 'Plano del conjunto compacto', 104, 10),
(805, 'Plano del transformador', 141, 10), (806, 'Plano del cuadro de baja tensión', 151, 10),
(807, 'Plano del edificio de un transformador', 201, 10), (808, 'Plano del edificio de dos transformadores', 202, 10),
(809, 'Plano de la envolvente compacta', 203, 10), (810, 'Plano del edificio de seccionamiento', 204, 10);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES
(801, 12), (802, 12), (803, 12), (804, 12), (805, 12), (806, 12), (807, 12), (808, 12), (809, 12), (810, 12);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES
(801, 801, 'Todo centro', 1, 0), (802, 802, 'Todo centro', 1, 0), (803, 803, 'Todo centro', 1, 0),
(804, 804, 'Todo centro', 1, 0), (805, 805, 'Todo centro', 1, 0), (806, 806, 'Todo centro', 1, 0),
(807, 807, 'Todo centro', 1, 0), (808, 808, 'Todo centro', 1, 0), (809, 809, 'Todo centro', 1, 0),
(810, 810, 'Todo centro', 1, 0);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, ID_Funcion, Operando, ID_Valor, ValorManual, Activo) VALUES
(801, 801, 12, NULL, '<>', NULL, 0, 1), (802, 802, 12, NULL, '<>', NULL, 0, 1), (803, 803, 12, NULL, '<>', NULL, 0, 1),
(804, 804, 12, NULL, '<>', NULL, 0, 1), (805, 805, 12, NULL, '<>', NULL, 0, 1), (806, 806, 12, NULL, '<>', NULL, 0, 1),
(807, 807, 12, NULL, '<>', NULL, 0, 1), (808, 808, 12, NULL, '<>', NULL, 0, 1), (809, 809, 12, NULL, '<>', NULL, 0, 1),
(810, 810, 12, NULL, '<>', NULL, 0, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, ValorManual, Activo) VALUES
(801, 801, 1, NULL, 1), (802, 802, 2, NULL, 1), (803, 803, 3, NULL, 1), (804, 804, 4, NULL, 1), (805, 805, 5, NULL, 1),
(806, 806, 6, NULL, 1), (807, 807, 7, NULL, 1), (808, 808, 8, NULL, 1), (809, 809, 9, NULL, 1), (810, 810, 10, NULL, 1);
GO

-- Consultas de las reglas de Planos, tal como las escribe EntidadRelacionesQueryBL.updateCalculoSQLReglas(10).
DELETE FROM dbo.EntidadRelacionesQuery WHERE ID_Tipo_Relacion = 10;
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas) VALUES
(101, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=101 and ID in (1)))', '', '', ''),
(102, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=102 and ID in (2)))', '', '', ''),
(103, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=103 and ID in (3)))', '', '', ''),
(104, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=104 and ID in (4)))', '', '', ''),
(141, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=141 and ID in (5)))', '', '', ''),
(151, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=151 and ID in (6)))', '', '', ''),
(201, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=201 and ID in (7)))', '', '', ''),
(202, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=202 and ID in (8)))', '', '', ''),
(203, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=203 and ID in (9)))', '', '', ''),
(204, 10, 'Select ID_Material,Plano', '((Entity12.ID_Valor not in (0)) and (ID_Material=204 and ID in (10)))', '', '', '');
GO
