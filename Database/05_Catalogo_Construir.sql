-- Catálogo mínimo de Construir: necesidades, capítulos, líneas, familias, modelos, materiales con su importe,
-- características, elementos y propiedades, y las reglas que los eligen desde los parámetros: Necesidad (5),
-- Material (6), Caracteristica (7) y Precio (8), con sus consultas precalculadas (EntidadRelacionesQuery).
-- Los id de necesidad y de material no coinciden con ningún id de entidad: el programa busca las consultas
-- de una entidad por ID_Entidad sin mirar el tipo de relación.

-- Necesidades. Los grupos de Obra civil y de Puesta a tierra son los de ObtenerNecesidadesEdificios/Picas
-- GruposOrdenado (06_Procedimientos_Construir.sql). 46 y 49 son los edificios de TorsaLia.Constantes.

INSERT INTO dbo.GrupoNecesidades (ID_GrupoNecesidades, Nombre, Orden) VALUES
(1, 'Aparamenta de media tensión', 1), (2, 'Transformación', 2), (3, 'Baja tensión y servicios auxiliares', 3),
(4, 'Obra civil', 4), (5, 'Puesta a tierra', 5);
INSERT INTO dbo.Necesidades (ID_Necesidad, ID_GrupoNecesidades, Nombre, Compuesta, Orden) VALUES
(41, 1, 'Celdas de línea', 0, 1), (42, 1, 'Protección del transformador con fusibles', 0, 2),
(43, 1, 'Protección del transformador con interruptor automático', 0, 3),
(44, 1, 'Conjunto compacto de dos líneas y protección', 1, 4), (45, 2, 'Transformador', 0, 1),
(47, 3, 'Cuadro de baja tensión', 0, 1), (53, 3, 'Alumbrado y equipos auxiliares', 0, 2),
(49, 4, 'Edificio de transformación', 0, 1), (46, 4, 'Edificio de entrada y seccionamiento', 0, 2),
(50, 5, 'Electrodo de puesta a tierra de protección', 0, 1);
-- El conjunto compacto lleva su propia protección con fusibles (el programa lee también el id Prolog).
INSERT INTO dbo.NecesidadesIncompatibles (ID_Necesidad, ID_NecesidadIncompatible, ID_NecesidadIncompatibleProlog) VALUES (44, 42, 42);
GO

-- Capítulos del presupuesto, líneas (id de ObsaVio.Enums.IdLineaMaterialEnum; 10, puesta a tierra, no está
-- en el enum), familias y modelos

INSERT INTO dbo.Capitulos (ID_Capitulo, Nombre, Orden) VALUES
(1, 'Aparamenta de media tensión', 1), (2, 'Transformación', 2), (3, 'Baja tensión y servicios auxiliares', 3),
(4, 'Obra civil', 4), (5, 'Puesta a tierra', 5);
INSERT INTO dbo.Lineas (ID_Linea, ID_Capitulo, Nombre, Orden) VALUES
(1, 1, 'Celdas', 1), (14, 2, 'Transformadores', 2), (5, 3, 'Cuadros de baja tensión', 3),
(8, 3, 'Equipos auxiliares', 4), (2, 4, 'Edificios', 5), (10, 5, 'Electrodos de puesta a tierra', 6);
INSERT INTO dbo.Familias (ID_Familia, ID_Linea, Nombre, Orden) VALUES
(1, 1, 'Celdas de línea', 1), (2, 1, 'Celdas de protección', 2), (3, 1, 'Conjuntos compactos', 3),
(4, 14, 'Transformadores de distribución', 4), (5, 5, 'Cuadros de baja tensión', 5),
(6, 8, 'Alumbrado y seguridad', 6), (7, 2, 'Edificios prefabricados', 7), (8, 2, 'Envolventes compactas', 8),
(9, 10, 'Electrodos en anillo', 9);
INSERT INTO dbo.Modelos (ID_Modelo, Nombre) VALUES
(1, 'Aparamenta modular en SF6 24 kV'), (2, 'Aceite mineral, 24 kV/B2'), (3, 'Hormigón prefabricado'),
(4, 'Cobre desnudo de 50 mm² y picas de acero-cobre');
GO

