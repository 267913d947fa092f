/*
 * Business layer for a material catalogue: chapters, lines, families, models and materials, with
 * their images, drawings, plans and schemes, non-substitutable material rules, transformer
 * positions and a temporary table of element rows. Almost every public method forwards its
 * arguments to one MaterialesDAL instance, built in the constructor, and returns the DAL's answer
 * unchanged. The user set through setUsuarioLogin is stored on that same DAL instance, so it
 * applies to every later call. The code with its own logic does four things: it hangs materials
 * under the chapter/line/family tree, narrows a list of candidate replacement materials
 * (QuitarNoSustituibles with NoSustituiblesEdifio and NoSustituiblesTrafo), decides whether a
 * material may be added (SePuedeAñadir, CabeMaterialAnadir, TensionCorrecta), and builds temp
 * element rows. Several of these methods change the lists they are given in place rather than
 * returning copies.
 */
using LanvoTor;
using NorveVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalleRel;
using NorveVia.InterfazUsuario;
using static ObsaVio.Enums;
using System.ComponentModel;

namespace LanvoTor
{
    /// <summary>
    /// Holds no cache of its own; apart from the lazily built relations query object, all state
    /// lives in the DAL instance, so two MaterialesBL objects do not share a login user.
    /// </summary>
    public class MaterialesBL
    {
        /// <summary>
        /// Created once per MaterialesBL and used by every forwarding method; it also carries the
        /// login user, so it must not be replaced after setUsuarioLogin has run.
        /// </summary>
        private MaterialesDAL objMaterialDAL; // variable de la capa de datos
        /// <summary>
        /// Left null until the first call to TensionCorrecta(MaterialDL, ...), which creates it and
        /// then reuses it on every later call through this instance.
        /// </summary>
        private EntidadRelacionesQueryBL objEntidadRelacionesQuery;

        /// <summary>
        /// Constructor
        /// </summary>
        public MaterialesBL()
        {
            // Built eagerly so that no forwarding method needs a null check before using the DAL.
            this.objMaterialDAL = new MaterialesDAL();
        }

