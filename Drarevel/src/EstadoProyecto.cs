namespace Drarevel
{
    /// <summary>
    /// Enumera el estado del proyecto para la interface de usuario
    /// </summary>
    enum EstadoProyecto
    {
        /// <summary>
        /// nuevo is first, so it is the default value of the enum.
        /// </summary>
        nuevo,
        editando,
        noEditable
    }
}