-- Materiales. Importe: precio base; las reglas de Precio le suman ImporteReglas.

INSERT INTO dbo.Materiales (ID_Material, ID_Familia, Nombre, ID_Modelo, Importe, Orden) VALUES
(101, 1, 'Dos celdas de línea 24 kV 630 A', 1, 5600, 1),
(102, 2, 'Celda de protección con fusibles 24 kV', 1, 3200, 2),
(103, 2, 'Celda de protección con interruptor automático 24 kV', 1, 9400, 3),
(104, 3, 'Conjunto compacto 2L+P 24 kV', 1, 7800, 4),
(141, 4, 'Transformador de distribución en aceite 24 kV/B2', 2, 8500, 5),
(151, 5, 'Cuadro de baja tensión de cuatro salidas', NULL, 1900, 6),
(181, 6, 'Alumbrado, señalización y equipos de seguridad', NULL, 650, 7),
(201, 7, 'Edificio prefabricado para un transformador', 3, 11800, 8),
(202, 7, 'Edificio prefabricado para dos transformadores', 3, 16400, 9),
(203, 8, 'Envolvente compacta de superficie', 3, 6900, 10),
(204, 7, 'Edificio prefabricado de seccionamiento', 3, 9200, 11),
(301, 9, 'Electrodo en anillo de 6,5 x 4,4 m sin picas', 4, 450, 12),
(302, 9, 'Electrodo en anillo de 6,5 x 4,4 m con 4 picas de 2 m', 4, 890, 13),
(303, 9, 'Electrodo en anillo de 8,1 x 4,4 m sin picas', 4, 520, 14),
(304, 9, 'Electrodo en anillo de 8,1 x 4,4 m con 4 picas de 2 m', 4, 1020, 15),
(305, 9, 'Electrodo en anillo de 4,1 x 4,0 m con 4 picas de 2 m', 4, 610, 16);
-- Cubierto = 1: el material cubre la necesidad sin regla; si no, lo elige la regla de Material.
INSERT INTO dbo.MaterialesNecesidades (ID_Necesidad, ID_Material, Cubierto, OrdenMaterial) VALUES
(41, 101, 1, 1), (42, 102, 1, 1), (43, 103, 1, 1), (44, 104, 1, 1), (45, 141, 1, 1), (47, 151, 1, 1),
(53, 181, 1, 1), (49, 201, 0, 1), (49, 202, 0, 2), (49, 203, 0, 3), (46, 204, 1, 1),
(50, 301, 0, 1), (50, 302, 0, 2), (50, 303, 0, 3), (50, 304, 0, 4), (50, 305, 0, 5);
-- Los edificios no se pueden borrar (EsBorrable), ni el alumbrado mientras esté su edificio de
-- transformación (EsBorrableMaterial, necesidad 49).
INSERT INTO dbo.MaterialesNoSustituibles (ID_MaterialesNoSustituibles, ID_Material, Id_MaterialEdificio, ID_Necesidad, NoSustituible, NoBorrar) VALUES
(1, 201, NULL, NULL, 0, 1), (2, 202, NULL, NULL, 0, 1), (3, 203, NULL, NULL, 0, 1),
(4, 181, 201, 49, 0, 1), (5, 181, 202, 49, 0, 1), (6, 181, 203, 49, 0, 1);
GO

-- Características (61 y 66 de TorsaLia.Constantes, 67 y 68 de NorveVia.Tablas.PossibleTypeEnum) y sus
-- elementos; Cubierta = 1 es el elemento que se toma sin regla.

