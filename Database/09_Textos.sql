-- Textos de los documentos (Memoria.cs): capítulos en RTF con etiquetas <FUNC>nombre(parámetros)</FUNC> que
-- Memoria rellena (proyecto_descripcion, valor_param, num_trafos, pot_tot, precio_capitulo, propiedad_material,
-- descripcion_material_necesidad... o, si no es suya, "select dbo.nombre(...)" con EntityN.Valor sustituido).
-- El texto 0 da página, pie y secciones a cada documento; el 1 es la portada del proyecto completo, con los
-- estilos heading 1-4 y toc 1-4 que pide GenerarDocumentoProyectoCompleto. Cada documento es un texto de
-- nivel 1 con sus capítulos hijos (ID_TextoPadre); el orden es OrdenTexto. Los textos de los materiales no
-- tienen padre: los añade la regla de Texto (9) del capítulo al que van cuando el presupuesto lleva el material.
-- Los id de texto con reglas (1030, 2020, 5010) no coinciden con ningún id de entidad, necesidad ni material.

INSERT INTO dbo.Textos (ID_Texto, NombreTexto, OrdenTexto, ID_TextoPadre, NivelCapitulo, MemoTexto) VALUES
(0, N'Portada de los documentos', 0, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\paperw11906\paperh16838\margl1701\margr1701\margt1417\margb1417{\footer\pard\qc\fs16 Amikit.NET - Proyecto de centro de transformaci\''f3n\par}\pard\par}'),
(1, N'Portada del proyecto', 1, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}{\stylesheet{\s0 Normal;}{\s1\b\fs32 heading 1;}{\s2\b\fs24 heading 2;}{\s3\b\i\fs22 heading 3;}{\s4\i\fs20 heading 4;}{\s11\fs22 toc 1;}{\s12\fs20 toc 2;}{\s13\fs20 toc 3;}{\s14\fs20 toc 4;}}\paperw11906\paperh16838\margl1701\margr1701\margt1417\margb1417{\footer\pard\qc\fs16 Amikit.NET - Proyecto de centro de transformaci\''f3n\par}\pard\qc{\b\fs40 PROYECTO DE CENTRO DE TRANSFORMACI\''d3N}\par\pard\qc\fs28 <FUNC>proyecto_descripcion()</FUNC>\par\pard\qc\fs24 Emplazamiento: <FUNC>valor_param(1)</FUNC>\par\pard\qc\fs24 <FUNC>valor_param(12)</FUNC>\par\pard\page\par}'),
(1000, N'Memoria', 1000, NULL, 1, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qc{\b\fs32 MEMORIA}\par}'),
(1010, N'Objeto del proyecto', 1010, 1000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Objeto del proyecto}\par\pard\qj\fs20 El presente proyecto, \''ab<FUNC>proyecto_descripcion()</FUNC>\''bb, define las condiciones t\''e9cnicas y econ\''f3micas de un centro de transformaci\''f3n situado en <FUNC>valor_param(1)</FUNC>.\par}'),
(1020, N'Características del centro', 1020, 1000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Caracter\''edsticas del centro}\par\pard\qj\fs20 Tipo de centro: <FUNC>valor_param(12)</FUNC>.\par\pard\qj\fs20 N\''famero de transformadores: <FUNC>num_trafos()</FUNC>, de <FUNC>valor_param(22)</FUNC> kVA; potencia asignada del transformador: <FUNC>pot_tot()</FUNC> kVA; potencia instalada: <FUNC>potenciaInstalada(Entity18.Valor,Entity22.Valor)</FUNC> kVA.\par\pard\qj\fs20 Protecci\''f3n de los transformadores: <FUNC>valor_param(60)</FUNC>.\par}'),
(1030, N'Descripción de los equipos', 1030, 1000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Descripci\''f3n de los equipos}\par\pard\qj\fs20 El centro lleva los equipos siguientes.\par}'),
(1031, N'Celdas de línea', 1031, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Celdas de l\''ednea}\par\pard\qj\fs20 <FUNC>descripcion_material_necesidad(41)</FUNC>, de tensi\''f3n asignada <FUNC>propiedad_material(41,106)</FUNC> kV.\par}'),
(1032, N'Protección con fusibles', 1032, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Protecci\''f3n con fusibles}\par\pard\qj\fs20 <FUNC>descripcion_necesidad(42)</FUNC>: <FUNC>descripcion_material_necesidad(42)</FUNC>.\par}'),
(1033, N'Protección con interruptor automático', 1033, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Protecci\''f3n con interruptor autom\''e1tico}\par\pard\qj\fs20 <FUNC>descripcion_necesidad(43)</FUNC>: <FUNC>descripcion_material_necesidad(43)</FUNC>.\par}'),
(1034, N'Conjunto compacto', 1034, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Conjunto compacto}\par\pard\qj\fs20 <FUNC>descripcion_material_necesidad(44)</FUNC>, con dos funciones de l\''ednea y una de protecci\''f3n con fusibles.\par}'),
(1035, N'Transformador', 1035, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Transformador}\par\pard\qj\fs20 <FUNC>num_trafos()</FUNC> x <FUNC>descripcion_material_necesidad(45)</FUNC>, de <FUNC>valor_param(22)</FUNC> kVA, 20 kV/400 V.\par}'),
(1036, N'Edificio', 1036, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Edificio}\par\pard\qj\fs20 <FUNC>descripcion_material_necesidad(49)</FUNC>, de <FUNC>propiedad_material(49,107)</FUNC> x <FUNC>propiedad_material(49,108)</FUNC> cm.\par}'),
(1037, N'Edificio de seccionamiento', 1037, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Edificio de seccionamiento}\par\pard\qj\fs20 <FUNC>descripcion_material_necesidad(46)</FUNC>.\par}'),
(1040, N'Normativa', 1040, 1000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Normativa}\par\pard\qj\fs20 Reglamento sobre condiciones t\''e9cnicas y garant\''edas de seguridad en instalaciones el\''e9ctricas de alta tensi\''f3n (RD 337/2014) y sus ITC-RAT; Reglamento electrot\''e9cnico para baja tensi\''f3n (RD 842/2002).\par}'),
(2000, N'Cálculos', 2000, NULL, 1, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qc{\b\fs32 C\''c1LCULOS}\par}'),
(2010, N'Intensidades', 2010, 2000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Intensidades}\par\pard\qj\fs20 Intensidad en media tensi\''f3n (20 kV): I = S / (\u8730?3 \''b7 U) = <FUNC>intensidadPrimario(Entity22.Valor)</FUNC> A.\par\pard\qj\fs20 Intensidad en baja tensi\''f3n (400 V): <FUNC>intensidadSecundario(Entity22.Valor)</FUNC> A.\par}'),
(2020, N'Puesta a tierra', 2020, 2000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Puesta a tierra}\par\pard\qj\fs20 M\''e9todo UNESA, resistividad del terreno 400 \u937?\''b7m. Resistencia de puesta a tierra: <FUNC>resistenciaTierra()</FUNC> \u937?.\par}'),
(2021, N'Electrodo', 2021, NULL, 3, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Electrodo}\par\pard\qj\fs20 Electrodo de protecci\''f3n: <FUNC>descripcion_material_necesidad(50)</FUNC>.\par}'),
(3000, N'Pliego de condiciones', 3000, NULL, 1, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qc{\b\fs32 PLIEGO DE CONDICIONES}\par}'),
(3010, N'Calidad de los materiales', 3010, 3000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Calidad de los materiales}\par\pard\qj\fs20 Los materiales cumplir\''e1n las normas UNE e IEC que les sean de aplicaci\''f3n y llevar\''e1n el marcado CE.\par}'),
(3020, N'Pruebas y puesta en servicio', 3020, 3000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Pruebas y puesta en servicio}\par\pard\qj\fs20 Antes de la puesta en servicio se medir\''e1n la resistencia de puesta a tierra y las tensiones de paso y de contacto.\par}'),
(4000, N'Presupuesto', 4000, NULL, 1, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qc{\b\fs32 PRESUPUESTO}\par}'),
(4010, N'Resumen del presupuesto', 4010, 4000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Resumen del presupuesto}\par\pard\fs20 \trowd\cellx6000\cellx9000\pard\intbl Aparamenta de media tensi\''f3n\cell\pard\intbl\qr <FUNC>precio_capitulo(1)</FUNC> \''80\cell\row\trowd\cellx6000\cellx9000\pard\intbl Transformaci\''f3n\cell\pard\intbl\qr <FUNC>precio_capitulo(2)</FUNC> \''80\cell\row\trowd\cellx6000\cellx9000\pard\intbl Baja tensi\''f3n y servicios auxiliares\cell\pard\intbl\qr <FUNC>precio_capitulo(3)</FUNC> \''80\cell\row\trowd\cellx6000\cellx9000\pard\intbl Obra civil\cell\pard\intbl\qr <FUNC>precio_capitulo(4)</FUNC> \''80\cell\row\trowd\cellx6000\cellx9000\pard\intbl Puesta a tierra\cell\pard\intbl\qr <FUNC>precio_capitulo(5)</FUNC> \''80\cell\row\pard\qj\fs20 Presupuesto de ejecuci\''f3n material: <FUNC>proyecto_Importe()</FUNC> \''80.\par\pard\qj\fs20 Imprevistos (<FUNC>proyecto_PorcentajeImprevistos()</FUNC> %): <FUNC>proyecto_Imprevistos()</FUNC> \''80.\par\pard\qj\fs20 Presupuesto total: <FUNC>proyecto_ImporteTotal()</FUNC> \''80.\par}'),
(5000, N'Listado de planos', 5000, NULL, 1, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qc{\b\fs32 LISTADO DE PLANOS}\par}'),
(5010, N'Planos', 5010, 5000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Planos}\par\pard\qj\fs20 Situaci\''f3n y emplazamiento.\par\pard\qj\fs20 Esquema unifilar.\par}'),
(5011, N'Plano del edificio', 5011, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Planta del centro: <FUNC>descripcion_material_necesidad(49)</FUNC>.\par}'),
(5012, N'Plano del edificio de seccionamiento', 5012, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Planta del centro: <FUNC>descripcion_material_necesidad(46)</FUNC>.\par}'),
(5013, N'Plano de las celdas de línea', 5013, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Celdas de l\''ednea: <FUNC>descripcion_material_necesidad(41)</FUNC>.\par}'),
(5014, N'Plano de la protección con fusibles', 5014, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Protecci\''f3n con fusibles: <FUNC>descripcion_material_necesidad(42)</FUNC>.\par}'),
(5015, N'Plano de la protección con interruptor automático', 5015, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Protecci\''f3n con interruptor autom\''e1tico: <FUNC>descripcion_material_necesidad(43)</FUNC>.\par}'),
(5016, N'Plano del conjunto compacto', 5016, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Conjunto compacto: <FUNC>descripcion_material_necesidad(44)</FUNC>.\par}'),
(5017, N'Plano del transformador', 5017, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Transformador: <FUNC>descripcion_material_necesidad(45)</FUNC>.\par}'),
(5018, N'Plano del cuadro de baja tensión', 5018, NULL, 0, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qj\fs20 Cuadro de baja tensi\''f3n: <FUNC>descripcion_material_necesidad(47)</FUNC>.\par}'),
(6000, N'Estudio básico de seguridad y salud', 6000, NULL, 1, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard\qc{\b\fs32 ESTUDIO B\''c1SICO DE SEGURIDAD Y SALUD}\par}'),
(6010, N'Riesgos y medidas preventivas', 6010, 6000, 2, N'{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\pard{\b\fs24 Riesgos y medidas preventivas}\par\pard\qj\fs20 Riesgo el\''e9ctrico: se trabajar\''e1 sin tensi\''f3n, con las cinco reglas de oro. Ca\''edda de objetos: uso de casco y calzado de seguridad.\par}');
INSERT INTO dbo.DocumentoTexto (ID_Documento, ID_Texto, Documento) VALUES
(1, 1000, 'Memoria'), (2, 2000, 'Calculos'), (3, 3000, 'Pliego'), (4, 4000, 'Presupuesto'), (5, 5000, 'Listado Planos'),
(6, 6000, 'Estudio Basico Seguridad');
GO