        /// <summary>
        /// Establece el usuario que trabaja en esta sesión
        /// </summary>
        /// <param name="usuarioLogin"></param>
        public void setUsuarioLogin(string usuarioLogin)
        {
            // The value lives on the DAL, so DAL calls made before this one run with whatever user
            // the DAL held by default.
            this.objMaterialDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// método que devuelve un DataTable cargado con la información de la capa de datos de los Capítulos
        /// </summary>
        /// <returns></returns>
        public DataTable ObtenerCapitulos()
        {
            // No caching in this layer; each call goes to the DAL again and returns its table as
            // it comes.
            return this.objMaterialDAL.ObtenerCapitulos();
        }

        /// <summary>
        /// Passes the fixed argument 0, the same call that CargarListaCapitulos makes, so both
        /// methods return the same kind of list.
        /// </summary>
        public List<Presupuestos_UI> ObtenerListaCapitulos()
        {
            return this.objMaterialDAL.ObtenerListaCapitulos(0);
        }

        public Presupuestos_UI ObtenerCapitulo(int pIDCapitulo)
        {
            // Single-chapter lookup by id; any not-found behaviour is decided by the DAL, not
            // here.
            return this.objMaterialDAL.ObtenerCapitulo(pIDCapitulo);
        }

        /// <summary>
        /// Método que devuelve el mayor ID de los capítulos
        /// </summary>
        /// <returns></returns>
        public int ObtenerIDMaximoCapitulos()
        {
            // The maximum is read at call time; nothing here reserves it, so two callers can read
            // the same value.
            return this.objMaterialDAL.ObtenerIDMaximoCapitulos();
        }

        /// <summary>
        /// método que devuelve el entero que indica si se han añadido correctamente los nuevos valores en la capa de datos 
        /// </summary>
        /// <param name="capitulosDL"></param>
        /// <returns></returns>
        public int AñadirCapitulos(MaterialDL capitulosDL)
        {
            // The result code from the DAL is returned unchanged; this layer does no validation of
            // the MaterialDL before it is sent.
            return this.objMaterialDAL.AñadirCapitulos(capitulosDL);
        }

        /// <summary>
        /// método que devuelve el entero que indica si se han editado correctamente los valores en la capa de datos 
        /// </summary>
        /// <param name="capitulosDL"></param>
        /// <returns></returns>
        public int EditarCapitulos(MaterialDL capitulosDL)
        {
            // Same pass-through pattern as AñadirCapitulos, with the edited MaterialDL going
            // straight to the DAL.
            return this.objMaterialDAL.EditarCapitulos(capitulosDL);
        }

        /// <summary>
        /// método que devuelve el entero que indica si se ha eliminado correctamente el capítulo en la capa de datos 
        /// </summary>
        /// <param name="IDCapitulo"></param>
        /// <returns></returns>
        public int EliminarCapitulos(int IDCapitulo)
        {
            // Does not call TieneLineas first; callers that must not delete a chapter with lines
            // have to check that themselves.
            return this.objMaterialDAL.EliminarCapitulos(IDCapitulo);
        }

        /// <summary>
        /// método que devuelve si el capitulo tiene línea asignadas
        /// </summary>
        /// <param name="IDCapitulo"></param>
        /// <returns></returns>
        public int TieneLineas(int IDCapitulo)
        {
            // Returns the DAL's integer as is; this class never reads it, so its meaning is set by
            // the DAL and the callers.
            return this.objMaterialDAL.TieneLineas(IDCapitulo);
        }

        /// <summary>
        /// método que devuelve un DataTable cargado con la información de la capa de datos de las líneas del capítulo
        /// </summary>
        /// <param name="idCapitulo">capítulo por el que se filtrará la lista de líneas</param>
        /// <returns></returns>
        public DataTable ObtenerLineasDeCapitulo(int idCapitulo)
        {
            // The chapter id is passed through without checking that the chapter exists.
            return this.objMaterialDAL.ObtenerLineasDeCapitulo(idCapitulo);
        }

        /// <summary>
        /// método que devuelve un DataTable cargado con la información de la capa de datos de las líneas
        /// </summary>
        /// <returns></returns>
        public DataTable ObtenerLineas()
        {
            // Unfiltered counterpart of ObtenerLineasDeCapitulo.
            return this.objMaterialDAL.ObtenerLineas();
        }

        /// <summary>
        /// Método que devuelve el mayor ID de las líneas
        /// </summary>
        /// <returns></returns>
        public int ObtenerIDMaximoLineas()
        {
            // Like the other maximum-id methods, this reads the value once and does not lock it.
            return this.objMaterialDAL.ObtenerIDMaximoLineas();
        }

        /// <summary>
        /// método que devuelve el entero que indica si se han añadido correctamente los nuevos valores en la capa de datos 
        /// </summary>
        /// <param name="lineasDL"></param>
        /// <returns></returns>
        public int AñadirLineas(MaterialDL lineasDL)
        {
            // Result code comes straight from the DAL's insert.
            return this.objMaterialDAL.AñadirLineas(lineasDL);
        }

        /// <summary>
        /// método que devuelve el entero que indica si se han editado correctamente los valores en la capa de datos 
        /// </summary>
        /// <param name="lineasDL"></param>
        /// <returns></returns>
        public int EditarLineas(MaterialDL lineasDL)
        {
            // Result code comes straight from the DAL's update.
            return this.objMaterialDAL.EditarLineas(lineasDL);
        }

        /// <summary>
        /// método que devuelve el entero que indica si se ha eliminado correctamente la línea en la capa de datos 
        /// </summary>
        /// <param name="IDLinea"></param>
        /// <returns></returns>
        public int EliminarLineas(int IDLinea)
        {
            // Does not consult TieneFamilias before deleting; that check is left to the caller.
            return this.objMaterialDAL.EliminarLineas(IDLinea);
        }

        /// <summary>
        /// método que devuelve si la línea tiene familias asignadas
        /// </summary>
        /// <param name="IDLinea"></param>
        /// <returns></returns>
        public int TieneFamilias(int IDLinea)
        {
            // Integer answer from the DAL, returned without translation.
            return this.objMaterialDAL.TieneFamilias(IDLinea);
        }

        public DataTable SelectNombreLineas()
        {
            // Returns a table of line names for selection lists, as produced by the DAL.
            return this.objMaterialDAL.SelectNombreLineas();
        }

        /// <summary>
        /// Selecciona los materiales por familia
        /// </summary>
        /// <param name="idFamilia"></param>
        /// <returns></returns>
        public DataTable SelectMaterialesPorFamilia(int idFamilia)
        {
            // The family id is passed through as given; no check for zero or negative ids here.
            return this.objMaterialDAL.SelectMaterialesPorFamilia(idFamilia);
        }

        /// <summary>
        /// Obtiene el ID de la familia a través de su nombre
        /// </summary>
        /// <param name="nombreFamilia"></param>
        /// <returns></returns>
        public int ObtenerIDFamilia(string nombreFamilia)
        {
            // Name-to-id lookup; what it returns for an unknown or duplicated name is decided by
            // the DAL.
            return this.objMaterialDAL.ObtenerIDFamilia(nombreFamilia);
        }

        //select all
        public DataTable ObtenerFamilias()
        {
            // Unfiltered list of all families; ObtenerFamiliasDeLinea and SelectNombresFamilias
            // narrow it by line.
            return this.objMaterialDAL.ObtenerFamilias();
        }
        //Análisis de las familias
        public DataTable SelectAnalisisFamilias()
        {
            // Table for the family analysis view, taken from the DAL as it is.
            return this.objMaterialDAL.SelectAnalisisFamilias();
        }

        public DataTable ObtenerFamiliasDeLinea(int idLinea)
        {
            // Families restricted to one line id.
            return this.objMaterialDAL.ObtenerFamiliasDeLinea(idLinea);
        }

        /// <summary>
        /// Método que devuelve el mayor ID de las familia
        /// </summary>
        /// <returns></returns>
        public int ObtenerIDMaximoFamilias()
        {
            // Read-only maximum; nothing here reserves the next id.
            return this.objMaterialDAL.ObtenerIDMaximoFamilias();
        }

        /// <summary>
        /// método que devuelve el entero que indica si se han añadido correctamente los nuevos valores en la capa de datos 
        /// </summary>
        /// <param name="familiasDL"></param>
        /// <returns></returns>
        public int AñadirFamilias(MaterialDL familiasDL)
        {
            // Result code from the DAL's family insert.
            return this.objMaterialDAL.AñadirFamilias(familiasDL);
        }

        /// <summary>
        /// método que devuelve el entero que indica si se han editado correctamente los valores en la capa de datos 
        /// </summary>
        /// <param name="familiasDL"></param>
        /// <returns></returns>
        public int EditarFamilias(MaterialDL familiasDL)
        {
            // Result code from the DAL's family update.
            return this.objMaterialDAL.EditarFamilias(familiasDL);
        }

        /// <summary>
        /// método que devuelve el entero que indica si se ha eliminado correctamente la familia en la capa de datos 
        /// </summary>
        /// <param name="IDFamilia"></param>
        /// <returns></returns>
        public int EliminarFamilias(int IDFamilia)
        {
            // No dependency check here; TieneMaterialesFamilia and
            // Familia_Asociada_A_MaterialesNoSustituibles are separate calls the caller can make
            // first.
            return this.objMaterialDAL.EliminarFamilias(IDFamilia);
        }

        public int TieneMaterialesFamilia(int IDFamilia)
        {
            // Integer returned unchanged from the DAL.
            return this.objMaterialDAL.TieneMaterialesFamilia(IDFamilia);
        }

        /// <summary>
        /// Método que te devuelve 1 si la familia está en materiales No Sustituibles o 0 si no está 
        /// </summary>
        /// <param name="idFamilia">Id de la Familia</param>
        /// <returns></returns>
        public int Familia_Asociada_A_MaterialesNoSustituibles(int idFamilia)
        {
            // Lets a caller test for non-substitutable rules that reference the family before it
            // deletes or changes it.
            return this.objMaterialDAL.Familia_Asociada_A_MaterialesNoSustituibles(idFamilia);
        }

        /// <summary>
        /// Método que te devuelve 1 si el Material está en no sustituibles o 0 si no está 
        /// </summary>
        /// <param name="idMaterial">Id del Material</param>
        /// <returns></returns>
        public int Material_Asociado_A_MaterialesNoSustituibles(int idMaterial)
        {
            // Integer form of the check; ExisteEnNoSustituible gives a bool for a material id
            // instead.
            return this.objMaterialDAL.Material_Asociado_A_MaterialesNoSustituibles(idMaterial);
        }

        //select all para el combo del formulario de materiales
        public DataTable SelectNombresFamilias(int idLinea)
        {
            // Takes a line id, so the family list can follow the chosen line.
            return this.objMaterialDAL.SelectNombresFamilias(idLinea);
        }

        /// <summary>
        /// Obtener el nombre de la familia a través de su ID.
        /// </summary>
        /// <param name="id_familia">Identificador de la familia.</param>
        /// <returns>Devuelve el nombre de la familia con el id recibido.</returns>
        public string ObtenerNombreFamilia(int id_familia)
        {
            // Reverse of ObtenerIDFamilia.
            return this.objMaterialDAL.ObtenerNombreFamilia(id_familia);
        }

        public int ObtenerMaxIDModelos()
        {
            // Maximum model id, read without reservation.
            return this.objMaterialDAL.ObtenerMaxIDModelos();
        }

        public DataTable SelectAllModelos()
        {
            // All models as a table.
            return this.objMaterialDAL.SelectAllModelos();
        }

        public int TieneMaterialesModelo(int IDModelo)
        {
            // Integer dependency check that a caller can run before DeleteModel.
            return this.objMaterialDAL.TieneMaterialesModelo(IDModelo);
        }

        public int DeleteModelo(MaterialDL objModelo)
        {
            // Takes the whole MaterialDL rather than an id; which fields the DAL reads is decided
            // there.
            return this.objMaterialDAL.DeleteModelo(objModelo);
        }

        public int InsertModelo(MaterialDL objModelo)
        {
            // Result code from the DAL's model insert.
            return this.objMaterialDAL.InsertModelo(objModelo);
        }

        public int UpdateAllModelo(MaterialDL objModelo)
        {
            // Result code from the DAL's full model update.
            return this.objMaterialDAL.UpdateAllModelo(objModelo);
        }

        public int ObtenerMaxIDMaterial()
        {
            // Maximum material id, read without reservation.
            return this.objMaterialDAL.ObtenerMaxIDMaterial();
        }

        public DataTable ObtenerMateriales()
        {
            // ObtenerMateriales and ObteneTodosrMateriales are separate DAL queries; this layer
            // does not relate their results.
            return this.objMaterialDAL.ObtenerMateriales();
        }

        public DataTable ObteneTodosrMateriales()
        {
            // Forwarded under the same spelling the DAL uses.
            return this.objMaterialDAL.ObteneTodosrMateriales();
        }

        //Análisis del grid de materiales
        public DataTable SelectAnalisis()
        {
            // Table for the material grid analysis.
            return this.objMaterialDAL.SelectAnalisis();
        }

        public DataTable FiltrarGridMateriales(int idFamilia)
        {
            // Narrows the material grid to one family id.
            return this.objMaterialDAL.FiltrarGridMateriales(idFamilia);
        }

        public int DeleteMaterial(MaterialDL objMaterial)
        {
            // Deletes without calling EsBorrable or TieneRelacionesDeMaterial; callers run those
            // checks first if they need them.
            return this.objMaterialDAL.DeleteMaterial(objMaterial);
        }

        public int InsertMaterial(MaterialDL objMaterial)
        {
            // Result code from the DAL's material insert.
            return this.objMaterialDAL.InsertMaterial(objMaterial);
        }

        public int UpdateAllMaterial(MaterialDL objMaterial)
        {
            // Result code from the DAL's full material update.
            return this.objMaterialDAL.UpdateAllMaterial(objMaterial);
        }

        /// <summary>
        /// Inserta el dibujo en la BBDD seleccionada
        /// </summary>
        /// <param name="id">Es el ID del material al que le queremos añadir el dibujo</param>
        /// <param name="imagen">Es la ruta donde está situado el dibujo en nuestro pc</param>
        /// <param name="usuario">Es el usuario que está ejecutando el programa actualmente</param>
        /// <returns></returns>
        public int InsertarDibujo(int id, string imagen, string usuario)
        {
            // The user is passed explicitly here instead of relying on the login stored by
            // setUsuarioLogin.
            return this.objMaterialDAL.InsertarDibujo(id, imagen, usuario);
        }

        public string ObtenerDibujo(int IDMaterial)
        {
            // Returns the drawing as a string from the DAL; its format is decided there.
            return this.objMaterialDAL.ObtenerDibujo(IDMaterial);
        }

        /// <summary>
        /// Inserta la foto en la BBDD seleccionada
        /// </summary>
        /// <param name="id">Es el ID del material al que le queremos añadir la foto</param>
        /// <param name="imagen">Es la ruta donde está situado la foto en nuestro pc</param>
        /// <param name="usuario">Es el usuario que está ejecutando el programa actualmente</param>
        /// <returns></returns>
        public int InsertarImagen(int id, string imagen, string usuario)
        {
            // Same explicit-user pattern as InsertarDibujo, for the photo.
            return this.objMaterialDAL.InsertarImagen(id, imagen, usuario);
        }

        public string ObtenerImagen(int IDMaterial)
        {
            // Photo counterpart of ObtenerDibujo, returned as a string.
            return this.objMaterialDAL.ObtenerImagen(IDMaterial);
        }

        /// <summary>
        /// Método que devuelve el nombre del material a través de su ID.
        /// </summary>
        /// <param name="IDMaterial">Identificador del material.</param>
        /// <returns></returns>
        public string ObtenerNombreMaterial(int IDMaterial)
        {
            // Reverse of ObtenerIDMaterialPorNombre.
            return this.objMaterialDAL.ObtenerNombreMaterial(IDMaterial);
        }

        /// <summary>
        /// Método que devuelve el id del material a través de su nombre.
        /// </summary>
        /// <param name="nombreMaterial">Nombre del material.</param>
        /// <returns></returns>
        public int ObtenerIDMaterialPorNombre(string nombreMaterial)
        {
            // Lookup by name; duplicates and misses are handled by the DAL.
            return this.objMaterialDAL.ObtenerIDMaterialPorNombre(nombreMaterial);
        }

        /// <summary>
        /// Método que devuelve un DataTable con todos los materiales y sus necesidades asociadas.
        /// </summary>
        /// <returns></returns>
        public DataTable CargarTodosMaterialesNecesidades()
        {
            // Table form; CargarListaMaterialesDeNecesidades returns typed objects for chosen
            // needs instead.
            return this.objMaterialDAL.CargarTodosMaterialesNecesidades();
        }

        public List<MaterialDL> CargarListaMaterialesDeNecesidades(List<NecesidadDL> pLstNecesidades)
        {
            // The need list is passed through untouched; this layer neither filters it nor removes
            // duplicates.
            return this.objMaterialDAL.CargarListaMaterialesDeNecesidades(pLstNecesidades);
        }

        public FamiliasDL CargarFamilia(int pID_Material)
        {
            // Family of a single material, as a typed object.
            return this.objMaterialDAL.CargarFamilia(pID_Material);
        }

        /// <summary>
        /// Método que devuelve la lista de capitulos, líneas y familias.
        /// </summary>
        /// <returns></returns>
        public List<Presupuestos_UI> CargarListaCapitulos()
        {
            // Same DAL call and argument 0 as ObtenerListaCapitulos; the
            // JuntarListaMaterialesConCapitulos methods start from this tree.
            return this.objMaterialDAL.ObtenerListaCapitulos(0);
        }

        /// <summary>
        /// Método que devuelve la lista de materiales.
        /// </summary>
        /// <returns></returns>
        public List<MaterialDL> ObtenerListaMateriales()
        {
            // Flat material list; JuntarListaMaterialesConCapitulos spreads it over the families
            // by ID_Familia.
            return this.objMaterialDAL.ObtenerListaMateriales();
        }

        public List<MaterialDL> ObtenerListaMaterialesExceptoPresupuesto(List<int> plstNecesidadesPresupuesto, PantallaActivaEnum pOrigen)
        {
            // JuntarListaMaterialesConCapitulosExceptoPrespuesto calls this after it has added the
            // already covered needs to the id list.
            return this.objMaterialDAL.ObtenerListaMaterialesExceptoPresupuesto(plstNecesidadesPresupuesto, pOrigen);
        }

        public List<int> obtenerListaNecesidadesYacubiertas(List<int> plstNecesidadesPresupuesto)
        {
            // Result is appended to the caller's need list in
            // JuntarListaMaterialesConCapitulosExceptoPrespuesto, so the exclusion set grows
            // before materials are loaded.
            return this.objMaterialDAL.obtenerListaNecesidadesYacubiertas(plstNecesidadesPresupuesto);
        }


        public bool ExisteEnNoSustituible(int pID_Material)
        {
            // Bool counterpart of Material_Asociado_A_MaterialesNoSustituibles.
            return this.objMaterialDAL.ExisteEnNoSustituible(pID_Material);
        }

        public List<MaterialDL> ObtenerListaMaterialesSustitucion(cGridPresupuestos pPresupuestos, PantallaActivaEnum pOrigen)
        {
            // Takes the whole budget row and the active screen; the DAL decides which fields it
            // uses.
            return this.objMaterialDAL.ObtenerListaMaterialesSustitucion(pPresupuestos, pOrigen);
        }

        public MaterialesNoSustituiblesDL ObtenerMaterialesNoSustituiblesAnadir(int pIDFamilia)
        {
            // Used by SePuedeAñadir with the family of the first material already in the budget.
            return this.objMaterialDAL.ObtenerMaterialesNoSustituiblesAnadir(pIDFamilia);
        }

        public MaterialesNoSustituiblesDL ObtenerMaterialesNosAnadirEdificio(MaterialDL pIdMaterial)
        {
            // Used by SePuedeAñadir for the Edificio line, keyed by a whole MaterialDL instead of
            // a family id.
            return this.objMaterialDAL.ObtenerMaterialesNosAnadirEdificio(pIdMaterial);
        }

        /// <summary>
        /// Decides whether a budget row's material may be added next to the materials already in
        /// the budget. Only the Aparamenta and Edificio lines are checked; any other line returns
        /// true. Only the first element of lstMaterialesPresupuesto is consulted, so the list must
        /// hold at least one item when the row's line is Aparamenta or Edificio.
        /// </summary>
        public bool SePuedeAñadir(cGridPresupuestos pcGridPresupuestos, List<MaterialDL> lstMaterialesPresupuesto)
        {
            // Starts permissive; each check below can only turn it to false, never back to true.
            bool lbool = true;
            MaterialesNoSustituiblesDL material = null;
            // The enum is converted to Int16 so it can be compared with ID_Linea.
            if (pcGridPresupuestos.Material.FamiliaDL.ID_Linea == Convert.ToInt16(IdLineaMaterialEnum.Aparamenta))
            {
                // The non-substitutable record is looked up by the family of the first material
                // already in the budget, not by the family of the material being added.
                material = ObtenerMaterialesNoSustituiblesAnadir(lstMaterialesPresupuesto[0].FamiliaDL.ID_Familia);
                // With no record found, the Aparamenta branch allows the addition.
                if (material == null || pcGridPresupuestos.Material == null || pcGridPresupuestos.Material.FamiliaDL == null)
                {
                    return lbool;
                }
                // For TipoAparamenta 106 or 913 the new material must belong to family 36 or 37;
                // for example, 913 with a new material in family 35 sets the result to false.
                if (material.TipoAparamenta.HasValue)
                    if (material.TipoAparamenta.Value == 106 || material.TipoAparamenta.Value == 913)
                    {
                        if (!(pcGridPresupuestos.Material.FamiliaDL.ID_Familia == 36 || pcGridPresupuestos.Material.FamiliaDL.ID_Familia == 37))
                        {
                            lbool = false;
                        }
                    }
                // An independent second check: for TipoAparamenta 1098 or 1099 the family must be
                // 32 or 33. A record can match at most one of the two value pairs, so at most one
                // of the checks applies.
                if (material.TipoAparamenta.HasValue)
                    if (material.TipoAparamenta.Value == 1098 || material.TipoAparamenta.Value == 1099)
                    {
                        if (pcGridPresupuestos.Material.FamiliaDL.ID_Familia != 32 && pcGridPresupuestos.Material.FamiliaDL.ID_Familia != 33)
                        {
                            lbool = false;
                        }
                    }
            }
            else if (pcGridPresupuestos.Material.FamiliaDL.ID_Linea == Convert.ToInt16(IdLineaMaterialEnum.Edificio))
            {
                // Edificio uses the opposite default to Aparamenta: when no record is found the
                // addition is refused.
                material = ObtenerMaterialesNosAnadirEdificio(lstMaterialesPresupuesto[0]);
                if (material == null || pcGridPresupuestos.Material == null)
                {
                    lbool = false;
                }
            }
            return lbool;
        }

        public List<MaterialesNoSustituiblesDL> ObtenerMaterialesNoSustituiblesByIdMaterial(List<MaterialDL> pListMateriales)
        {
            return this.objMaterialDAL.ObtenerMaterialesNoSustituiblesByIdMaterial(pListMateriales);
        }

        public List<MaterialesNoSustituiblesDL> ObtenerMaterialesNoSustituiblesPorEdificio(IdLineaMaterialEnum pIdLineaMaterialEnum)
        {
            return this.objMaterialDAL.ObtenerMaterialesNoSustituiblesPorEdificio(pIdLineaMaterialEnum);
        }

        /// <summary>
        /// Builds the chapter → line → family tree and fills each family's Materiales with every
        /// material whose ID_Familia matches. Any list a family already held is replaced.
        /// </summary>
        public List<Presupuestos_UI> JuntarListaMaterialesConCapitulos()
        {
            List<Presupuestos_UI> lstCapitulos = CargarListaCapitulos();
            // Materials are loaded before the empty check, so both DAL calls run even when there
            // are no chapters.
            List<MaterialDL> lstMateriales = ObtenerListaMateriales();

            // A null or empty chapter list is returned as it is, without touching materials.
            if (lstCapitulos == null || lstCapitulos.Count.Equals(0))
            {
                return lstCapitulos;
            }
            foreach (var itemCapitulo in lstCapitulos)
            {
                // Chapters without lines and lines without families are skipped, so their children
                // are never filled.
                if (itemCapitulo.Lineas != null && !itemCapitulo.Lineas.Count.Equals(0))
                {
                    foreach (var item in itemCapitulo.Lineas)
                    {
                        if (item.Familias != null && !item.Familias.Count.Equals(0))
                        {
                            foreach (var itemFamiliasDL in item.Familias)
                            {
                                // FindAll scans the whole material list once per family, so the
                                // cost grows as families × materials. A material whose family does
                                // not appear in the tree ends up nowhere.
                                itemFamiliasDL.Materiales = lstMateriales.FindAll(itemMaterial => itemMaterial.ID_Familia == itemFamiliasDL.ID_Familia);
                            }
                        }
                    }
                }
            }
            return lstCapitulos;
        }

        public List<Presupuestos_UI> JuntarListaMaterialesConCapitulosExceptoPrespuesto(List<int> plstNecesidadesPresupuesto, PantallaActivaEnum pOrigen)
        {
            List<Presupuestos_UI> lstCapitulos = CargarListaCapitulos();
            // Needs reported as already covered are added to the exclusion list, so materials for
            // them are left out too.
            List<int> lstNecesidadesYacubiertas = obtenerListaNecesidadesYacubiertas(plstNecesidadesPresupuesto);
            if (lstNecesidadesYacubiertas != null)
            {
                // AddRange changes the caller's list in place, so it must be non-null whenever
                // covered needs are returned, and the caller sees the extra ids afterwards.
                plstNecesidadesPresupuesto.AddRange(lstNecesidadesYacubiertas);
            }
            List<MaterialDL> lstMateriales = ObtenerListaMaterialesExceptoPresupuesto(plstNecesidadesPresupuesto, pOrigen);

            // Only materials with ID_Linea 14 or 5 are trimmed; with one need link or none there
            // is nothing to trim.
            foreach (var material in lstMateriales.Where(x => x.ID_Linea == 14 || x.ID_Linea == 5))
            {
                if (material.LstMaterialNecesidadDL != null && material.LstMaterialNecesidadDL.Count > 1)
                {
                    // Removes links that name a need other than the first link's IdNecesidad but
                    // share the first link's need group. For example, links (need 7, group 2),
                    // (need 9, group 2) and (need 11, group 3) keep 7 and 11 and drop 9.
                    material.LstMaterialNecesidadDL.RemoveAll(x => x.NecesidadDL.IdNecesidad != material.LstMaterialNecesidadDL[0].IdNecesidad && x.NecesidadDL.ID_GrupoNecesidad == material.LstMaterialNecesidadDL[0].NecesidadDL.ID_GrupoNecesidad);
                }
            }

            // The empty check comes after loading and trimming, so that work is done even when no
            // chapters exist.
            if (lstCapitulos == null || lstCapitulos.Count.Equals(0))
            {
                return lstCapitulos;
            }
            foreach (var itemCapitulo in lstCapitulos)
            {
                if (itemCapitulo.Lineas != null && !itemCapitulo.Lineas.Count.Equals(0))
                {
                    foreach (var item in itemCapitulo.Lineas)
                    {
                        if (item.Familias != null && !item.Familias.Count.Equals(0))
                        {
                            foreach (var itemFamiliasDL in item.Familias)
                            {
                                // FindAll is run against the trimmed list, so the trimmed need
                                // links are what each family's materials carry.
                                itemFamiliasDL.Materiales = lstMateriales.FindAll(itemMaterial => itemMaterial.ID_Familia == itemFamiliasDL.ID_Familia);
                            }
                        }
                    }
                }
            }
            return lstCapitulos;
        }

        /// <summary>
        /// Collects the distinct need ids that appear in the budget rows and builds the chapter
        /// tree without the materials for those needs.
        /// </summary>
        public List<Presupuestos_UI> CapitulosSinMaterialesNecesidadesEnPresupuesto(List<cGridPresupuestos> pPresupuestos, PantallaActivaEnum pOrigen)
        {
            // Rows without a need id are dropped before Distinct, so a budget row with a null need
            // adds nothing to the exclusion list.
            List<int?> pListIdsNecesidadesPresupuesto = pPresupuestos.Where(m => m.ID_NECESIDAD.HasValue).Select(x => x.ID_NECESIDAD).Distinct().ToList();
            // Stays null when no row has a need id, and in that case null is what gets passed on.
            List<int> lstNecesidadesPresupuesto = null;

            if (pListIdsNecesidadesPresupuesto != null && pListIdsNecesidadesPresupuesto.Count > 0)
            {
                lstNecesidadesPresupuesto = new List<int>();
                pListIdsNecesidadesPresupuesto.ForEach(item =>
                {
                    if (item.HasValue)
                    {
                        lstNecesidadesPresupuesto.Add(item.Value);
                    }
                });
            }
            return JuntarListaMaterialesConCapitulosExceptoPrespuesto(lstNecesidadesPresupuesto, pOrigen);
        }

        /// <summary>
        /// Removes, in three passes, materials that the non-substitutable records rule out for the
        /// preferred centre type and transformer count. It works on the caller's list:
        /// lstMateriales is the same object as plstMateriales, not a copy.
        /// </summary>
        private List<MaterialDL> NoSustituiblesEdifio(List<MaterialDL> plstMateriales, List<MaterialesNoSustituiblesDL> plstNoSustituibles, int? pTipoCentroPreferente, int? pNumeroTrafosPreferente)
        {
            List<MaterialDL> lstMateriales = plstMateriales;
            List<int?> lstMaterialesQuitar;

            // Pass one: records with no need and NoSustituible set rule out their material
            // whatever the preferences are.
            lstMaterialesQuitar = plstNoSustituibles.Where(item => item.ID_Necesidad == null && item.NoSustituible).Select(item => item.ID_Material).ToList();
            if (lstMaterialesQuitar != null)
            {
                // Skipping an empty id list avoids a pass over the materials that would remove
                // nothing.
                if (!lstMaterialesQuitar.Count.Equals(0))
                {
                    lstMateriales.RemoveAll(item => lstMaterialesQuitar.Contains(item.ID_Material));
                }
            }

            // Pass two: records with a centre type but no transformer count, NoSustituible set,
            // and a centre type other than the preferred one. For example, preferred 2 and a
            // record with type 3 removes that material. pTipoCentroPreferente must have a value
            // whenever any record has a centre type.
            lstMaterialesQuitar = plstNoSustituibles.Where(item => item.TipoCentro.HasValue && item.TipoCentro != pTipoCentroPreferente.Value && !item.NumTrafos.HasValue && item.NoSustituible).Select(item => item.ID_Material).ToList();
            if (lstMaterialesQuitar != null)
            {
                if (!lstMaterialesQuitar.Count.Equals(0))
                {
                    lstMateriales.RemoveAll(item => lstMaterialesQuitar.Contains(item.ID_Material));
                }
            }

            // Pass three: records with both centre type and transformer count, NoSustituible not
            // set, whose pair differs from the preferred pair. With preferred (2, 1), a record (2,
            // 2) is removed and (2, 1) is kept. A null preferred count never equals a record's
            // count, so every such record is removed.
            lstMaterialesQuitar = plstNoSustituibles.Where(item => item.TipoCentro.HasValue && item.NumTrafos.HasValue && !(item.TipoCentro.Value == pTipoCentroPreferente.Value && item.NumTrafos.Value == pNumeroTrafosPreferente) && !item.NoSustituible).Select(item => item.ID_Material).ToList();
            if (lstMaterialesQuitar != null)
            {
                if (!lstMaterialesQuitar.Count.Equals(0))
                {
                    lstMateriales.RemoveAll(item => lstMaterialesQuitar.Contains(item.ID_Material));
                }
            }

            // Returns the same list object it was given, now shortened.
            return lstMateriales;
        }

        /// <summary>
        /// The second argument is a line id: NoSustituiblesTrafo passes the current material's
        /// FamiliaDL.ID_Linea.
        /// </summary>
        public List<int> ObtenerIDsMaterialesPorNecesidadYFamilia(int pID_Necesidad, int pID_Linea)
        {
            return this.objMaterialDAL.ObtenerIDsMaterialesPorNecesidadYFamilia(pID_Necesidad, pID_Linea);
        }

        /// <summary>
        /// Keeps only candidates whose Tension property matches that of the material being
        /// replaced. Only ids returned for the current need and line can be removed; candidates
        /// with no Tension property are left in place. It changes the caller's list in place.
        /// </summary>
        private List<MaterialDL> NoSustituiblesTrafo(List<MaterialDL> plstMateriales, MaterialDL pMaterialActual, NecesidadDL pNecesidadActual)
        {
            List<MaterialDL> lstMateriales = plstMateriales;

            // Without a need, a material or its family there is nothing to compare, so the list is
            // returned untouched.
            if (pNecesidadActual == null || pMaterialActual == null || pMaterialActual.FamiliaDL == null)
            {
                return lstMateriales;
            }

            List<int> lstIds = ObtenerIDsMaterialesPorNecesidadYFamilia(pNecesidadActual.IdNecesidad, pMaterialActual.FamiliaDL.ID_Linea);
            if (lstIds == null || lstIds.Count.Equals(0))
            {
                return lstMateriales;
            }

            // The current material is added to the id list when missing, so that its own Tension
            // value is loaded together with the others.
            if (lstIds.Where(item => item == pMaterialActual.ID_Material).Count().Equals(0))
            {
                lstIds.Add(pMaterialActual.ID_Material);
            }

            // A new Propiedades_BL is created on every call; none is kept on this class.
            Propiedades_BL objPropiedadesBL = new Propiedades_BL();
            List<Propiedad> lstPropiedades = objPropiedadesBL.ObtenerPropiedad(lstIds, PropiedadGeneralEnum.Tension);
            if (lstPropiedades == null || lstPropiedades.Count.Equals(0))
            {
                return lstMateriales;
            }

            // If the current material has no Tension value there is no reference to compare with,
            // so nothing is removed.
            Propiedad propiedadMaterialActual = lstPropiedades.Where(item => item.ID_Material == pMaterialActual.ID_Material).FirstOrDefault();
            if (propiedadMaterialActual == null)
            {
                return lstMateriales;
            }

            // Selects every other material whose value differs from the current one under the !=
            // operator. For example, current material 10 with "20", material 11 with "20" and
            // material 12 with "15" removes only 12.
            List<int> lstIdsMaterialesQuitar = lstPropiedades.Where(item => item.ID_Material.HasValue && item.ID_Material != pMaterialActual.ID_Material && item.ValorPropiedad != propiedadMaterialActual.ValorPropiedad).Select(item => item.ID_Material.Value).ToList();

            if (lstIdsMaterialesQuitar != null)
            {
                if (!lstIdsMaterialesQuitar.Count.Equals(0))
                {
                    lstMateriales.RemoveAll(item => lstIdsMaterialesQuitar.Contains(item.ID_Material));
                }
            }

            return lstMateriales;
        }

        /// <summary>
        /// Narrows pListaMateriales, the candidates to replace a budget row's material, by removing
        /// entries in place; the method returns nothing, so the caller reads the result from its
        /// own list. pMaterialCambiarPresupuesto.Material must be non-null, because it is read
        /// without a check.
        /// </summary>
        public void QuitarNoSustituibles(List<MaterialDL> pListaMateriales, cGridPresupuestos pMaterialCambiarPresupuesto, List<cGridPresupuestos> pRestoMaterialesPresupuesto, int? pTipoCentroPreferente, int? pNumeroTrafosPreferente)
        {
            // The non-substitutable records are loaded for the candidate list as it stands, before
            // any removal.
            List<MaterialesNoSustituiblesDL> lstNoSustituiblesByIdMaterial = ObtenerMaterialesNoSustituiblesByIdMaterial(pListaMateriales);
            List<int?> LstMaterialesQuitar;

            if (lstNoSustituiblesByIdMaterial != null)
            {
                if (!lstNoSustituiblesByIdMaterial.Count.Equals(0))
                {
                    // Records with no line and NoSustituible set remove their material regardless
                    // of which line the material being changed is on.
                    LstMaterialesQuitar = lstNoSustituiblesByIdMaterial.Where(item => item.ID_Linea == null && item.NoSustituible).Select(item => item.ID_Material).ToList();
                    if (LstMaterialesQuitar != null)
                    {
                        if (!LstMaterialesQuitar.Count.Equals(0))
                        {
                            pListaMateriales.RemoveAll(item => LstMaterialesQuitar.Contains(item.ID_Material));
                        }
                    }

                    // The Edificio rules run only when records were found; assigning back to the
                    // parameter just keeps the same list object.
                    if (pMaterialCambiarPresupuesto.Material.FamiliaDL != null && pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Edificio))
                    {
                        pListaMateriales = NoSustituiblesEdifio(pListaMateriales, lstNoSustituiblesByIdMaterial, pTipoCentroPreferente, pNumeroTrafosPreferente);
                    }
                }
            }


            // The transformer tension filter runs whether or not any non-substitutable records
            // were found.
            if (pMaterialCambiarPresupuesto.Material.FamiliaDL != null && pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Transformador))
            {
                pListaMateriales = NoSustituiblesTrafo(pListaMateriales, pMaterialCambiarPresupuesto.Material, pMaterialCambiarPresupuesto.Necesidad);
            }