INSERT INTO dbo.Caracteristicas (ID_Caracteristica, Nombre, Orden) VALUES
(61, 'Tensión nominal', 1), (66, 'Transformador', 2), (67, 'Potencia máxima del transformador (kVA)', 3),
(68, 'Número de transformadores', 4), (70, 'Calibre de los fusibles', 5);
INSERT INTO dbo.MaterialesCaracteristicas (ID_Caracteristica, ID_Material) VALUES
(61, 101), (61, 102), (70, 102), (61, 103), (61, 104), (61, 141), (66, 141),
(66, 201), (67, 201), (68, 201), (66, 202), (67, 202), (68, 202), (66, 203), (66, 204);
INSERT INTO dbo.Elementos (ID_Elemento, ID_Material, ID_Caracteristica, ValTXTCaracteristica, ValNumCaracteristica, OrdenPreferente, Orden, Cubierta) VALUES
(1011, 101, 61, '24 kV', 24, 1, 1, 1), (1020, 102, 61, '24 kV', 24, 1, 1, 1),
(1021, 102, 70, '16 A', 16, 1, 1, 0), (1022, 102, 70, '25 A', 25, 2, 2, 1), (1023, 102, 70, '40 A', 40, 3, 3, 0),
(1031, 103, 61, '24 kV', 24, 1, 1, 1), (1041, 104, 61, '24 kV', 24, 1, 1, 1), (1410, 141, 61, '24 kV', 24, 1, 1, 1),
(1411, 141, 66, '250 kVA', 250, 1, 1, 0), (1412, 141, 66, '400 kVA', 400, 2, 2, 1), (1413, 141, 66, '630 kVA', 630, 3, 3, 0),
(2011, 201, 66, 'Un transformador de 250 kVA', 250, 1, 1, 0), (2012, 201, 66, 'Un transformador de 400 kVA', 400, 2, 2, 1),
(2013, 201, 66, 'Un transformador de 630 kVA', 630, 3, 3, 0), (2014, 201, 67, '630 kVA', 630, 1, 1, 1), (2015, 201, 68, '1', 1, 1, 1, 1),
(2021, 202, 66, 'Dos transformadores de 250 kVA', 250, 1, 1, 0), (2022, 202, 66, 'Dos transformadores de 400 kVA', 400, 2, 2, 1),
(2023, 202, 66, 'Dos transformadores de 630 kVA', 630, 3, 3, 0), (2024, 202, 67, '630 kVA', 630, 1, 1, 1), (2025, 202, 68, '2', 2, 1, 1, 1),
(2031, 203, 66, 'Un transformador', 1, 1, 1, 1), (2041, 204, 66, 'Sin transformador', 0, 1, 1, 1);
-- Propiedades de los elementos: tensión nominal (106, ObsaVio.Enums.PropiedadGeneralEnum) y medidas
-- exteriores de los edificios en cm (107, 108), que casan con MaterialConexionATierra.
INSERT INTO dbo.PropiedadesGenerales (ID_PropiedadGeneral, Nombre) VALUES
(106, 'Tensión nominal (kV)'), (107, 'Largo exterior (cm)'), (108, 'Ancho exterior (cm)');
INSERT INTO dbo.Propiedades (ID_PropiedadElemento, ID_PropiedadGeneral, ID_Material, ID_Elemento, ValorPropiedad, ValorNumericoPropiedad, OrdenPropiedad) VALUES
(1, 106, 101, 1011, '24', 24, 1), (2, 106, 102, 1020, '24', 24, 1), (3, 106, 103, 1031, '24', 24, 1),
(4, 106, 104, 1041, '24', 24, 1), (5, 106, 141, 1410, '24', 24, 1),
(6, 107, 201, 2015, '446', 446, 1), (7, 108, 201, 2015, '238', 238, 2), (8, 107, 202, 2025, '608', 608, 1),
(9, 108, 202, 2025, '238', 238, 2), (10, 107, 203, 2031, '210', 210, 1), (11, 108, 203, 2031, '200', 200, 2),
(12, 107, 204, 2041, '446', 446, 1), (13, 108, 204, 2041, '238', 238, 2);
-- Electrodos (método UNESA): picas, profundidad (m), coeficientes Kr, Kc (tensión de acceso), Kp, y las
-- medidas en cm del edificio al que rodean y del propio anillo.
INSERT INTO dbo.MaterialConexionATierra (ID_Material, Picas, Profundidad, Kr, Kc, Kp, Xedificio, Yedificio, Xelectrodo, Yelectrodo) VALUES
(301, 0, 0.5, 0.125, 0.06, 0.028, 446, 238, 646, 438), (302, 4, 0.5, 0.092, 0.045, 0.0205, 446, 238, 646, 438),
(303, 0, 0.5, 0.1, 0.05, 0.024, 608, 238, 808, 438), (304, 4, 0.5, 0.076, 0.038, 0.018, 608, 238, 808, 438),
(305, 4, 0.5, 0.118, 0.058, 0.026, 210, 200, 410, 400);
GO

