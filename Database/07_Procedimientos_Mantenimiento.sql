-- Procedimientos de mantenimiento y consultas de reglas que llaman LanvoTor y GalleRel sin pantalla propia.

-- Copia un material con otro nombre y con sus filas dependientes: características, elementos (con sus
-- propiedades), necesidades que cubre, planos y esquemas. Los id nuevos siguen a los máximos de cada
-- tabla; @id_materialNew devuelve el del material copiado.
CREATE PROCEDURE dbo.spCopiarMaterial
    @id_material int,
    @NombreMaterial varchar(255),
    @id_materialNew int OUTPUT
AS
BEGIN
    DECLARE @desplElementos int
    DECLARE @desplPropiedades int
    DECLARE @desplPlanos int
    DECLARE @desplEsquemas int
    SET @id_materialNew = (SELECT ISNULL(MAX(ID_Material), 0) + 1 FROM dbo.Materiales)
    SET @desplElementos = (SELECT ISNULL(MAX(ID_Elemento), 0) FROM dbo.Elementos) - (SELECT ISNULL(MIN(ID_Elemento), 0) FROM dbo.Elementos WHERE ID_Material = @id_material) + 1
    SET @desplPropiedades = (SELECT ISNULL(MAX(ID_PropiedadElemento), 0) FROM dbo.Propiedades) - (SELECT ISNULL(MIN(ID_PropiedadElemento), 0) FROM dbo.Propiedades WHERE ID_Material = @id_material) + 1
    SET @desplPlanos = (SELECT ISNULL(MAX(ID), 0) FROM dbo.Planos) - (SELECT ISNULL(MIN(ID), 0) FROM dbo.Planos WHERE ID_Material = @id_material) + 1
    SET @desplEsquemas = (SELECT ISNULL(MAX(ID), 0) FROM dbo.EsquemasMateriales) - (SELECT ISNULL(MIN(ID), 0) FROM dbo.EsquemasMateriales WHERE ID_Material = @id_material) + 1

    INSERT INTO dbo.Materiales (ID_Material, ID_Familia, Nombre, ID_Modelo, Importe, Orden, TipoEsquemaGrafico, Dibujo, Esquema, Plano, Imagen, ModificadoPor)
    SELECT @id_materialNew, ID_Familia, @NombreMaterial, ID_Modelo, Importe, Orden, TipoEsquemaGrafico, Dibujo, Esquema, Plano, Imagen, ModificadoPor
    FROM dbo.Materiales WHERE ID_Material = @id_material

    INSERT INTO dbo.MaterialesCaracteristicas (ID_Caracteristica, ID_Material, ModificadoPor)
    SELECT ID_Caracteristica, @id_materialNew, ModificadoPor FROM dbo.MaterialesCaracteristicas WHERE ID_Material = @id_material

    INSERT INTO dbo.Elementos (ID_Elemento, ID_Material, ID_Caracteristica, ValTXTCaracteristica, ValNumCaracteristica, OrdenPreferente, Orden, Cubierta, ModificadoPor, Posicion)
    SELECT ID_Elemento + @desplElementos, @id_materialNew, ID_Caracteristica, ValTXTCaracteristica, ValNumCaracteristica, OrdenPreferente, Orden, Cubierta, ModificadoPor, Posicion
    FROM dbo.Elementos WHERE ID_Material = @id_material

    -- Las propiedades de un elemento del material pasan al elemento copiado.
    INSERT INTO dbo.Propiedades (ID_PropiedadElemento, ID_PropiedadGeneral, ID_Material, ID_Elemento, ValorPropiedad, ValorNumericoPropiedad, OrdenPropiedad, ModificadoPor)
    SELECT p.ID_PropiedadElemento + @desplPropiedades, p.ID_PropiedadGeneral, @id_materialNew,
        CASE WHEN e.ID_Elemento IS NULL THEN p.ID_Elemento ELSE p.ID_Elemento + @desplElementos END,
        p.ValorPropiedad, p.ValorNumericoPropiedad, p.OrdenPropiedad, p.ModificadoPor
    FROM dbo.Propiedades p
    LEFT JOIN dbo.Elementos e ON e.ID_Elemento = p.ID_Elemento AND e.ID_Material = @id_material
    WHERE p.ID_Material = @id_material

    INSERT INTO dbo.MaterialesNecesidades (ID_Necesidad, ID_Material, Cubierto, OrdenMaterial, ModificadoPor)
    SELECT ID_Necesidad, @id_materialNew, Cubierto, OrdenMaterial, ModificadoPor FROM dbo.MaterialesNecesidades WHERE ID_Material = @id_material

    INSERT INTO dbo.Planos (ID, ID_Material, Nombre, PuntoInsercion, PlanoCaracteristica, ModificadoPor)
    SELECT ID + @desplPlanos, @id_materialNew, Nombre, PuntoInsercion, PlanoCaracteristica, ModificadoPor FROM dbo.Planos WHERE ID_Material = @id_material

    INSERT INTO dbo.EsquemasMateriales (ID, ID_Material, Esquema, ModificadoPor)
    SELECT ID + @desplEsquemas, @id_materialNew, Esquema, ModificadoPor FROM dbo.EsquemasMateriales WHERE ID_Material = @id_material
