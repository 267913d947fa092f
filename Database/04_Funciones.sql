-- Funciones escalares que nombran las reglas del catálogo (una por fila de Funciones).
-- El motor de reglas las escribe como dbo.<Funcion>(<parámetros>) en el SQL que genera, con los
-- parámetros en el orden de Funciones.Param1..Param33, y las evalúa con "select dbo.<Funcion>(...)".

-- Potencia instalada (kVA): número de transformadores (entidad 18) por la potencia de cada uno (entidad 22).
CREATE FUNCTION dbo.potenciaInstalada(@NumTrafos decimal(18,4), @Potencia decimal(18,4))
RETURNS decimal(18,4)
AS
BEGIN
    RETURN @NumTrafos * @Potencia
END
GO