-- Funciones de reglas y del presupuesto (06_Procedimientos_Construir.sql)

INSERT INTO dbo.Funciones (ID, Funcion, Comentario, Param1, VisibleReglas, ParametrosNoFijos) VALUES
(11, 'dimEdificioValida', 'El edificio del elemento vale para el proyecto (EdificiosCalcular).', 'pElemento', 1, 0),
(12, 'electrodoTierra', 'Electrodo de puesta a tierra elegido por PicasCalcularPostMateriales.', NULL, 1, 0),
(13, 'BorradoEdificioSeccionamiento', 'Se puede borrar el edificio de entrada y seccionamiento.', '12', 0, 0);
GO

-- Relaciones y reglas. Necesidad (5) y Material (6): objetivo la necesidad; Caracteristica (7) y Precio (8):
-- objetivo el material. Los resultados son material (6), elemento (7) o importe en ValorManual (8). Las reglas
-- de la potencia (entidad 22) van por tramos (hasta 250, hasta 400, más de 400 kVA): una potencia escrita a mano
-- toma los fusibles, el transformador, el edificio y el precio del transformador igual o mayor.

INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES
(101, 'Celdas de línea salvo en el centro compacto', 41, 5), (102, 'Protección con fusibles', 42, 5),
(103, 'Protección con interruptor en el prefabricado', 43, 5), (104, 'Conjunto compacto', 44, 5),
(105, 'Transformador', 45, 5), (106, 'Cuadro de baja tensión', 47, 5), (107, 'Alumbrado y equipos auxiliares', 53, 5),
(108, 'Edificio de transformación', 49, 5), (109, 'Edificio de seccionamiento', 46, 5), (110, 'Puesta a tierra', 50, 5),
(111, 'Edificio de transformación según el centro', 49, 6), (112, 'Electrodo según el cálculo de tierras', 50, 6),
(113, 'Calibre de los fusibles según la potencia', 102, 7), (114, 'Potencia del transformador', 141, 7),
(115, 'Precio del transformador según la potencia y el número', 141, 8),
(116, 'Transformador del edificio de uno', 201, 7), (117, 'Transformadores del edificio de dos', 202, 7);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES
(101, 12), (102, 18), (102, 60), (103, 12), (103, 60), (104, 12), (105, 18), (106, 18), (107, 12), (108, 12),
(109, 12), (110, 12), (111, 12), (113, 22), (114, 22), (115, 18), (115, 22), (116, 22), (117, 22);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES
(101, 101, 'Prefabricado o seccionamiento', 1, 0), (102, 102, 'Fusibles con transformador', 1, 0),
(103, 103, 'Interruptor en el prefabricado', 1, 0), (104, 104, 'Centro compacto', 1, 0),
(105, 105, 'Con transformador', 1, 0), (106, 106, 'Con transformador', 1, 0), (107, 107, 'Centro de transformación', 1, 0),
(108, 108, 'Centro de transformación', 1, 0), (109, 109, 'Centro de seccionamiento', 1, 0), (110, 110, 'Todo centro', 1, 0),
(111, 111, 'Prefabricado de un transformador si cabe', 1, 0), (112, 111, 'Prefabricado de dos transformadores si cabe', 1, 0),
(113, 111, 'Envolvente del centro compacto', 1, 0),
(114, 112, 'Electrodo 301', 1, 0), (115, 112, 'Electrodo 302', 1, 0), (116, 112, 'Electrodo 303', 1, 0),
(117, 112, 'Electrodo 304', 1, 0), (118, 112, 'Electrodo 305', 1, 0),
(119, 113, 'Hasta 250 kVA: 16 A', 1, 0), (120, 113, 'Hasta 400 kVA: 25 A', 1, 0), (121, 113, 'Más de 400 kVA: 40 A', 1, 0),
(122, 114, 'Hasta 250 kVA', 1, 0), (123, 114, 'Hasta 400 kVA', 1, 0), (124, 114, 'Más de 400 kVA', 1, 0),
(125, 115, 'Hasta 400 kVA', 1, 0), (126, 115, 'Más de 400 kVA', 1, 0), (127, 115, 'Segundo transformador hasta 250 kVA', 1, 0),
(128, 115, 'Segundo transformador hasta 400 kVA', 1, 0), (129, 115, 'Segundo transformador de más de 400 kVA', 1, 0),
(130, 116, 'Hasta 250 kVA', 1, 0), (131, 116, 'Hasta 400 kVA', 1, 0), (132, 116, 'Más de 400 kVA', 1, 0),
(133, 117, 'Hasta 250 kVA', 1, 0), (134, 117, 'Hasta 400 kVA', 1, 0), (135, 117, 'Más de 400 kVA', 1, 0);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, ID_Funcion, Operando, ID_Valor, ValorManual, Activo) VALUES
(101, 101, 12, NULL, '<>', 652, NULL, 1), (102, 102, 60, NULL, '=', 601, NULL, 1), (103, 102, 18, NULL, '<>', 180, NULL, 1),
(104, 103, 60, NULL, '=', 602, NULL, 1), (105, 103, 12, NULL, '=', 651, NULL, 1), (106, 104, 12, NULL, '=', 652, NULL, 1),
(107, 105, 18, NULL, '<>', 180, NULL, 1), (108, 106, 18, NULL, '<>', 180, NULL, 1), (109, 107, 12, NULL, '<>', 653, NULL, 1),
(110, 108, 12, NULL, '<>', 653, NULL, 1), (111, 109, 12, NULL, '=', 653, NULL, 1), (112, 110, 12, NULL, '<>', NULL, 0, 1),
(113, 111, NULL, 11, '=', NULL, 1, 1), (114, 111, 12, NULL, '=', 651, NULL, 1),
(115, 112, NULL, 11, '=', NULL, 1, 1), (116, 112, 12, NULL, '=', 651, NULL, 1), (117, 113, 12, NULL, '=', 652, NULL, 1),
(118, 114, NULL, 12, '=', NULL, 301, 1), (119, 115, NULL, 12, '=', NULL, 302, 1), (120, 116, NULL, 12, '=', NULL, 303, 1),
(121, 117, NULL, 12, '=', NULL, 304, 1), (122, 118, NULL, 12, '=', NULL, 305, 1),
(123, 119, 22, NULL, '<=', NULL, 250, 1), (124, 120, 22, NULL, '>', NULL, 250, 1), (125, 120, 22, NULL, '<=', NULL, 400, 1),
(126, 121, 22, NULL, '>', NULL, 400, 1),
(127, 122, 22, NULL, '<=', NULL, 250, 1), (128, 123, 22, NULL, '>', NULL, 250, 1), (129, 123, 22, NULL, '<=', NULL, 400, 1),
(130, 124, 22, NULL, '>', NULL, 400, 1),
(131, 125, 22, NULL, '>', NULL, 250, 1), (132, 125, 22, NULL, '<=', NULL, 400, 1), (133, 126, 22, NULL, '>', NULL, 400, 1),
(134, 127, 18, NULL, '=', 182, NULL, 1), (135, 127, 22, NULL, '<=', NULL, 250, 1),
(136, 128, 18, NULL, '=', 182, NULL, 1), (137, 128, 22, NULL, '>', NULL, 250, 1), (138, 128, 22, NULL, '<=', NULL, 400, 1),
(139, 129, 18, NULL, '=', 182, NULL, 1), (140, 129, 22, NULL, '>', NULL, 400, 1),
(141, 130, 22, NULL, '<=', NULL, 250, 1), (142, 131, 22, NULL, '>', NULL, 250, 1), (143, 131, 22, NULL, '<=', NULL, 400, 1),
(144, 132, 22, NULL, '>', NULL, 400, 1),
(145, 133, 22, NULL, '<=', NULL, 250, 1), (146, 134, 22, NULL, '>', NULL, 250, 1), (147, 134, 22, NULL, '<=', NULL, 400, 1),
(148, 135, 22, NULL, '>', NULL, 400, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, ValorManual, Activo) VALUES
(101, 111, 201, NULL, 1), (102, 112, 202, NULL, 1), (103, 113, 203, NULL, 1),
(104, 114, 301, NULL, 1), (105, 115, 302, NULL, 1), (106, 116, 303, NULL, 1), (107, 117, 304, NULL, 1), (108, 118, 305, NULL, 1),
(109, 119, 1021, NULL, 1), (110, 120, 1022, NULL, 1), (111, 121, 1023, NULL, 1),
(112, 122, 1411, NULL, 1), (113, 123, 1412, NULL, 1), (114, 124, 1413, NULL, 1),
(115, 125, NULL, 1700, 1), (116, 126, NULL, 3900, 1), (117, 127, NULL, 8500, 1), (118, 128, NULL, 10200, 1), (119, 129, NULL, 12400, 1),
(120, 130, 2011, NULL, 1), (121, 131, 2012, NULL, 1), (122, 132, 2013, NULL, 1),
(123, 133, 2021, NULL, 1), (124, 134, 2022, NULL, 1), (125, 135, 2023, NULL, 1);
GO