END
GO

-- EntidadResultadosTemp guarda, por regla de preferentes (tipo 3), el valor que da a la entidad objetivo
-- y los valores de las entidades de sus condiciones. De ahí se deriva la caché de preferentes por la
-- primera entidad de la condición: la entidad objetivo toma ese valor preferente cuando la entidad 1
-- tiene ese valor. Se rehace entera.
CREATE PROCEDURE dbo.CalcularValoresPreferentesEntidadPrimera
AS
BEGIN
    DELETE FROM dbo.EntidadRelacionesQueryCache

    INSERT INTO dbo.EntidadRelacionesQueryCache (ID_EntidadObjetivo, ID_ValorPreferenteEntidadObjetivo, ValorNumericoEntidadObjetivo, ID_Entidad, ID_ValorPreferente, Valor, ValorNumerico)
    SELECT DISTINCT t.ID_EntidadObjetivo, t.ID_ValorResultado, o.ValorNumerico, t.ID_Entidad1, t.ID_Valor1, v.Valor, v.ValorNumerico
    FROM dbo.EntidadResultadosTemp t
    INNER JOIN dbo.Valores o ON o.ID_Valor = t.ID_ValorResultado
    INNER JOIN dbo.Valores v ON v.ID_Valor = t.ID_Valor1
    WHERE t.ID_Tipo_Relacion = 3
END
GO

-- Entidades visibles por defecto, con su grupo y sección, en el orden de la pantalla de parámetros.
-- ObtenerTodasEntidades da todas, con su visibilidad por defecto y el valor numérico de su preferente.
CREATE PROCEDURE dbo.ObtenerEntidadesVisiblesPorDefecto
AS
BEGIN
    SELECT e.ID_Entidad, e.Entidad, e.Tipo_Entidad, e.OrdenEntidad, e.ID_GrupoEntidad, ISNULL(g.ID_Seccion, 0) AS ID_Seccion,
        e.VisibleEntidad, ISNULL(e.ID_ValorPreferente, 0) AS ID_ValorPreferente, e.TieneImagen, e.TooltipEntidad
    FROM dbo.Entidades e
    LEFT JOIN dbo.Grupos g ON g.ID_Grupo = e.ID_GrupoEntidad
    LEFT JOIN dbo.Secciones s ON s.ID = g.ID_Seccion
    WHERE e.VisibleEntidad = 1
    ORDER BY s.Orden, g.OrdenGrupo, e.OrdenEntidad
END
GO
CREATE PROCEDURE dbo.ObtenerTodasEntidades
AS
BEGIN
    SELECT e.ID_Entidad, e.Entidad, e.Tipo_Entidad, e.OrdenEntidad, e.ID_GrupoEntidad, ISNULL(g.ID_Seccion, 0) AS ID_Seccion,
        e.VisibleEntidad AS Visible, e.VisibleEntidad AS VisiblePorDefecto, ISNULL(e.ID_ValorPreferente, 0) AS ID_ValorPreferente,
        ISNULL(v.ValorNumerico, 0) AS ValorNumerico, e.TieneImagen, e.TooltipEntidad
    FROM dbo.Entidades e
    LEFT JOIN dbo.Grupos g ON g.ID_Grupo = e.ID_GrupoEntidad
    LEFT JOIN dbo.Secciones s ON s.ID = g.ID_Seccion
    LEFT JOIN dbo.Valores v ON v.ID_Valor = e.ID_ValorPreferente
    ORDER BY s.Orden, g.OrdenGrupo, e.OrdenEntidad
END
GO

