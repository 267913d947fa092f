-- Catálogo mínimo de la pantalla de parámetros: secciones, grupos, entidades, valores, rangos, reglas
-- de tipo Opciones (1), Parametros (2), Preferentes (3) e Imagen (4), mensajes y las consultas de reglas
-- (EntidadRelacionesQuery). Qué efecto da cada fila lo dicen los comentarios de cada bloque.
-- Los id de entidad 12, 18 y 22 son los de TorsaLia.Constantes y ObsaVio.Enums.IdEntidadEnum.

-- Secciones y grupos

INSERT INTO dbo.Secciones (ID, Seccion, Orden, Visible) VALUES (1, 'Datos generales', 1, 1);
INSERT INTO dbo.Secciones (ID, Seccion, Orden, Visible) VALUES (2, 'Centro de transformación', 2, 1);
INSERT INTO dbo.Grupos (ID_Grupo, NGrupo, ID_Seccion, OrdenGrupo, VisibleGrupo) VALUES (1, 'Emplazamiento', 1, 1, 1);
INSERT INTO dbo.Grupos (ID_Grupo, NGrupo, ID_Seccion, OrdenGrupo, VisibleGrupo) VALUES (2, 'Tipo de centro', 2, 1, 1);
INSERT INTO dbo.Grupos (ID_Grupo, NGrupo, ID_Seccion, OrdenGrupo, VisibleGrupo) VALUES (3, 'Transformadores', 2, 2, 1);
INSERT INTO dbo.Grupos (ID_Grupo, NGrupo, ID_Seccion, OrdenGrupo, VisibleGrupo) VALUES (4, 'Protecciones', 2, 3, 1);
GO

-- Entidades (una de cada Tipo_Entidad) y sus valores. Imagen: nombre del dibujo en la carpeta Dibujos.

INSERT INTO dbo.Entidades (ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, TieneImagen, TooltipEntidad)
VALUES (1, 'Emplazamiento', 'texto', 1, 1, 1, 11, 0, 'Dirección o paraje donde se instala el centro.');
INSERT INTO dbo.Entidades (ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, TieneImagen, TooltipEntidad)
VALUES (12, 'Tipo de centro', 'enumeradoTexto', 1, 2, 1, 651, 1, 'Centro de transformación o de seccionamiento, y su envolvente.');
INSERT INTO dbo.Entidades (ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, TieneImagen, TooltipEntidad)
VALUES (18, 'Número de transformadores', 'enumerado', 1, 3, 1, 181, 0, 'Transformadores que lleva el centro; depende del tipo de centro.');
INSERT INTO dbo.Entidades (ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, TieneImagen, TooltipEntidad)
VALUES (22, 'Potencia del transformador (kVA)', 'numerico', 2, 3, 0, 222, 1, 'Potencia asignada de cada transformador, entre 100 y 630 kVA.');
INSERT INTO dbo.Entidades (ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, TieneImagen, TooltipEntidad)
VALUES (60, 'Protección de los transformadores', 'enumeradoTexto', 1, 4, 1, 601, 0, 'Fusibles hasta 1000 kVA instalados; por encima, interruptor automático.');

INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (11, 1, 'Sin definir', 'Sin definir', 0, 1, NULL, NULL, 1, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (651, 12, 'Centro prefabricado de superficie', 'PFU', 0, 1, 'Edificio prefabricado de hormigón, de uno o dos transformadores.', 'tipocentro_prefabricado.png', 1, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (652, 12, 'Centro compacto', 'CMP', 0, 0, 'Envolvente compacta de un solo transformador.', 'tipocentro_compacto.png', 2, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (653, 12, 'Centro de seccionamiento', 'SEC', 0, 0, 'Sólo aparamenta de maniobra, sin transformador.', 'tipocentro_seccionamiento.png', 3, 1);
-- Los valores de 18 no son visibles por sí mismos: la regla de Opciones dice cuáles se ofrecen.
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (180, 18, 'Ninguno', '0', 0, 0, 'Centro sin transformador.', NULL, 1, 0);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (181, 18, '1 transformador', '1', 1, 1, 'Un transformador.', NULL, 2, 0);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (182, 18, '2 transformadores', '2', 2, 0, 'Dos transformadores iguales.', NULL, 3, 0);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (221, 22, '250 kVA', '250', 250, 0, 'Transformador de 250 kVA.', NULL, 1, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (222, 22, '400 kVA', '400', 400, 1, 'Transformador de 400 kVA.', NULL, 2, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (223, 22, '630 kVA', '630', 630, 0, 'Transformador de 630 kVA.', NULL, 3, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (601, 60, 'Fusibles', 'FUS', 0, 1, 'Protección con fusibles limitadores.', NULL, 1, 1);
INSERT INTO dbo.Valores (ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible)
VALUES (602, 60, 'Interruptor automático', 'INT', 0, 0, 'Protección con interruptor automático y relé.', NULL, 2, 1);
GO

-- Rango del valor numérico que se escribe a mano (ComprobarElRango): hasta el mayor transformador del catálogo.

INSERT INTO dbo.Errores (ID, Error) VALUES (1, 'La potencia del transformador debe estar entre 100 y 630 kVA.');
INSERT INTO dbo.Rangos (ID, ID_Entidad, ValorMin, ValorMax, ID_Error, ID_Funcion) VALUES (1, 22, 100, 630, 1, NULL);
GO

-- Funciones de reglas (04_Funciones.sql); Param1..: entidades cuyo valor recibe.

INSERT INTO dbo.Funciones (ID, Funcion, Comentario, Param1, Param2, VisibleReglas, ParametrosNoFijos)
VALUES (1, 'potenciaInstalada', 'Potencia instalada (kVA): número de transformadores por la potencia de cada uno.', '18', '22', 1, 0);
GO

-- Relaciones (entidad objetivo y tipo), las entidades de sus condiciones (ER), sus reglas, condiciones y resultados

INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (1, 'Opciones del número de transformadores', 18, 1);
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (2, 'Preferente del número de transformadores', 18, 3);
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (3, 'Visibilidad de la potencia del transformador', 22, 2);
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (4, 'Imagen de la potencia del transformador', 22, 4);
INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion) VALUES (5, 'Preferente de la protección de los transformadores', 60, 3);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES (1, 12);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES (2, 12);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES (3, 12);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES (4, 12);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES (5, 18);
INSERT INTO dbo.ER (ID_Relacion, ID_Entidad) VALUES (5, 22);

INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (1, 1, 'Prefabricado: uno o dos transformadores', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (2, 1, 'Compacto: un transformador', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (3, 1, 'Seccionamiento: ningún transformador', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (4, 2, 'Prefabricado: dos transformadores', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (5, 2, 'Seccionamiento: ningún transformador', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (6, 3, 'Con transformador se pide su potencia', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (7, 4, 'Prefabricado: dibujo del transformador de 630 kVA', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (8, 4, 'Compacto: dibujo del transformador de 400 kVA', 1, 0);
INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla) VALUES (9, 5, 'Más de 1000 kVA instalados: interruptor automático', 1, 0);

INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (1, 1, 12, '=', 651, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (2, 2, 12, '=', 652, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (3, 3, 12, '=', 653, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (4, 4, 12, '=', 651, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (5, 5, 12, '=', 653, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (6, 6, 12, '<>', 653, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (7, 7, 12, '=', 651, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, Operando, ID_Valor, Activo) VALUES (8, 8, 12, '=', 652, 1);
INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Funcion, Operando, ValorManual, Activo) VALUES (9, 9, 1, '>', 1000, 1);

INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (1, 1, 181, NULL, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (2, 1, 182, NULL, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (3, 2, 181, NULL, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (4, 3, 180, NULL, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (5, 4, 182, NULL, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (6, 5, 180, NULL, 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (7, 7, 223, 'potencia_630_prefabricado.png', 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (8, 8, 222, 'potencia_400_compacto.png', 1);
INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, Imagen, Activo) VALUES (9, 9, 602, NULL, 1);
GO

-- Mensajes (Campo -> texto) que lee el programa. 'Centro de seccionamiento' es la descripción del valor
-- 653 de la entidad 12: se muestra al elegirlo (ParametrizacionProyecto, CellValueChanged).

INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (1, 'txtIntro', 'Elija los parámetros del centro de arriba abajo; al pulsar en uno se ve aquí su descripción.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (2, 'Centro de seccionamiento', 'Un centro de seccionamiento no lleva transformadores: no se piden su número ni su potencia.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (3, 'ProyectoGuardado', 'El proyecto se ha guardado.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (4, 'IndicarTitulo', 'Indique el título del proyecto.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (5, 'txtCerrar', 'Se perderán los cambios que no se hayan guardado.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (6, 'txtCerrar1', '¿Desea continuar?');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (7, 'txtConstruir', 'El proyecto se ha construido: ya puede ver el esquema, el presupuesto y la memoria.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (8, 'txtAvisoAnadir', 'Para añadir, sustituir o borrar un material, púlselo con el botón derecho.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (9, 'txtAvisoSustituir', 'No hay ningún material que pueda sustituir a este.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (10, 'IntroPresupuesto', 'Puede ajustar los precios y el porcentaje de imprevistos del presupuesto.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (11, 'ErrorVerificarTierras', 'Ningún electrodo de puesta a tierra cumple las tensiones de paso y de contacto admisibles.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (12, 'ErrorVerificarTierras1', 'Pulse Corregir para cambiar los parámetros o Continuar para seguir con el proyecto.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (13, 'ErrorAnadir1', 'Este cable o tubo no se puede añadir con los que ya tiene el proyecto.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (14, 'ErrorAnadir2', 'Este cable o tubo no cabe en el edificio.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (15, 'ErrorAnadir3', 'El edificio de seccionamiento ya tiene este material.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (16, 'ErrorAnadir4', 'Este material de potencia no cabe en el edificio.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (17, 'ErrorAnadir5', 'La tensión de este material no es la del centro.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (18, 'ErrorAnadir6', 'Este material no cabe en el edificio.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (19, 'txtAjuste', 'El ajuste de precios debe ser mayor que 0 y no mayor que 2.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (20, 'txtPresupuestoImprevisto', 'El porcentaje de imprevistos debe estar entre 0 y 100.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (21, 'txtBorrarCapitulo', '¿Desea borrar el capítulo {0} del presupuesto?');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (22, 'SeleccionarCapitulo', 'Seleccione un capítulo del presupuesto.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (23, 'txtBorrarEdifSeccionamiento', 'El edificio de seccionamiento no se puede borrar.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (24, 'txtBorrarEdificio', 'Este material no se puede borrar.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (25, 'txtBorrarAparamenta', 'Esta aparamenta no se puede borrar mientras el centro tenga su maquinaria.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (26, 'FicheroEnUso', 'El fichero {0} está abierto en otro programa. Ciérrelo y vuelva a intentarlo.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (27, 'ficherobc3generado', 'Se ha generado el fichero {0}.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (28, 'EdificioSinPlano', 'El edificio del proyecto no tiene plano.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (29, 'txtBorrarProyecto', '¿Desea borrar el proyecto seleccionado?');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (30, 'NoSeleccionados', 'No hay ningún proyecto seleccionado.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (31, 'NoEliminados', 'No hay proyectos que borrar.');
INSERT INTO dbo.Mensajes (ID_Mensaje, Campo, Mensaje) VALUES (32, 'ProyectoCopiado', 'El proyecto se ha copiado.');
GO

-- Consultas de las reglas de tipo 1 a 4 (EntidadRelacionesQuery), tal como las escribe
-- EntidadRelacionesQueryBL.updateCalculoSQLReglas(1..4) sobre este catálogo (el programa no las calcula al arrancar).
-- entidadesReglas (que el programa no escribe): la entidad objetivo en las filas de tipo 3 y 4 con whereQuery, que son
-- las que leen ObtenerEntidadesPreferentes y ObtenerImagenesDeEntidades; vacío en las demás.

INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (18, 1, 'Select distinct Id_EntidadValor,ID_Valor,Valor,ValorNumerico,Descripcion,ToolTip', '((Entity12.ID_Valor in (651)) and (ID_EntidadValor=18 and ID_Valor in (181,182))) or ((Entity12.ID_Valor in (652)) and (ID_EntidadValor=18 and ID_Valor in (181))) or ((Entity12.ID_Valor in (653)) and (ID_EntidadValor=18 and ID_Valor in (180)))', 'Order by OrdenValor', '(ID_EntidadValor=18 and ID_Valor in (1,2,3,4))', '');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (22, 2, 'Select distinct *', '((Entity12.ID_Valor not in (653)) and (ID_EntidadValor=22))', '', '', '');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (1, 3, 'Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico', '', 'Order by OrdenValor', '(ID_EntidadValor=1 and ID_Valor in (11))', '');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (12, 3, 'Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico', '', 'Order by OrdenValor', '(ID_EntidadValor=12 and ID_Valor in (651))', '');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (18, 3, 'Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico', '((Entity12.ID_Valor in (651)) and (ID_EntidadValor=18 and ID_Valor in (182))) or ((Entity12.ID_Valor in (653)) and (ID_EntidadValor=18 and ID_Valor in (180)))', 'Order by OrdenValor', '(ID_EntidadValor=18 and ID_Valor in (181))', '18');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (22, 3, 'Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico', '', 'Order by OrdenValor', '(ID_EntidadValor=22 and ID_Valor in (222))', '');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (60, 3, 'Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico', '((dbo.potenciaInstalada(Entity18.Valor,Entity22.Valor)>1000) and (ID_EntidadValor=60 and ID_Valor in (602)))', 'Order by OrdenValor', '(ID_EntidadValor=60 and ID_Valor in (601))', '60');
INSERT INTO dbo.EntidadRelacionesQuery (ID_Entidad, ID_Tipo_Relacion, selectQuery, whereQuery, orderQuery, reglasID, entidadesReglas)
VALUES (22, 4, 'Select distinct Id_Entidad,Imagen', '((Entity12.ID_Valor in (651)) and (ID_EntidadValor=22 and ID_Valor in (223))) or ((Entity12.ID_Valor in (652)) and (ID_EntidadValor=22 and ID_Valor in (222)))', 'Order by OrdenValor', 'v.ID_Valor=r.Id_ValorResultado AND (ID in (7,8))', '22');
GO
