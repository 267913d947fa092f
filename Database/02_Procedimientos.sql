-- Procedimientos almacenados y funciones que llama el programa.

-- Comprueba el valor numérico que trae la lista para la entidad @IDEntidad contra sus rangos (Rangos):
-- por cada rango que el valor incumple devuelve una fila con el texto del error; si cumple, ninguna fila.
-- Un límite NULL no limita.
CREATE PROCEDURE dbo.ComprobarElRango
    @TEntidadValorPreferente dbo.TEntidadValorPreferente READONLY,
    @IDEntidad int
AS
BEGIN
    SELECT e.Error
    FROM @TEntidadValorPreferente t
    INNER JOIN dbo.Rangos r ON r.ID_Entidad = t.Id_Entidad
    INNER JOIN dbo.Errores e ON e.ID = r.ID_Error
    WHERE t.Id_Entidad = @IDEntidad
      AND (t.ValorNumerico < r.ValorMin OR t.ValorNumerico > r.ValorMax)
END
GO

-- Copia una relación con otro nombre, con sus entidades (ER), sus reglas, condiciones y resultados.
-- Los id nuevos siguen a los máximos de cada tabla; @id_relacionNew devuelve el de la copia.
CREATE PROCEDURE dbo.spCopiarRelacion
    @id_relacion int,
    @id_relacionNew int OUTPUT,
    @nombreRelacionNew varchar(255)
AS
BEGIN
    DECLARE @desplReglas int
    DECLARE @desplCondiciones int
    DECLARE @desplResultados int
    SET @id_relacionNew = (SELECT ISNULL(MAX(ID), 0) + 1 FROM dbo.Relaciones)
    SET @desplReglas = (SELECT ISNULL(MAX(ID), 0) FROM dbo.Reglas) - (SELECT ISNULL(MIN(ID), 0) FROM dbo.Reglas WHERE ID_Relacion = @id_relacion) + 1
    SET @desplCondiciones = (SELECT ISNULL(MAX(ID), 0) FROM dbo.Reglas_Condiciones) - (SELECT ISNULL(MIN(c.ID), 0) FROM dbo.Reglas_Condiciones c INNER JOIN dbo.Reglas r ON r.ID = c.ID_Regla WHERE r.ID_Relacion = @id_relacion) + 1
    SET @desplResultados = (SELECT ISNULL(MAX(ID), 0) FROM dbo.Reglas_Resultados) - (SELECT ISNULL(MIN(s.ID), 0) FROM dbo.Reglas_Resultados s INNER JOIN dbo.Reglas r ON r.ID = s.ID_Regla WHERE r.ID_Relacion = @id_relacion) + 1

    INSERT INTO dbo.Relaciones (ID, Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion, ModificadoPor)
    SELECT @id_relacionNew, @nombreRelacionNew, ID_Entidad_Objetivo, ID_Tipo_Relacion, ModificadoPor FROM dbo.Relaciones WHERE ID = @id_relacion

    INSERT INTO dbo.ER (ID_Relacion, ID_Entidad, ModificadoPor)
    SELECT @id_relacionNew, ID_Entidad, ModificadoPor FROM dbo.ER WHERE ID_Relacion = @id_relacion

    INSERT INTO dbo.Reglas (ID, ID_Relacion, Descripcion, Activo, NegarRegla, ModificadoPor)
    SELECT ID + @desplReglas, @id_relacionNew, Descripcion, Activo, NegarRegla, ModificadoPor FROM dbo.Reglas WHERE ID_Relacion = @id_relacion

    INSERT INTO dbo.Reglas_Condiciones (ID, ID_Regla, ID_Entidad, ID_Material, ID_Funcion, Parametros, ID_Necesidad, ID_Familia, ID_Caracteristica, ID_GrupoNeces, Operando, ID_Valor, ValorManual, ValorTexto, Activo, ModificadoPor)
    SELECT c.ID + @desplCondiciones, c.ID_Regla + @desplReglas, c.ID_Entidad, c.ID_Material, c.ID_Funcion, c.Parametros, c.ID_Necesidad, c.ID_Familia, c.ID_Caracteristica, c.ID_GrupoNeces, c.Operando, c.ID_Valor, c.ValorManual, c.ValorTexto, c.Activo, c.ModificadoPor
    FROM dbo.Reglas_Condiciones c INNER JOIN dbo.Reglas r ON r.ID = c.ID_Regla WHERE r.ID_Relacion = @id_relacion

    INSERT INTO dbo.Reglas_Resultados (ID, ID_Regla, Id_ValorResultado, ValorManual, Imagen, Activo, ModificadoPor)
    SELECT s.ID + @desplResultados, s.ID_Regla + @desplReglas, s.Id_ValorResultado, s.ValorManual, s.Imagen, s.Activo, s.ModificadoPor
    FROM dbo.Reglas_Resultados s INNER JOIN dbo.Reglas r ON r.ID = s.ID_Regla WHERE r.ID_Relacion = @id_relacion
END
GO