-- Evaluación de las reglas de entidades (relaciones de tipo 1 Opciones, 2 Parametros, 3 Preferentes,
-- 4 Imagen) con los valores de una lista, igual que las condiciones que escribe
-- EntidadRelacionesQueryBL.ObtenerQueryResultadosIDPosibles y que sustituye el programa:
-- - condición de entidad: su valor (ValorNumerico con dos decimales si es numerico o enumerado; si no,
--   el id del valor) contra el de la condición (ValorNumerico de su ID_Valor, o ID_Valor, o ValorManual);
--   las de una misma entidad se juntan: alguna '=' (si las hay) y todas las demás; NegarRegla niega el
--   grupo de la última entidad (la de mayor id);
-- - condición de función: dbo.<Funcion>(valores de las entidades Param1, Param2), con dos decimales,
--   contra ValorManual;
-- - una regla que nombra una entidad que no está en la lista no se cumple.

-- 1 si @Valor <Operando> @Referencia se cumple; 0 si no, o si falta alguno de los dos.
CREATE FUNCTION dbo.CumpleOperando(@Valor decimal(18,4), @Operando varchar(10), @Referencia decimal(18,4))
RETURNS int
AS
BEGIN
    RETURN CASE WHEN @Operando = '=' AND @Valor = @Referencia OR @Operando = '<>' AND @Valor <> @Referencia
        OR @Operando = '<' AND @Valor < @Referencia OR @Operando = '<=' AND @Valor <= @Referencia
        OR @Operando = '>' AND @Valor > @Referencia OR @Operando = '>=' AND @Valor >= @Referencia THEN 1 ELSE 0 END
END
GO
-- Valor de la función de reglas @Funcion (fila de Funciones) con los valores de sus parámetros. Sin SQL
-- dinámico, cada función de reglas de entidades se nombra aquí; otra da NULL y su condición no se cumple.
CREATE FUNCTION dbo.ValorFuncionRegla(@Funcion varchar(255), @Param1 decimal(18,4), @Param2 decimal(18,4))
RETURNS decimal(18,4)
AS
BEGIN
    IF @Funcion = 'potenciaInstalada'
        RETURN dbo.potenciaInstalada(@Param1, @Param2)
    RETURN NULL
END
GO
-- Valores que seleccionan las reglas que se cumplen con la lista: los resultados activos de la regla entre
-- los valores de la entidad objetivo, o todos sus valores si la regla no tiene resultados.
CREATE FUNCTION dbo.fnValoresDeReglas(@TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY)
RETURNS TABLE
AS
RETURN (
    SELECT r.ID_Tipo_Relacion, v.ID_EntidadValor, v.ID_Valor, g.ID AS ID_Regla
    FROM dbo.Reglas g
    INNER JOIN dbo.Relaciones r ON r.ID = g.ID_Relacion
    INNER JOIN dbo.Valores v ON v.ID_EntidadValor = r.ID_Entidad_Objetivo
    WHERE g.Activo = 1 AND r.ID_Tipo_Relacion BETWEEN 1 AND 4
      AND (v.ID_Valor IN (SELECT s.Id_ValorResultado FROM dbo.Reglas_Resultados s WHERE s.ID_Regla = g.ID AND s.Activo = 1)
           OR NOT EXISTS (SELECT 1 FROM dbo.Reglas_Resultados s WHERE s.ID_Regla = g.ID AND s.Activo = 1))
      AND NOT EXISTS (
          SELECT 1 FROM dbo.Reglas_Condiciones c
          INNER JOIN dbo.Funciones f ON f.ID = c.ID_Funcion
          LEFT JOIN dbo.Entidades e1 ON CAST(e1.ID_Entidad AS varchar(50)) = f.Param1
          LEFT JOIN @TEntidadValorPreferente t1 ON t1.Id_Entidad = e1.ID_Entidad
          LEFT JOIN dbo.Entidades e2 ON CAST(e2.ID_Entidad AS varchar(50)) = f.Param2
          LEFT JOIN @TEntidadValorPreferente t2 ON t2.Id_Entidad = e2.ID_Entidad
          WHERE c.ID_Regla = g.ID AND c.Activo = 1 AND c.ID_Entidad IS NULL
            AND dbo.CumpleOperando(ROUND(dbo.ValorFuncionRegla(f.Funcion,
                    CASE WHEN e1.Tipo_Entidad IN ('numerico', 'enumerado') THEN ROUND(t1.ValorNumerico, 2) ELSE t1.Id_ValorPreferente END,
                    CASE WHEN e2.Tipo_Entidad IN ('numerico', 'enumerado') THEN ROUND(t2.ValorNumerico, 2) ELSE t2.Id_ValorPreferente END), 2),
                c.Operando, c.ValorManual) = 0)
      AND NOT EXISTS (
          SELECT 1
          FROM (SELECT c.ID_Regla, c.ID_Entidad, c.Operando, t.Id_Entidad AS Dada,
                    dbo.CumpleOperando(CASE WHEN e.Tipo_Entidad IN ('numerico', 'enumerado') THEN ROUND(t.ValorNumerico, 2) ELSE t.Id_ValorPreferente END,
                        c.Operando,
                        CASE WHEN c.ID_Valor IS NULL THEN c.ValorManual WHEN e.Tipo_Entidad IN ('numerico', 'enumerado') THEN cv.ValorNumerico ELSE c.ID_Valor END) AS Cumple
                FROM dbo.Reglas_Condiciones c
                INNER JOIN dbo.Entidades e ON e.ID_Entidad = c.ID_Entidad
                LEFT JOIN @TEntidadValorPreferente t ON t.Id_Entidad = c.ID_Entidad
                LEFT JOIN dbo.Valores cv ON cv.ID_Valor = c.ID_Valor
                WHERE c.Activo = 1) k
          WHERE k.ID_Regla = g.ID
          GROUP BY k.ID_Entidad
          HAVING COUNT(k.Dada) < COUNT(*)
              OR CASE WHEN (SUM(CASE WHEN k.Operando = '=' THEN 1 ELSE 0 END) = 0 OR SUM(CASE WHEN k.Operando = '=' THEN k.Cumple ELSE 0 END) > 0)
                       AND SUM(CASE WHEN k.Operando <> '=' THEN 1 - k.Cumple ELSE 0 END) = 0 THEN 1 ELSE 0 END
                 = CASE WHEN g.NegarRegla = 1 AND k.ID_Entidad = (SELECT MAX(m.ID_Entidad) FROM dbo.Reglas_Condiciones m WHERE m.ID_Regla = g.ID AND m.Activo = 1) THEN 1 ELSE 0 END)
)
GO