-- Hijos directos de un texto (TextosDAL.ObtenerIDTextosHijos); Memoria baja nivel a nivel.
CREATE FUNCTION dbo.fnObtenerIDTextosHijos(@ID_Texto int)
RETURNS TABLE
AS
RETURN (SELECT ID_Texto FROM dbo.Textos WHERE ID_TextoPadre = @ID_Texto)
GO
-- Funciones que nombran los textos de Cálculos: intensidades asignadas (A) de un transformador de @Potencia kVA
-- en 20 kV y en 400 V, y la resistencia de puesta a tierra (ohmios) que dejó PicasCalcularPostMateriales.
CREATE FUNCTION dbo.intensidadPrimario(@Potencia decimal(18,4))
RETURNS decimal(18,2)
AS
BEGIN
    RETURN ROUND(@Potencia / (1.7321 * 20), 2)
END
GO
CREATE FUNCTION dbo.intensidadSecundario(@Potencia decimal(18,4))
RETURNS decimal(18,2)
AS
BEGIN
    RETURN ROUND(@Potencia / (1.7321 * 0.4), 2)
END
GO
CREATE FUNCTION dbo.resistenciaTierra()
RETURNS decimal(18,2)
AS
BEGIN
    RETURN (SELECT ROUND(MAX(ResistenciaTierra), 2) FROM dbo.PicasCalculos)
