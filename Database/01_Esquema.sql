-- Esquema de la base de datos JaldetiaAmikit: tablas, tipos tabla y vistas que nombra el código.
-- Los ID de catálogo los calcula la aplicación (MAX + 1); sólo LogHistoricoCambios.ID_Historico es IDENTITY.

-- Modelo de reglas: entidades, valores, relaciones, reglas y funciones

CREATE TABLE dbo.Secciones (
    ID int NOT NULL PRIMARY KEY,
    Seccion varchar(255) NULL,
    Orden int NULL,
    Visible bit NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Grupos (
    ID_Grupo int NOT NULL PRIMARY KEY,
    NGrupo nvarchar(255) NULL,
    ID_Seccion int NULL,
    OrdenGrupo int NULL,
    VisibleGrupo bit NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Entidades (
    ID_Entidad int NOT NULL PRIMARY KEY,
    Entidad varchar(255) NULL,
    Tipo_Entidad varchar(20) NULL,
    OrdenEntidad int NULL,
    ID_GrupoEntidad int NULL,
    VisibleEntidad bit NULL,
    ID_ValorPreferente int NULL,
    TieneImagen bit NULL,
    TooltipEntidad varchar(1000) NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Valores (
    ID_Valor int NOT NULL PRIMARY KEY,
    ID_ValorProlog int NULL,
    ID_EntidadValor int NULL,
    Descripcion varchar(255) NULL,
    Valor varchar(255) NULL,
    ValorNumerico decimal(18,4) NULL,
    ValorPreferente bit NULL,
    ToolTip varchar(1000) NULL,
    Imagen varchar(max) NULL,
    OrdenValor int NULL,
    Valor_Visible bit NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Tipos_Relacion (
    ID int NOT NULL PRIMARY KEY,
    Tipo_Relacion varchar(100) NULL)
GO
CREATE TABLE dbo.Relaciones (
    ID int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    ID_Entidad_Objetivo int NULL,
    ID_Tipo_Relacion int NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT FK_Relaciones_Tipos_Relacion FOREIGN KEY (ID_Tipo_Relacion) REFERENCES dbo.Tipos_Relacion (ID))
GO
CREATE TABLE dbo.ER (
    ID_Relacion int NOT NULL,
    ID_Entidad int NOT NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_ER PRIMARY KEY (ID_Relacion, ID_Entidad),
    CONSTRAINT FK_ER_Relaciones FOREIGN KEY (ID_Relacion) REFERENCES dbo.Relaciones (ID))
GO
CREATE TABLE dbo.Reglas (
    ID int NOT NULL PRIMARY KEY,
    ID_Relacion int NULL,
    Descripcion varchar(1000) NULL,
    Activo bit NULL,
    NegarRegla bit NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT FK_Reglas_Relaciones FOREIGN KEY (ID_Relacion) REFERENCES dbo.Relaciones (ID))
GO
CREATE TABLE dbo.Reglas_Condiciones (
    ID int NOT NULL PRIMARY KEY,
    ID_Regla int NULL,
    ID_Entidad int NULL,
    ID_Material int NULL,
    ID_Funcion int NULL,
    Parametros varchar(1000) NULL,
    ID_Necesidad int NULL,
    ID_Familia int NULL,
    ID_Caracteristica int NULL,
    ID_GrupoNeces int NULL,
    Operando varchar(10) NULL,
    ID_Valor int NULL,
    ValorManual decimal(18,4) NULL,
    ValorTexto varchar(255) NULL,
    Activo bit NULL DEFAULT 1,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT FK_Reglas_Condiciones_Reglas FOREIGN KEY (ID_Regla) REFERENCES dbo.Reglas (ID))
GO
CREATE TABLE dbo.Reglas_Resultados (
    ID int NOT NULL PRIMARY KEY,
    ID_Regla int NULL,
    Id_ValorResultado int NULL,
    ValorManual decimal(18,4) NULL,
    Imagen varchar(max) NULL,
    Activo bit NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT FK_Reglas_Resultados_Reglas FOREIGN KEY (ID_Regla) REFERENCES dbo.Reglas (ID))
GO
-- Cada fila nombra una función escalar dbo.<Funcion>; Param1..Param33 son los id de entidad (o pNecesidad, pMaterial...) que recibe.
CREATE TABLE dbo.Funciones (
    ID int NOT NULL PRIMARY KEY,
    Funcion varchar(255) NULL,
    Comentario varchar(1000) NULL,
    Param1 varchar(50) NULL, Param2 varchar(50) NULL, Param3 varchar(50) NULL, Param4 varchar(50) NULL,
    Param5 varchar(50) NULL, Param6 varchar(50) NULL, Param7 varchar(50) NULL, Param8 varchar(50) NULL,
    Param9 varchar(50) NULL, Param10 varchar(50) NULL, Param11 varchar(50) NULL, Param12 varchar(50) NULL,
    Param13 varchar(50) NULL, Param14 varchar(50) NULL, Param15 varchar(50) NULL, Param16 varchar(50) NULL,
    Param17 varchar(50) NULL, Param18 varchar(50) NULL, Param19 varchar(50) NULL, Param20 varchar(50) NULL,
    Param21 varchar(50) NULL, Param22 varchar(50) NULL, Param23 varchar(50) NULL, Param24 varchar(50) NULL,
    Param25 varchar(50) NULL, Param26 varchar(50) NULL, Param27 varchar(50) NULL, Param28 varchar(50) NULL,
    Param29 varchar(50) NULL, Param30 varchar(50) NULL, Param31 varchar(50) NULL, Param32 varchar(50) NULL,
    Param33 varchar(50) NULL,
    VisibleReglas bit NULL,
    ParametrosNoFijos bit NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Errores (
    ID int NOT NULL PRIMARY KEY,
    Error varchar(1000) NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Rangos (
    ID int NOT NULL PRIMARY KEY,
    ID_Entidad int NULL,
    ValorMin decimal(18,4) NULL,
    ValorMax decimal(18,4) NULL,
    ID_Error int NULL,
    ID_Funcion int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.AnalisisCondicionExcluirEntidades (
    ID_Condicion int NOT NULL PRIMARY KEY,
    ID_Entidad int NULL,
    Condicion varchar(max) NULL,
    ModificadoPor varchar(100) NULL)
GO

-- Materiales: capítulos, líneas, familias, modelos, características, elementos y propiedades

CREATE TABLE dbo.Capitulos (
    ID_Capitulo int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    Orden int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Lineas (
    ID_Linea int NOT NULL PRIMARY KEY,
    ID_Capitulo int NULL,
    Nombre varchar(255) NULL,
    Orden int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Familias (
    ID_Familia int NOT NULL PRIMARY KEY,
    ID_Linea int NULL,
    Nombre varchar(255) NULL,
    Orden int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Modelos (
    ID_Modelo int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Materiales (
    ID_Material int NOT NULL PRIMARY KEY,
    ID_Familia int NULL,
    Nombre varchar(255) NULL,
    ID_Modelo int NULL,
    Importe decimal(18,4) NULL,
    Orden int NULL,
    TipoEsquemaGrafico int NULL,
    Dibujo varchar(max) NULL,
    Esquema varchar(255) NULL,
    Plano varchar(255) NULL,
    Imagen varchar(max) NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Caracteristicas (
    ID_Caracteristica int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    Orden int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.MaterialesCaracteristicas (
    ID_Caracteristica int NOT NULL,
    ID_Material int NOT NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_MaterialesCaracteristicas PRIMARY KEY (ID_Caracteristica, ID_Material))
GO
CREATE TABLE dbo.Elementos (
    ID_Elemento int NOT NULL PRIMARY KEY,
    ID_Material int NULL,
    ID_Caracteristica int NULL,
    ValTXTCaracteristica varchar(255) NULL,
    ValNumCaracteristica decimal(18,4) NULL,
    OrdenPreferente int NULL,
    Orden int NULL,
    Cubierta bit NULL,
    ModificadoPor varchar(100) NULL,
    Posicion varchar(50) NULL)
GO
CREATE TABLE dbo.PropiedadesGenerales (
    ID_PropiedadGeneral int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    ModificadoPor varchar(100) NULL)
GO
-- Propiedades_DAL lee p.* por posición: el orden de las columnas cuenta.
CREATE TABLE dbo.Propiedades (
    ID_PropiedadElemento int NOT NULL PRIMARY KEY,
    ID_PropiedadGeneral int NULL,
    ID_Material int NULL,
    ID_Elemento int NULL,
    ValorPropiedad varchar(255) NULL,
    ValorNumericoPropiedad decimal(18,4) NULL,
    OrdenPropiedad int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.EsquemasMateriales (
    ID int NOT NULL PRIMARY KEY,
    ID_Material int NULL,
    Esquema varchar(255) NULL,
    ModificadoPor varchar(100) NULL DEFAULT '')
GO
CREATE TABLE dbo.Planos (
    ID int NOT NULL PRIMARY KEY,
    ID_Material int NULL,
    Nombre varchar(255) NULL,
    PuntoInsercion varchar(100) NULL,
    PlanoCaracteristica bit NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Fusibles (
    ID_Fusible int NOT NULL PRIMARY KEY,
    Tipo int NULL,
    MinimaTension decimal(18,4) NULL,
    Tension decimal(18,4) NULL,
    MinimaPotencia decimal(18,4) NULL,
    Potencia decimal(18,4) NULL,
    CorrienteFusible decimal(18,4) NULL,
    ModificadoPor varchar(100) NULL)
GO
-- Configuraciones de electrodo de puesta a tierra de cada material (varias por material).
CREATE TABLE dbo.MaterialConexionATierra (
    ID_Material int NOT NULL,
    Picas int NOT NULL,
    Profundidad decimal(18,4) NOT NULL,
    Kr decimal(18,4) NULL,
    Kc decimal(18,4) NULL,
    Kp decimal(18,4) NULL,
    Kp_a_t decimal(18,4) NULL,
    Kp_t_t decimal(18,4) NULL,
    Xedificio int NULL,
    Yedificio int NULL,
    Xelectrodo int NULL,
    Yelectrodo int NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_MaterialConexionATierra PRIMARY KEY (ID_Material, Picas, Profundidad))
GO

-- Necesidades

CREATE TABLE dbo.GrupoNecesidades (
    ID_GrupoNecesidades int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    Orden int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Necesidades (
    ID_Necesidad int NOT NULL PRIMARY KEY,
    ID_GrupoNecesidades int NULL,
    Nombre varchar(255) NULL,
    Compuesta bit NULL,
    Orden int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.NecesidadesIncompatibles (
    ID_Necesidad int NOT NULL,
    ID_NecesidadIncompatible int NOT NULL,
    ID_NecesidadIncompatibleProlog int NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_NecesidadesIncompatibles PRIMARY KEY (ID_Necesidad, ID_NecesidadIncompatible))
GO
CREATE TABLE dbo.MaterialesNecesidades (
    ID_Necesidad int NOT NULL,
    ID_Material int NOT NULL,
    Cubierto bit NULL,
    OrdenMaterial int NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_MaterialesNecesidades PRIMARY KEY (ID_Necesidad, ID_Material))
GO
CREATE TABLE dbo.MaterialesNoSustituibles (
    ID_MaterialesNoSustituibles int NOT NULL PRIMARY KEY,
    ID_Material int NULL,
    Id_MaterialEdificio int NULL,
    ID_Necesidad int NULL,
    TipoCentro int NULL,
    NumTrafos int NULL,
    ID_Linea int NULL,
    TipoAparamenta int NULL,
    ID_Familia int NULL,
    NoSustituible bit NULL,
    NoBorrar bit NULL,
    Añadir bit NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.PosicionTrafoCbt (
    ID int NOT NULL PRIMARY KEY,
    Id_Necesidad int NULL,
    Posicion int NULL,
    ModificadoPor varchar(100) NULL)
GO

-- Textos de la memoria y del presupuesto

CREATE TABLE dbo.Textos (
    ID_Texto int NOT NULL PRIMARY KEY,
    NombreTexto nvarchar(255) NULL,
    OrdenTexto int NULL,
    MemoTexto nvarchar(max) NULL,
    ID_TextoPadre int NULL,
    NivelCapitulo smallint NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.DocumentoTexto (
    ID_Documento int NOT NULL PRIMARY KEY,
    ID_Texto int NULL,
    Documento varchar(max) NULL)
GO
CREATE TABLE dbo.TextoPresto (
    ID_Texto int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    Descripcion varchar(max) NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.TextoPrestoMateriales (
    ID_Texto int NOT NULL,
    ID_Material int NOT NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_TextoPrestoMateriales PRIMARY KEY (ID_Texto, ID_Material))
GO
-- Mensajes_DAL lee SELECT * por posición: ID_Mensaje, Campo, Mensaje.
CREATE TABLE dbo.Mensajes (
    ID_Mensaje int NOT NULL PRIMARY KEY,
    Campo varchar(255) NULL,
    Mensaje varchar(1000) NULL,
    ModificadoPor varchar(100) NULL)
GO

-- Datos que calcula el motor de reglas

-- Fragmentos SQL por entidad y tipo de relación; se escribe con SqlCommandBuilder (las 6 primeras columnas van en este orden).
CREATE TABLE dbo.EntidadRelacionesQuery (
    ID_Entidad int NOT NULL,
    ID_Tipo_Relacion int NOT NULL,
    selectQuery varchar(max) NULL,
    whereQuery varchar(max) NULL,
    orderQuery varchar(max) NULL,
    reglasID varchar(max) NULL,
    entidadesReglas varchar(max) NULL,
    ModificadoPor varchar(100) NULL,
    CONSTRAINT PK_EntidadRelacionesQuery PRIMARY KEY (ID_Entidad, ID_Tipo_Relacion))
GO
CREATE TABLE dbo.EntidadRelacionesQueryCache (
    ID_EntidadObjetivo int NULL,
    ID_ValorPreferenteEntidadObjetivo int NULL,
    ValorNumericoEntidadObjetivo decimal(18,4) NULL,
    ID_Entidad int NULL,
    ID_ValorPreferente int NULL,
    Valor varchar(255) NULL,
    ValorNumerico decimal(18,4) NULL)
GO
-- Se carga con SqlBulkCopy por posición: objetivo, relación, tipo, regla, valor resultado y hasta 20 pares entidad/valor de las condiciones.
CREATE TABLE dbo.EntidadResultadosTemp (
    ID_EntidadObjetivo int NULL,
    ID_Relacion int NULL,
    ID_Tipo_Relacion int NULL,
    ID_Regla int NULL,
    ID_ValorResultado int NULL,
    ID_Entidad1 int NULL, ID_Valor1 int NULL, ID_Entidad2 int NULL, ID_Valor2 int NULL,
    ID_Entidad3 int NULL, ID_Valor3 int NULL, ID_Entidad4 int NULL, ID_Valor4 int NULL,
    ID_Entidad5 int NULL, ID_Valor5 int NULL, ID_Entidad6 int NULL, ID_Valor6 int NULL,
    ID_Entidad7 int NULL, ID_Valor7 int NULL, ID_Entidad8 int NULL, ID_Valor8 int NULL,
    ID_Entidad9 int NULL, ID_Valor9 int NULL, ID_Entidad10 int NULL, ID_Valor10 int NULL,
    ID_Entidad11 int NULL, ID_Valor11 int NULL, ID_Entidad12 int NULL, ID_Valor12 int NULL,
    ID_Entidad13 int NULL, ID_Valor13 int NULL, ID_Entidad14 int NULL, ID_Valor14 int NULL,
    ID_Entidad15 int NULL, ID_Valor15 int NULL, ID_Entidad16 int NULL, ID_Valor16 int NULL,
    ID_Entidad17 int NULL, ID_Valor17 int NULL, ID_Entidad18 int NULL, ID_Valor18 int NULL,
    ID_Entidad19 int NULL, ID_Valor19 int NULL, ID_Entidad20 int NULL, ID_Valor20 int NULL)
GO

-- Datos de trabajo del proyecto abierto

CREATE TABLE dbo.TempElementosMateriales (
    id_material int NULL,
    id_caracteristica int NULL,
    id_elemento int NULL,
    id_necesidad int NULL,
    id_linea int NULL,
    OrdenMaterial int NULL)
GO
CREATE TABLE dbo.Proyectos (
    IDProyecto int NOT NULL PRIMARY KEY,
    Descripcion varchar(1000) NULL,
    Fecha datetime NULL,
    AjustePrevio int NULL,
    Subtotal int NULL,
    PorcentajeImprevisto int NULL,
    Imprevisto int NULL,
    Total int NULL,
    ModificadoPor varchar(100) NULL)
GO
-- Configuraciones tipo de electrodos de picas (X, Y, profundidad H, número N, longitud L y coeficientes Kr, Kp, Kc).
CREATE TABLE dbo.Picas (
    ID int NOT NULL PRIMARY KEY,
    X decimal(18,4) NULL,
    Y decimal(18,4) NULL,
    H decimal(18,4) NULL,
    N decimal(18,4) NULL,
    L decimal(18,4) NULL,
    KR decimal(18,4) NULL,
    KP decimal(18,4) NULL,
    KC decimal(18,4) NULL,
    Designacion varchar(100) NULL,
    Geometria varchar(100) NULL,
    ModificadoPor varchar(100) NULL)
GO
-- Resultado del cálculo de la puesta a tierra (PicasCalcular): electrodo elegido, valores calculados y
-- admisibles; Error = 1 cuando ningún electrodo cumple.
CREATE TABLE dbo.PicasCalculos (
    ID_Pica int NULL,
    Resistividad decimal(18,4) NULL,
    IntensidadDefecto decimal(18,4) NULL,
    ResistenciaTierra decimal(18,4) NULL,
    TensionDefecto decimal(18,4) NULL,
    TensionPaso decimal(18,4) NULL,
    TensionPasoAdmisible decimal(18,4) NULL,
    TensionContacto decimal(18,4) NULL,
    TensionContactoAdmisible decimal(18,4) NULL,
    Error bit NOT NULL DEFAULT 0)
GO

-- Usuarios, histórico, versiones y estadísticas

CREATE TABLE dbo.Usuarios (
    ID_Usuario int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    Apellidos varchar(255) NULL,
    Login varchar(100) NULL,
    Contraseña varchar(255) NULL,
    email varchar(255) NULL,
    idioma varchar(10) NULL,
    ID_PerfilAcceso int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.LogHistoricoCambios (
    ID_Historico int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Tipo varchar(10) NULL,
    Tabla varchar(255) NULL,
    ValorOriginal varchar(max) NULL,
    ValorNuevo varchar(max) NULL,
    Fecha datetime NULL,
    Usuario varchar(100) NULL,
    Observacion varchar(1000) NULL)
GO
CREATE TABLE dbo.Versiones (
    ID_Version int NOT NULL PRIMARY KEY,
    Version varchar(50) NULL,
    Observaciones varchar(max) NULL,
    Fecha datetime NULL,
    Link varchar(1000) NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Actualizacion (
    ID int NOT NULL PRIMARY KEY,
    Nombre varchar(255) NULL,
    Imagen varbinary(max) NULL,
    Formato varchar(20) NULL,
    Tipo varchar(50) NULL,
    ID_Version int NULL,
    ModificadoPor varchar(100) NULL)
GO
CREATE TABLE dbo.Estadisticas (
    id_cliente uniqueidentifier NOT NULL,
    fecha datetime NOT NULL,
    cantidad_proyectos int NULL,
    CONSTRAINT PK_Estadisticas PRIMARY KEY (id_cliente, fecha))
GO

-- Tipos tabla de los parámetros de los procedimientos

-- Entidad con su valor preferente y su valor numérico (TVPEntidadValorDL; las columnas van por posición).
CREATE TYPE dbo.TEntidadValorPreferente AS TABLE (
    Id_Entidad int NULL,
    Id_ValorPreferente int NULL,
    Valor varchar(255) NULL,
    ValorNumerico decimal(18,4) NULL)
GO
-- Lista de id (TVPIntegerDL).
CREATE TYPE dbo.TListaEnteros AS TABLE (
    ID int NULL)
GO

-- Tipos de relación fijos (Enums.TipoRelacionEnum)

INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (1, 'Opciones');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (2, 'Parametros');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (3, 'Preferentes');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (4, 'Imagen');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (5, 'Necesidad');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (6, 'Material');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (7, 'Caracteristica');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (8, 'Precio');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (9, 'Texto');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (10, 'Planos');
INSERT INTO dbo.Tipos_Relacion (ID, Tipo_Relacion) VALUES (11, 'Esquemas');
GO

-- Vistas

-- Tablas del catálogo que se actualizan desde el servidor (filtro del histórico de cambios).
CREATE VIEW dbo.vTablasActualizar AS
SELECT 'Actualizacion' AS name UNION ALL SELECT 'AnalisisCondicionExcluirEntidades' UNION ALL SELECT 'Capitulos'
UNION ALL SELECT 'Caracteristicas' UNION ALL SELECT 'DocumentoTexto' UNION ALL SELECT 'Elementos' UNION ALL SELECT 'Entidades'
UNION ALL SELECT 'ER' UNION ALL SELECT 'Errores' UNION ALL SELECT 'EsquemasMateriales' UNION ALL SELECT 'Familias'
UNION ALL SELECT 'Funciones' UNION ALL SELECT 'Fusibles' UNION ALL SELECT 'GrupoNecesidades' UNION ALL SELECT 'Grupos'
UNION ALL SELECT 'Lineas' UNION ALL SELECT 'MaterialConexionATierra' UNION ALL SELECT 'Materiales'
UNION ALL SELECT 'MaterialesCaracteristicas' UNION ALL SELECT 'MaterialesNecesidades' UNION ALL SELECT 'MaterialesNoSustituibles'
UNION ALL SELECT 'Mensajes' UNION ALL SELECT 'Modelos' UNION ALL SELECT 'Necesidades' UNION ALL SELECT 'NecesidadesIncompatibles'
UNION ALL SELECT 'Picas' UNION ALL SELECT 'Planos' UNION ALL SELECT 'PosicionTrafoCbt' UNION ALL SELECT 'Propiedades'
UNION ALL SELECT 'PropiedadesGenerales' UNION ALL SELECT 'Rangos' UNION ALL SELECT 'Reglas' UNION ALL SELECT 'Reglas_Condiciones'
UNION ALL SELECT 'Reglas_Resultados' UNION ALL SELECT 'Relaciones' UNION ALL SELECT 'Secciones' UNION ALL SELECT 'TextoPresto'
UNION ALL SELECT 'TextoPrestoMateriales' UNION ALL SELECT 'Textos' UNION ALL SELECT 'Tipos_Relacion' UNION ALL SELECT 'Valores'
UNION ALL SELECT 'Versiones'
GO
-- Funciones de reglas cuyo valor se calcula aparte y se sustituye en el SQL generado: nombre, 'string' si las
-- condiciones la comparan con un texto (si no, 'numerico'), y 1 si el valor depende de sus parámetros.
CREATE VIEW dbo.vFunction2ReplaceInCode AS
SELECT f.Funcion,
    CASE WHEN EXISTS (SELECT 1 FROM dbo.Reglas_Condiciones rc WHERE rc.ID_Funcion = f.ID AND rc.ValorTexto IS NOT NULL)
        THEN 'string' ELSE 'numerico' END AS Tipo,
    CASE WHEN f.Param1 IS NULL AND (f.ParametrosNoFijos IS NULL OR f.ParametrosNoFijos = 0) THEN 0 ELSE 1 END AS CalculoDinamico
FROM dbo.Funciones f
WHERE f.VisibleReglas = 1 AND f.Funcion IS NOT NULL
GO
-- Entidades que no aparecen en ninguna condición (ER o Reglas_Condiciones) de reglas de tipo Preferentes (3) / Parametros (2).
CREATE VIEW dbo.vEntitiesNotInRulesPreferentes AS
SELECT e.ID_Entidad FROM dbo.Entidades e
WHERE NOT EXISTS (SELECT 1 FROM dbo.ER er INNER JOIN dbo.Relaciones r ON r.ID = er.ID_Relacion
                  WHERE er.ID_Entidad = e.ID_Entidad AND r.ID_Tipo_Relacion = 3)
  AND NOT EXISTS (SELECT 1 FROM dbo.Reglas_Condiciones rc INNER JOIN dbo.Reglas g ON g.ID = rc.ID_Regla
                  INNER JOIN dbo.Relaciones r ON r.ID = g.ID_Relacion
                  WHERE rc.ID_Entidad = e.ID_Entidad AND r.ID_Tipo_Relacion = 3)
GO
CREATE VIEW dbo.vEntitiesNotInRulesParametros AS
SELECT e.ID_Entidad FROM dbo.Entidades e
WHERE NOT EXISTS (SELECT 1 FROM dbo.ER er INNER JOIN dbo.Relaciones r ON r.ID = er.ID_Relacion
                  WHERE er.ID_Entidad = e.ID_Entidad AND r.ID_Tipo_Relacion = 2)
  AND NOT EXISTS (SELECT 1 FROM dbo.Reglas_Condiciones rc INNER JOIN dbo.Reglas g ON g.ID = rc.ID_Regla
                  INNER JOIN dbo.Relaciones r ON r.ID = g.ID_Relacion
                  WHERE rc.ID_Entidad = e.ID_Entidad AND r.ID_Tipo_Relacion = 2)
GO
-- Entidades que ninguna relación del tipo tiene como objetivo (Opciones 1, Parametros 2, Preferentes 3, Imagen 4).
-- Opciones: ni objetivo ni condición, porque la pantalla también la mira para la entidad que cambia.
CREATE VIEW dbo.vEntitiesWithNoRulesOpciones AS
SELECT e.ID_Entidad FROM dbo.Entidades e
WHERE NOT EXISTS (SELECT 1 FROM dbo.Relaciones r WHERE r.ID_Entidad_Objetivo = e.ID_Entidad AND r.ID_Tipo_Relacion = 1)
  AND NOT EXISTS (SELECT 1 FROM dbo.Reglas_Condiciones rc INNER JOIN dbo.Reglas g ON g.ID = rc.ID_Regla
                  INNER JOIN dbo.Relaciones r ON r.ID = g.ID_Relacion
                  WHERE rc.ID_Entidad = e.ID_Entidad AND r.ID_Tipo_Relacion = 1)
GO
CREATE VIEW dbo.vEntitiesWithNoRulesParametros AS
SELECT e.ID_Entidad FROM dbo.Entidades e
WHERE NOT EXISTS (SELECT 1 FROM dbo.Relaciones r WHERE r.ID_Entidad_Objetivo = e.ID_Entidad AND r.ID_Tipo_Relacion = 2)
GO
CREATE VIEW dbo.vEntitiesWithNoRulesPreferentes AS
SELECT e.ID_Entidad FROM dbo.Entidades e
WHERE NOT EXISTS (SELECT 1 FROM dbo.Relaciones r WHERE r.ID_Entidad_Objetivo = e.ID_Entidad AND r.ID_Tipo_Relacion = 3)
GO
CREATE VIEW dbo.vEntitiesWithNoRulesImagenes AS
SELECT e.ID_Entidad FROM dbo.Entidades e
WHERE e.TieneImagen = 1
  AND NOT EXISTS (SELECT 1 FROM dbo.Relaciones r WHERE r.ID_Entidad_Objetivo = e.ID_Entidad AND r.ID_Tipo_Relacion = 4)
GO