-- Valores posibles de las entidades de la lista: los visibles (Valor_Visible) y los que dan las reglas que
-- se cumplen con los valores preferentes.
CREATE PROCEDURE dbo.ObtenerValoresPosibilesV2
    @IDsEntiades dbo.TListaEnteros READONLY,
    @TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    SELECT DISTINCT v.ID_EntidadValor, v.Valor, ISNULL(v.ValorNumerico, 0) AS ValorNumerico, v.ID_Valor, v.Descripcion, v.ToolTip, v.OrdenValor
    FROM @IDsEntiades i
    INNER JOIN dbo.Valores v ON v.ID_EntidadValor = i.ID
    WHERE v.Valor_Visible = 1
       OR v.ID_Valor IN (SELECT x.ID_Valor FROM dbo.fnValoresDeReglas(@TEntidadValorPreferente) x)
    ORDER BY v.ID_EntidadValor, v.OrdenValor
END
GO

-- Entidades de la lista que se ven: las visibles por defecto y las ocultas a las que una regla que se
-- cumple da algún valor.
CREATE PROCEDURE dbo.ObtenerEntidadesVisiblesV2
    @TIDsEntiades dbo.TListaEnteros READONLY,
    @TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    SELECT e.ID_Entidad
    FROM @TIDsEntiades i
    INNER JOIN dbo.Entidades e ON e.ID_Entidad = i.ID
    WHERE e.VisibleEntidad = 1
       OR e.ID_Entidad IN (SELECT x.ID_EntidadValor FROM dbo.fnValoresDeReglas(@TEntidadValorPreferente) x)
    ORDER BY e.ID_Entidad
END
GO