END
GO

-- Reglas de Texto (9): objetivo el capítulo, condición el material que cubre una necesidad, resultado el texto.
-- El listado de planos (5010) nombra así el plano del edificio del proyecto y los de los materiales que lleva
-- (Planos, 08_Exportaciones.sql).
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES
(901, 'Textos de los equipos', 1030, 9), (902, 'Texto del electrodo de puesta a tierra', 2020, 9),
(903, 'Planos del proyecto', 5010, 9);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES
(901, 901, 'Celdas de línea', 1, 0), (902, 901, 'Protección con fusibles', 1, 0), (903, 901, 'Protección con interruptor', 1, 0),
(904, 901, 'Conjunto compacto', 1, 0), (905, 901, 'Transformador', 1, 0), (906, 901, 'Edificio de transformación', 1, 0),
(907, 901, 'Edificio de seccionamiento', 1, 0), (908, 902, 'Electrodo', 1, 0),
(909, 903, 'Edificio de transformación', 1, 0), (910, 903, 'Edificio de seccionamiento', 1, 0), (911, 903, 'Celdas de línea', 1, 0),
(912, 903, 'Protección con fusibles', 1, 0), (913, 903, 'Protección con interruptor', 1, 0), (914, 903, 'Conjunto compacto', 1, 0),
(915, 903, 'Transformador', 1, 0), (916, 903, 'Cuadro de baja tensión', 1, 0);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Necesidad, Operando, ID_Valor, Activo) VALUES
(901, 901, 41, '=', 101, 1), (902, 902, 42, '=', 102, 1), (903, 903, 43, '=', 103, 1), (904, 904, 44, '=', 104, 1),
(905, 905, 45, '=', 141, 1), (906, 906, 49, '=', 201, 1), (907, 906, 49, '=', 202, 1), (908, 906, 49, '=', 203, 1),
(909, 907, 46, '=', 204, 1), (910, 908, 50, '=', 301, 1), (911, 908, 50, '=', 302, 1), (912, 908, 50, '=', 303, 1),
(913, 908, 50, '=', 304, 1), (914, 908, 50, '=', 305, 1),
(915, 909, 49, '=', 201, 1), (916, 909, 49, '=', 202, 1), (917, 909, 49, '=', 203, 1), (918, 910, 46, '=', 204, 1),
(919, 911, 41, '=', 101, 1), (920, 912, 42, '=', 102, 1), (921, 913, 43, '=', 103, 1), (922, 914, 44, '=', 104, 1),
(923, 915, 45, '=', 141, 1), (924, 916, 47, '=', 151, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Activo) VALUES
(901, 901, 1031, 1), (902, 902, 1032, 1), (903, 903, 1033, 1), (904, 904, 1034, 1), (905, 905, 1035, 1),
(906, 906, 1036, 1), (907, 907, 1037, 1), (908, 908, 2021, 1),
(909, 909, 5011, 1), (910, 910, 5012, 1), (911, 911, 5013, 1), (912, 912, 5014, 1), (913, 913, 5015, 1), (914, 914, 5016, 1),
(915, 915, 5017, 1), (916, 916, 5018, 1);
GO