            if (pMaterialCambiarPresupuesto.Material.FamiliaDL != null)
            {
                // For Aparamenta, Transformador and CCTT, a building already in the budget under
                // the transformation need can block every substitution.
                if (pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Aparamenta) ||
                    pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Transformador) ||
                    pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.CCTT))
                {
                    // The line id is cast back to the enum the DAL expects.
                    List<MaterialesNoSustituiblesDL> lstNoSustituiblesporEdificio = ObtenerMaterialesNoSustituiblesPorEdificio((IdLineaMaterialEnum)pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea);

                    if (lstNoSustituiblesporEdificio != null)
                    {
                        // True when a record for the transformation need names an
                        // ID_MaterialEdificio that the rest of the budget holds under that same
                        // need.
                        if (lstNoSustituiblesporEdificio.Where(w => w.ID_Necesidad == TorsaLia.Constantes.IDNecesidadEdificioTransformacion).Any(a => pRestoMaterialesPresupuesto.Any(pResto => pResto.ID_MATERIAL == a.ID_MaterialEdificio && pResto.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioTransformacion)))
                        {
                            // Clearing the list means no candidate is offered; return skips the
                            // sectioning check below.
                            pListaMateriales.Clear();
                            return;
                        }
                    }
                }
            }

            // Aparamenta gets a second, separate check against the sectioning need, which loads
            // the building records a second time.
            if (pMaterialCambiarPresupuesto.Material.FamiliaDL != null && pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Aparamenta))
            {
                List<MaterialesNoSustituiblesDL> lstNoSustituiblesporEdificio = ObtenerMaterialesNoSustituiblesPorEdificio((IdLineaMaterialEnum)pMaterialCambiarPresupuesto.Material.FamiliaDL.ID_Linea);

                if (lstNoSustituiblesporEdificio != null)
                {
                    // Same match as the transformation check, but using the sectioning need id.
                    if (lstNoSustituiblesporEdificio.Where(w => w.ID_Necesidad == TorsaLia.Constantes.IDNecesidadEdificioSeccionamiento).Any(a => pRestoMaterialesPresupuesto.Any(pResto => pResto.ID_MATERIAL == a.ID_MaterialEdificio && pResto.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioSeccionamiento)))
                    {
                        pListaMateriales.Clear();
                        return;
                    }
                }
            }
        }

        public BindingList<NecesidadMaterialVentanaDL> ObtenerListaGridVentanaNecesidadesMateriales()
        {
            // Returned as a BindingList, which suits direct data binding in the UI.
            return this.objMaterialDAL.ObtenerListaGridVentanaNecesidadesMateriales();
        }

        public int UpdatePlanoDeMaterial(int idMaterial, string plano, string usuario)
        {
            // Stores a plan for a material with an explicit user, like the image insert methods.
            return this.objMaterialDAL.UpdatePlanoDeMaterial(idMaterial, plano, usuario);
        }

        public string ObtenerPlanoDeMaterial(int idMaterial)
        {
            // Single-material counterpart of ObtenerPlanosDeMateriales.
            return this.objMaterialDAL.ObtenerPlanoDeMaterial(idMaterial);
        }

        public DataTable ObtenerPlanosDeMateriales()
        {
            return this.objMaterialDAL.ObtenerPlanosDeMateriales();
        }

        public DataTable ObtenerMaterial(int id_material)
        {
            // Returns a DataTable even for a single material id.
            return this.objMaterialDAL.ObtenerMaterial(id_material);
        }

        public int MaterialAsociado_A_ReglasCondiciones(int pIDMaterial)
        {
            // Integer dependency check; it is not combined here with the other Asociado checks.
            return this.objMaterialDAL.MaterialAsociado_A_ReglasCondiciones(pIDMaterial);
        }

        public int MaterialAsociado_A_ReglasResultados(int pIDMaterial, int pIDNecesidad)
        {
            // Unlike the other rule checks this one takes a need id as well.
            return this.objMaterialDAL.MaterialAsociado_A_ReglasResultados(pIDMaterial, pIDNecesidad);
        }

        public int PlanosAsociados_A_Material(int pIDMaterial)
        {
            // Plans, schemes and Presto text each have their own count method;
            // TieneRelacionesDeMaterial is a separate DAL call and does not combine them in this
            // layer.
            return this.objMaterialDAL.PlanosAsociados_A_Material(pIDMaterial);
        }

        public int EsquemasAsoaciados_A_Material(int pIDMaterial)
        {
            return this.objMaterialDAL.EsquemasAsoaciados_A_Material(pIDMaterial);
        }

        public int TextPrestoAsociado_A_Material(int pIDMaterial)
        {
            return this.objMaterialDAL.TextPrestoAsociado_A_Material(pIDMaterial);
        }

        public int TieneRelacionesDeMaterial(int pIDMaterial)
        {
            // Integer answer from the DAL; EsBorrable and EsBorrableMaterial give bool answers
            // instead.
            return this.objMaterialDAL.TieneRelacionesDeMaterial(pIDMaterial);
        }

        public BindingList<MaterialNoSustituible_UI> DataReaderMaterialesNoSustituiblesToList()
        {
            // Returns a BindingList of non-substitutable rows ready for grid binding.
            return this.objMaterialDAL.DataReaderMaterialesNoSustituiblesToList();
        }

        public DataTable ObtenerValoresPorEntidadValor(int idEntidadValor)
        {
            // ObtenerValoresPorEntidadValor and ObtenerCantidadValoresPorEntidadValor take the
            // same id and return separate tables.
            return this.objMaterialDAL.ObtenerValoresPorEntidadValor(idEntidadValor);
        }

        public DataTable ObtenerCantidadValoresPorEntidadValor(int idEntidadValor)
        {
            return this.objMaterialDAL.ObtenerCantidadValoresPorEntidadValor(idEntidadValor);
        }

        public int SelectIDMaximoMaterialesNoSustituibles()
        {
            // Maximum id of the non-substitutable records, read without reservation.
            return this.objMaterialDAL.SelectIDMaximoMaterialesNoSustituibles();
        }

        public int DeleteMaterialNoSustituible(MaterialesNoSustituiblesDL objMaterial)
        {
            // Takes the whole record object; the DAL decides which key it deletes by.
            return this.objMaterialDAL.DeleteMaterialNoSustituible(objMaterial);
        }

        public int InsertMaterialNoSustituible(MaterialesNoSustituiblesDL objMaterial)
        {
            return this.objMaterialDAL.InsertMaterialNoSustituible(objMaterial);
        }

        public int UpdateMaterialNoSustituible(MaterialesNoSustituiblesDL objMaterial)
        {
            // Result code from the DAL's update of a non-substitutable record.
            return this.objMaterialDAL.UpdateMaterialNoSustituible(objMaterial);
        }

        public int MaterialNoSustituibleAsociado_A_Linea(int IDLinea)
        {
            // Lets a caller check a line for non-substitutable references before removing it.
            return this.objMaterialDAL.MaterialNoSustituibleAsociado_A_Linea(IDLinea);
        }

        public DataTable CargarGridPosicionTrafo()
        {
            // Table of transformer positions for the grid.
            return this.objMaterialDAL.CargarGridPosicionTrafo();
        }

        public int SelectIDMaximoPosicionTrafoCbt()
        {
            // Maximum id for transformer positions, read without reservation.
            return this.objMaterialDAL.SelectIDMaximoPosicionTrafoCbt();
        }

        public int DeletePosicionTrafo(PosicionTrafoDL objPosicionTrafo)
        {
            // The position object is passed whole to the DAL.
            return this.objMaterialDAL.DeletePosicionTrafo(objPosicionTrafo);
        }

        public int InsertPosicionTrafo(PosicionTrafoDL objPosicionTrafo)
        {
            return this.objMaterialDAL.InsertPosicionTrafo(objPosicionTrafo);
        }

        public int UpdatePosicionTrafo(PosicionTrafoDL objPosicionTrafo)
        {
            return this.objMaterialDAL.UpdatePosicionTrafo(objPosicionTrafo);
        }

        public DataTable ObtenerTipoEsquema()
        {
            // Scheme types as a table.
            return this.objMaterialDAL.ObtenerTipoEsquema();
        }

        /// <summary>
        /// Inserta la imagen del esquema en la BBDD seleccionada
        /// </summary>
        /// <param name="id">Es el ID del material al que le queremos añadir el esquema</param>
        /// <param name="imagen">Es la ruta donde está situado el esquema en nuestro pc</param>
        /// <param name="usuario">Es el usuario que está ejecutando el programa actualmente</param>
        /// <returns></returns>
        public int InsertarImagenEsquemaBBDD(int id, string imagen, string usuario)
        {
            // Same explicit-user pattern as the other image inserts, for the scheme image.
            return this.objMaterialDAL.InsertarImagenEsquemaBBDD(id, imagen, usuario);
        }

        /// <summary>
        /// Inserta la imagen del plano en la BBDD seleccionada
        /// </summary>
        /// <param name="id">Es el ID del material al que le queremos añadir el plano</param>
        /// <param name="imagen">Es la ruta donde está situado el plano en nuestro pc</param>
        /// <param name="usuario">Es el usuario que está ejecutando el programa actualmente</param>
        /// <returns></returns>
        public int InsertarImagenPlanoBBDD(int id, string imagen, string usuario)
        {
            // Same explicit-user pattern, for the plan image.
            return this.objMaterialDAL.InsertarImagenPlanoBBDD(id, imagen, usuario);
        }

        public string ObtenerImagenEsquema(int IDMaterial)
        {
            return this.objMaterialDAL.ObtenerImagenEsquema(IDMaterial);
        }

        public string ObtenerImagenPlano(int IDMaterial)
        {
            return this.objMaterialDAL.ObtenerImagenPlano(IDMaterial);
        }

        public int TieneCaracteristica(int id_material)
        {
            // TieneCaracteristica, TieneElemento and TieneNecesidad each make their own DAL call;
            // they are not combined here.
            return this.objMaterialDAL.TieneCaracteristica(id_material);
        }

        public int TieneElemento(int id_material)
        {
            return this.objMaterialDAL.TieneElemento(id_material);
        }

        public int TieneNecesidad(int id_material)
        {
            return this.objMaterialDAL.TieneNecesidad(id_material);
        }

        public int VaciarTempElementosMateriales()
        {
            // Clears the temp element table; the insert methods below add rows to it.
            return this.objMaterialDAL.VaciarTempElementosMateriales();
        }

        public void InsertTempElementosMateriales(List<TempElementosMateriales> plstTempElementosMateriales)
        {
            // A null or empty list returns before the DAL is called, so no round trip happens for
            // nothing.
            if (plstTempElementosMateriales == null || plstTempElementosMateriales.Count.Equals(0))
            {
                return;
            }
            this.objMaterialDAL.InsertTempElementosMateriales(plstTempElementosMateriales);
        }

        /// <summary>
        /// Turns one budget row into temp element rows: one row for each characteristic that has an
        /// assigned element, or, when there is none, a single row with only material, need and
        /// line.
        /// </summary>
        public void InsertTempElementosMaterial(cGridPresupuestos pcGridPresupuestos)
        {
            // The row is skipped silently when its material, need or family is missing, because
            // all three feed every temp row.
            if (pcGridPresupuestos.Material == null || pcGridPresupuestos.Necesidad == null || pcGridPresupuestos.Material.FamiliaDL == null)
            {
                return;
            }
            List<TempElementosMateriales> lstTempElementosMateriales = new List<TempElementosMateriales>();
            // Stays true until the first characteristic with an assigned element produces a row.
            bool lbool = true;
            if (pcGridPresupuestos.LstMaterialCaracteristica != null)
            {
                if (!pcGridPresupuestos.LstMaterialCaracteristica.Count.Equals(0))
                {
                    foreach (var item in pcGridPresupuestos.LstMaterialCaracteristica)
                    {
                        // Characteristics without an assigned element add no row and do not clear
                        // the flag.
                        if (item.Caracteristica != null && item.Caracteristica.ElementoAsignado != null)
                        {
                            lbool = false;
                            TempElementosMateriales objTempElementosMateriales = new TempElementosMateriales();
                            objTempElementosMateriales.ID_material = pcGridPresupuestos.Material.ID_Material;
                            objTempElementosMateriales.ID_caracteristica = item.Caracteristica.ID_Caracteristica;
                            objTempElementosMateriales.ID_elemento = item.Caracteristica.ElementoAsignado.ID_Elemento;
                            objTempElementosMateriales.ID_necesidad = pcGridPresupuestos.Necesidad.IdNecesidad;
                            objTempElementosMateriales.ID_linea = pcGridPresupuestos.Material.FamiliaDL.ID_Linea;
                            lstTempElementosMateriales.Add(objTempElementosMateriales);
                        }
                    }
                }
            }

            // Fallback row without characteristic or element, so every valid budget row leaves at
            // least one temp entry.
            if (lbool == true)
            {
                TempElementosMateriales objTempElementosMateriales = new TempElementosMateriales();
                objTempElementosMateriales.ID_material = pcGridPresupuestos.Material.ID_Material;
                objTempElementosMateriales.ID_necesidad = pcGridPresupuestos.Necesidad.IdNecesidad;
                objTempElementosMateriales.ID_linea = pcGridPresupuestos.Material.FamiliaDL.ID_Linea;
                lstTempElementosMateriales.Add(objTempElementosMateriales);
            }
            // The list always holds at least one row at this point, so the empty guard in
            // InsertTempElementosMateriales never stops it.
            InsertTempElementosMateriales(lstTempElementosMateriales);
        }

        public int DeleteFromTempElementosMaterialesByIdMaterial(int pIdmaterial)
        {
            // Deletes by one material id; the overload below takes a list of ids.
            return this.objMaterialDAL.DeleteFromTempElementosMaterialesByIdMaterial(pIdmaterial);
        }

        public int UpdateTempElementosMaterialesByIdMaterialAndIdCaract(int pIdmaterial, int pIdNecesidad, int pIdcaracteristica, int pIdElemento)
        {
            // Updates the element of a single material, need and characteristic combination.
            return this.objMaterialDAL.UpdateTempElementosMaterialesByIdMaterialAndIdCaract(pIdmaterial, pIdNecesidad, pIdcaracteristica, pIdElemento);
        }

        public int DeleteFromTempElementosMaterialesByIdMaterial(List<int> pIdMaterial)
        {
            // List overload; which overload runs is chosen at compile time from the argument type.
            return this.objMaterialDAL.DeleteFromTempElementosMaterialesByIdMaterial(pIdMaterial);
        }

        public int DeleteFromTempElementosMaterialesByIdNecesidad(int pIdNecesidad)
        {
            // Deletes temp rows by need instead of by material.
            return this.objMaterialDAL.DeleteFromTempElementosMaterialesByIdNecesidad(pIdNecesidad);
        }

        public List<Consta_de> Consta_De(int pIdPanelArriba, int pIdPaneAbajo, List<TVPEntidadValorDL> pPreferentes)
        {
            // Passes the two panel ids and the preferences through to the DAL.
            return this.objMaterialDAL.Consta_De(pIdPanelArriba, pIdPaneAbajo, pPreferentes);
        }

        public List<Conecta_con> Conecta_con(List<TVPEntidadValorDL> pPreferentes)
        {
            // Relations for the given preference values, as built by the DAL.
            return this.objMaterialDAL.Conecta_con(pPreferentes);
        }

        public int EdificioCabenCeldas(List<TVPEntidadValorDL> pPreferentes, int Necesidad, int MaterialNuevo, int Elemento)
        {
            // The Necesidad, MaterialNuevo and Elemento arguments go through in the same order.
            return this.objMaterialDAL.EdificioCabenCeldas(pPreferentes, Necesidad, MaterialNuevo, Elemento);
        }

        public int CeldasCabenEdificio(List<TVPEntidadValorDL> pPreferentes, int id_necesidadCelda, int id_materialcelda, int id_materialNuevo, int elementoNuevo)
        {
            // Reverse direction of EdificioCabenCeldas, with the cell's need and material plus the
            // new material and element.
            return this.objMaterialDAL.CeldasCabenEdificio(pPreferentes, id_necesidadCelda, id_materialcelda, id_materialNuevo, elementoNuevo);
        }

        /// <summary>
        /// Marca el material para ver si se puede borrar
        /// </summary>
        /// <param name="pID_Material"></param>
        /// <returns>true se puede borrar false no se puede borrar</returns>
        public bool EsBorrable(int pID_Material)
        {
            // Bool check that a caller can run before DeleteMaterial.
            return this.objMaterialDAL.EsBorrable(pID_Material);
        }

        /// <summary>
        /// Checks whether a material fits in the building, based on the preference values.
        /// Aparamenta and Edificio use the element of the transformer characteristic, or of the
        /// nominal tension one when that is missing; Transformador uses element 0; other lines
        /// return true.
        /// </summary>
        public bool CabeMaterialAnadir(cGridPresupuestos pMaterial, List<TVPEntidadValorDL> listaPreferentes, List<MaterialDL> pLstMaterialPresupuesto)
        {
            bool lbool = true;
            if (pMaterial.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Aparamenta) ||
                pMaterial.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Edificio))
            {
                // The test is on the row's LstMaterialCaracteristica, but the search below runs on
                // Material.LstMaterialCaracteristicaDL.
                if (pMaterial.LstMaterialCaracteristica != null)
                {
                    MaterialCaracteristicaDL lMaterialCaracteristica = pMaterial.Material.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == TorsaLia.Constantes.ID_Caracteristica_Transformador).FirstOrDefault();
                    int Elemento;
                    if (lMaterialCaracteristica != null)
                    {
                        // The matched characteristic must have an ElementoAsignado, because it is
                        // read without a check.
                        Elemento = lMaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento;
                        if (!(CabeMaterialEdificoAnadir(listaPreferentes, pMaterial.Necesidad.IdNecesidad, pMaterial.Material.ID_Material, Elemento)))
                        {
                            lbool = false;
                        }
                    }
                    else if (lMaterialCaracteristica == null)
                    {
                        // Fallback to the nominal tension characteristic. For example, a material
                        // with no transformer characteristic but a tension element of 5 is checked
                        // with element 5; with neither characteristic the result stays true.
                        lMaterialCaracteristica = pMaterial.Material.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == TorsaLia.Constantes.ID_Caracteristica_TensionNominal).FirstOrDefault();
                        if (lMaterialCaracteristica != null)
                        {
                            Elemento = lMaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento;
                            if (!(CabeMaterialEdificoAnadir(listaPreferentes, pMaterial.Necesidad.IdNecesidad, pMaterial.Material.ID_Material, Elemento)))
                            {
                                lbool = false;
                            }
                        }
                    }
                }
            }
            else if (pMaterial.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Transformador))
            {
                // Transformers are always checked with element 0.
                if (!(CabeMaterialEdificoAnadir(listaPreferentes, pMaterial.Necesidad.IdNecesidad, pMaterial.Material.ID_Material, 0)))
                {
                    lbool = false;
                }
            }
            return lbool;
        }

        public bool CabeMaterialEdificoAnadir(List<TVPEntidadValorDL> pPreferentes, int id_necesidadCelda, int id_materialNuevo, int elementoNuevo)
        {
            // Forwards to the DAL method spelled CabeMaterialEdificioAnadir.
            return this.objMaterialDAL.CabeMaterialEdificioAnadir(pPreferentes, id_necesidadCelda, id_materialNuevo, elementoNuevo);
        }

        /// <summary>
        /// Checks a material's tension against the preferences using the element assigned to
        /// characteristic 38. It returns true when the material has no such characteristic.
        /// </summary>
        public bool TensionCorrecta(MaterialDL pMaterial, List<TVPEntidadValorDL> listaPreferentes, List<MaterialDL> pMaterialPresupuesto)
        {
            bool lbool = true;
            // The query object is created on first use and kept for later calls.
            if (objEntidadRelacionesQuery == null)
            {
                objEntidadRelacionesQuery = new EntidadRelacionesQueryBL();
            }
            // This runs before the characteristic list is searched, so the list read on the next
            // line is the one that exists after this call.
            objEntidadRelacionesQuery.ObtenerCaracteristicasDeMaterialAlAñadir(pMaterial, pMaterial.ID_NecesidadMaterial, listaPreferentes, pMaterialPresupuesto);
            MaterialCaracteristicaDL lMaterialCaracteristica = pMaterial.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == 38).FirstOrDefault();
            if (lMaterialCaracteristica != null)
            {
                // The characteristic found must have an ElementoAsignado, because it is read
                // without a check.
                int Elemento = lMaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento;
                if (!(TensionCorrecta(listaPreferentes, pMaterial.ID_Material, Elemento)))
                {
                    lbool = false;
                }
            }
            return lbool;
        }

        public bool TensionCorrecta(List<TVPEntidadValorDL> pPreferentes, int pMaterial, int pElemento)
        {
            // Overload that takes a material id and an element id directly, with no characteristic
            // lookup.
            return this.objMaterialDAL.TensionCorrecta(pPreferentes, pMaterial, pElemento);
        }

        public bool EsBorrableMaterial(MaterialDL pID_Material)
        {
            // Takes a whole MaterialDL, unlike EsBorrable, which takes an id.
            return this.objMaterialDAL.EsBorrableMaterial(pID_Material);
        }

        public bool EsBorrableEdificioSeccionamiento(List<TVPEntidadValorDL> pPreferentes)
        {
            // Decides from the preference values alone, with no material argument.
            return this.objMaterialDAL.EsBorrableEdificioSeccionamiento(pPreferentes);
        }

        public int ComprobarMaterialCaracteristica(int idCaracteristica, int idMaterial)
        {
            // Integer result for one characteristic and material pair.
            return this.objMaterialDAL.ComprobarMaterialCaracteristica(idCaracteristica, idMaterial);
        }

        public int CopiarMaterial(int id_material, string nombreMaterialNuevo)
        {
            // Copies a material under a new name; this layer does not check whether that name is
            // already used.
            return this.objMaterialDAL.CopiarMaterial(id_material, nombreMaterialNuevo);
        }

        public DataTable EdificiosConTrafosLaterales()
        {
            // Table of buildings returned by the DAL.
            return this.objMaterialDAL.EdificiosConTrafosLaterales();
        }

        public bool VerificarTierras(List<TVPEntidadValorDL> pPreferentes)
        {
            // Bool answer computed by the DAL from the preference values.
            return this.objMaterialDAL.VerificarTierras(pPreferentes);
        }
    }
}