-- Imágenes de los valores de las entidades con imagen de la lista: la del propio valor o, si no tiene,
-- la del resultado de la regla de imagen (tipo 4) que lo elige.
CREATE PROCEDURE dbo.ObtenerImagenesDeEntidadesV2
    @TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    SELECT v.ID_EntidadValor, v.ID_Valor, v.Imagen
    FROM dbo.Valores v
    INNER JOIN dbo.Entidades e ON e.ID_Entidad = v.ID_EntidadValor
    WHERE e.TieneImagen = 1 AND v.Imagen IS NOT NULL
      AND v.ID_EntidadValor IN (SELECT t.Id_Entidad FROM @TEntidadValorPreferente t)
    UNION
    SELECT x.ID_EntidadValor, x.ID_Valor, ISNULL(v.Imagen, s.Imagen)
    FROM dbo.fnValoresDeReglas(@TEntidadValorPreferente) x
    INNER JOIN dbo.Entidades e ON e.ID_Entidad = x.ID_EntidadValor
    INNER JOIN dbo.Valores v ON v.ID_Valor = x.ID_Valor
    INNER JOIN dbo.Reglas_Resultados s ON s.ID_Regla = x.ID_Regla AND s.Id_ValorResultado = x.ID_Valor AND s.Activo = 1
    WHERE x.ID_Tipo_Relacion = 4 AND e.TieneImagen = 1
      AND x.ID_EntidadValor IN (SELECT t.Id_Entidad FROM @TEntidadValorPreferente t)
END
GO

-- Valores preferentes: devuelve la lista con el preferente de cada entidad de @TIDsEntiades recalculado.
-- Si una sola regla de preferentes (tipo 3) que se cumple le da un valor, ese; si le dan varios, id 0,
-- Valor '-1' y número -1; si ninguna, su preferente guardado (Entidades.ID_ValorPreferente) o id 0 y '0'.
-- Como el programa, que calcula las entidades en orden y cada una con los preferentes ya calculados de las
-- anteriores, se repite con la lista nueva hasta que ningún preferente cambia.
CREATE PROCEDURE dbo.ObtenerValoresPreferentesEntidadesV2
    @TIDsEntiades dbo.TListaEnteros READONLY,
    @TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    DECLARE @Nueva dbo.TEntidadValorPreferente
    INSERT INTO @Nueva (Id_Entidad, Id_ValorPreferente, Valor, ValorNumerico)
    SELECT t.Id_Entidad,
        CASE WHEN i.ID IS NULL THEN t.Id_ValorPreferente ELSE ISNULL(v.ID_Valor, 0) END,
        CASE WHEN i.ID IS NULL THEN t.Valor WHEN p.Reglas > 1 THEN '-1' WHEN v.ID_Valor IS NULL THEN '0' ELSE v.Valor END,
        CASE WHEN i.ID IS NULL THEN t.ValorNumerico WHEN p.Reglas > 1 THEN -1 ELSE ISNULL(v.ValorNumerico, 0) END
    FROM @TEntidadValorPreferente t
    LEFT JOIN (SELECT DISTINCT ID FROM @TIDsEntiades) i ON i.ID = t.Id_Entidad
    LEFT JOIN (SELECT x.ID_EntidadValor, COUNT(DISTINCT x.ID_Valor) AS Reglas, MIN(x.ID_Valor) AS ID_Valor
               FROM dbo.fnValoresDeReglas(@TEntidadValorPreferente) x
               WHERE x.ID_Tipo_Relacion = 3
               GROUP BY x.ID_EntidadValor) p ON p.ID_EntidadValor = t.Id_Entidad
    LEFT JOIN dbo.Entidades e ON e.ID_Entidad = t.Id_Entidad
    LEFT JOIN dbo.Valores v ON v.ID_EntidadValor = t.Id_Entidad AND ISNULL(p.Reglas, 0) <= 1
        AND v.ID_Valor = CASE WHEN p.Reglas = 1 THEN p.ID_Valor ELSE e.ID_ValorPreferente END

    IF EXISTS (SELECT 1 FROM @Nueva n INNER JOIN @TEntidadValorPreferente t ON t.Id_Entidad = n.Id_Entidad
               WHERE n.Id_ValorPreferente <> t.Id_ValorPreferente OR n.ValorNumerico <> t.ValorNumerico)
        EXEC dbo.ObtenerValoresPreferentesEntidadesV2 @TIDsEntiades, @Nueva
    ELSE
        SELECT Id_Entidad, Id_ValorPreferente, Valor, ValorNumerico FROM @Nueva ORDER BY Id_Entidad
END
GO
-- Variante con las mismas listas y el mismo resultado.
CREATE PROCEDURE dbo.ObtenerValoresPreferentesEntidadesV3
    @TIDsEntiades dbo.TListaEnteros READONLY,
    @TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY
AS
BEGIN
    EXEC dbo.ObtenerValoresPreferentesEntidadesV2 @TIDsEntiades, @TEntidadValorPreferente
END
GO