-- Consultas de las reglas de Texto (EntidadRelacionesQuery), tal como las escribe
-- EntidadRelacionesQueryBL.updateCalculoSQLReglas(9) con las filas de arriba.
DELETE FROM dbo.EntidadRelacionesQuery WHERE ID_Tipo_Relacion = 9;
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas) VALUES
(1030, 9, 'Select ID_Texto', '((MaterialNeces41.ID_Valor in (101)) and (Id_Texto in (1031))) or ((MaterialNeces42.ID_Valor in (102)) and (Id_Texto in (1032))) or ((MaterialNeces43.ID_Valor in (103)) and (Id_Texto in (1033))) or ((MaterialNeces44.ID_Valor in (104)) and (Id_Texto in (1034))) or ((MaterialNeces45.ID_Valor in (141)) and (Id_Texto in (1035))) or ((MaterialNeces49.ID_Valor in (201,202,203)) and (Id_Texto in (1036))) or ((MaterialNeces46.ID_Valor in (204)) and (Id_Texto in (1037)))', '', '', ''),
(2020, 9, 'Select ID_Texto', '((MaterialNeces50.ID_Valor in (301,302,303,304,305)) and (Id_Texto in (2021)))', '', '', ''),
(5010, 9, 'Select ID_Texto', '((MaterialNeces49.ID_Valor in (201,202,203)) and (Id_Texto in (5011))) or ((MaterialNeces46.ID_Valor in (204)) and (Id_Texto in (5012))) or ((MaterialNeces41.ID_Valor in (101)) and (Id_Texto in (5013))) or ((MaterialNeces42.ID_Valor in (102)) and (Id_Texto in (5014))) or ((MaterialNeces43.ID_Valor in (103)) and (Id_Texto in (5015))) or ((MaterialNeces44.ID_Valor in (104)) and (Id_Texto in (5016))) or ((MaterialNeces45.ID_Valor in (141)) and (Id_Texto in (5017))) or ((MaterialNeces47.ID_Valor in (151)) and (Id_Texto in (5018)))', '', '', '');
GO