-- Consultas de las reglas (EntidadRelacionesQuery), tal como las escribe EntidadRelacionesQueryBL.updateCalculoSQLReglas
-- (tipos 5 a 8) con las filas de arriba; este fichero es el dueño de esos tipos. entidadesReglas vacío: sólo
-- lo leen los tipos 3 y 4, pero el programa lo parte en todas las filas.

DELETE FROM dbo.EntidadRelacionesQuery WHERE ID_Tipo_Relacion BETWEEN 5 AND 8;
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas) VALUES
(41, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor not in (652)) and (ID_Necesidad=41))', '', '', ''),
(42, 5, 'Select distinct ID_Necesidad', '((Entity18.Valor not in (0)) and (Entity60.ID_Valor in (601)) and (ID_Necesidad=42))', '', '', ''),
(43, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor in (651)) and (Entity60.ID_Valor in (602)) and (ID_Necesidad=43))', '', '', ''),
(44, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor in (652)) and (ID_Necesidad=44))', '', '', ''),
(45, 5, 'Select distinct ID_Necesidad', '((Entity18.Valor not in (0)) and (ID_Necesidad=45))', '', '', ''),
(46, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor in (653)) and (ID_Necesidad=46))', '', '', ''),
(47, 5, 'Select distinct ID_Necesidad', '((Entity18.Valor not in (0)) and (ID_Necesidad=47))', '', '', ''),
(49, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor not in (653)) and (ID_Necesidad=49))', '', '', ''),
(50, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor not in (0)) and (ID_Necesidad=50))', '', '', ''),
(53, 5, 'Select distinct ID_Necesidad', '((Entity12.ID_Valor not in (653)) and (ID_Necesidad=53))', '', '', ''),
(49, 6, 'Select distinct ID_Material, ID_Necesidad, OrdenMaterial', '((dbo.dimEdificioValida(@Material201@elemento)=1) and (Entity12.ID_Valor in (651)) and (ID_Necesidad=49 and ID_Material in (201))) or ((dbo.dimEdificioValida(@Material202@elemento)=1) and (Entity12.ID_Valor in (651)) and (ID_Necesidad=49 and ID_Material in (202))) or ((Entity12.ID_Valor in (652)) and (ID_Necesidad=49 and ID_Material in (203)))', '', '', ''),
(50, 6, 'Select distinct ID_Material, ID_Necesidad, OrdenMaterial', '((dbo.electrodoTierra()=301) and (ID_Necesidad=50 and ID_Material in (301))) or ((dbo.electrodoTierra()=302) and (ID_Necesidad=50 and ID_Material in (302))) or ((dbo.electrodoTierra()=303) and (ID_Necesidad=50 and ID_Material in (303))) or ((dbo.electrodoTierra()=304) and (ID_Necesidad=50 and ID_Material in (304))) or ((dbo.electrodoTierra()=305) and (ID_Necesidad=50 and ID_Material in (305)))', '', '', ''),
(102, 7, 'Select ID_Caracteristica, ValTXTCaracteristica', '(((Entity22.Valor<=250)) and (Elementos.ID_Material=102 and ID_Elemento in (1021))) or (((Entity22.Valor>250) and (Entity22.Valor<=400)) and (Elementos.ID_Material=102 and ID_Elemento in (1022))) or (((Entity22.Valor>400)) and (Elementos.ID_Material=102 and ID_Elemento in (1023)))', '', '', ''),
(141, 7, 'Select ID_Caracteristica, ValTXTCaracteristica', '(((Entity22.Valor<=250)) and (Elementos.ID_Material=141 and ID_Elemento in (1411))) or (((Entity22.Valor>250) and (Entity22.Valor<=400)) and (Elementos.ID_Material=141 and ID_Elemento in (1412))) or (((Entity22.Valor>400)) and (Elementos.ID_Material=141 and ID_Elemento in (1413)))', '', '', ''),
(201, 7, 'Select ID_Caracteristica, ValTXTCaracteristica', '(((Entity22.Valor<=250)) and (Elementos.ID_Material=201 and ID_Elemento in (2011))) or (((Entity22.Valor>250) and (Entity22.Valor<=400)) and (Elementos.ID_Material=201 and ID_Elemento in (2012))) or (((Entity22.Valor>400)) and (Elementos.ID_Material=201 and ID_Elemento in (2013)))', '', '', ''),
(202, 7, 'Select ID_Caracteristica, ValTXTCaracteristica', '(((Entity22.Valor<=250)) and (Elementos.ID_Material=202 and ID_Elemento in (2021))) or (((Entity22.Valor>250) and (Entity22.Valor<=400)) and (Elementos.ID_Material=202 and ID_Elemento in (2022))) or (((Entity22.Valor>400)) and (Elementos.ID_Material=202 and ID_Elemento in (2023)))', '', '', ''),
(141, 8, 'Select 141 ID_Material, ValorManual', '(((Entity22.Valor>250) and (Entity22.Valor<=400)) and (Id_Regla=125)) or (((Entity22.Valor>400)) and (Id_Regla=126)) or ((Entity18.Valor in (2)) and ((Entity22.Valor<=250)) and (Id_Regla=127)) or ((Entity18.Valor in (2)) and ((Entity22.Valor>250) and (Entity22.Valor<=400)) and (Id_Regla=128)) or ((Entity18.Valor in (2)) and ((Entity22.Valor>400)) and (Id_Regla=129))', '', '', '');
GO
