/*
 * Builds, for each relation type and each item of that type, the query fragments (select, where,
 * order-by and rule-ID clauses) and stores them in a DataTable that is then saved through the
 * data-access object. The two updateCalculoSQLReglas overloads load the stored rows, recompute
 * each item's fragments with ObtenerQueryResultadosEntidad, and then add, edit or delete rows
 * before saving. ObtenerQueryResultadosEntidad walks the item's relations and ORs together the
 * where clauses that ObtenerQueryResultadosIDPosibles returns. Many public methods just forward to
 * the single DAL instance. Several cached tables and lists are loaded only while they are still
 * null and are then kept for the life of the instance.
 */
using GalleRel;
using NorveVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
namespace LanvoTor
{
	public partial class EntidadRelacionesQueryBL
	{
		/// <summary>
		/// The DAL must be created before cargarFunction2ReplaceInCode runs, because that method
		/// loads its list through the DAL. Loading the list here is what lets
		/// resetValuesInlistFunction2ReplaceInCode work on it later.
		/// </summary>
		public EntidadRelacionesQueryBL()
		{
			this.objEntidadRelacionesQueryDAL = new EntidadRelacionesQueryDAL();
			this.materialesBL = new MaterialesBL();
			this.cargarFunction2ReplaceInCode();
		}

		/// <summary>
		/// The login is stored only on the DAL instance this object owns. The BL objects that
		/// methods here create locally are not given it.
		/// </summary>
		public void setUsuarioLogin(string usuarioLogin)
		{
			this.objEntidadRelacionesQueryDAL.usuarioLogin = usuarioLogin;
		}

		public DataTable SelectAll()
		{
			return this.objEntidadRelacionesQueryDAL.SelectAll();
		}

		public DataTable Select(int id_tipo_relacion)
		{
			return this.objEntidadRelacionesQueryDAL.Select(id_tipo_relacion);
		}

		public DataTable Select(int id_entidad, int id_tipo_relacion)
		{
			return this.objEntidadRelacionesQueryDAL.Select(id_entidad, id_tipo_relacion);
		}

		public int EliminarEntidad(int id_entidad)
		{
			return this.objEntidadRelacionesQueryDAL.EliminarEntidad(id_entidad);
		}

		public int EliminarEntidadCache(int id_entidad)
		{
			return this.objEntidadRelacionesQueryDAL.EliminarEntidadCache(id_entidad);
		}

		public int Update(DataTable dt)
		{
			return this.objEntidadRelacionesQueryDAL.UpdateDatatable(dt);
		}

		public int Update(string sql)
		{
			return this.objEntidadRelacionesQueryDAL.UpdateDatatable(sql);
		}

		/// <summary>
		/// Recomputes and stores the fragments for every item of one relation type. Returns 2 when
		/// rows changed and the save reported a nonzero count, otherwise 0.
		/// </summary>
		public int updateCalculoSQLReglas(int id_tipo_relacion)
		{
			int id;
			string sqlSelect = "";
			string sqlWhere = "";
			string sqlOrderby = "";
			string sqlReglasID = "";
			// Holds the rows already stored for this type. It is edited in memory while the loop
			// runs and written back once at the end.
			DataTable dtAll = this.Select(id_tipo_relacion);
			NecesidadesBL objNecesidades = new NecesidadesBL();
			MaterialesBL objMateriales = new MaterialesBL();
			EntidadesBL objEntidades = new EntidadesBL();
			TextosBL objTextos = new TextosBL();
			DataTable dt;
			// The relation type picks the source list: 5 and 6 read needs; 7, 8, 10 and 11 read
			// materials; 9 reads texts; any other value reads entities.
			switch (id_tipo_relacion)
			{
				case 5:
				case 6:
					dt = objNecesidades.CargarNecesidades();
					break;
				case 7:
				case 8:
				case 10:
				case 11:
					dt = objMateriales.ObtenerMateriales();
					break;
				case 9:
					dt = objTextos.SelectAllSinMemo();
					break;
				default:
					dt = objEntidades.SelectAllDataTable();
					break;
			}
			foreach (DataRow objEntidad in dt.Rows)
			{
				// The four strings are reset on each pass because ObtenerQueryResultadosEntidad
				// does not clear sqlSelect. Without this reset, an item with no relations would
				// keep the previous item's select text.
				sqlSelect = "";
				sqlWhere = "";
				sqlOrderby = "";
				sqlReglasID = "";
				// The ID column read here must match the source table chosen above. Each of these
				// tables names its key differently.
				switch (id_tipo_relacion)
				{
					case 5:
					case 6:
						id = Convert.ToInt32(objEntidad["ID_Necesidad"]);
						break;
					case 7:
					case 8:
					case 10:
					case 11:
						id = Convert.ToInt32(objEntidad["ID_Material"]);
						break;
					case 9:
						id = Convert.ToInt32(objEntidad["ID_Texto"]);
						break;
					default:
						id = Convert.ToInt32(objEntidad["ID_Entidad"]);
						break;
				}
				this.ObtenerQueryResultadosEntidad(id, id_tipo_relacion, ref sqlSelect, ref sqlWhere, ref sqlOrderby, ref sqlReglasID);
				// A row is kept only when the item produced a select or a rule-ID clause.
				// Otherwise any stored row for the item is deleted.
				if (sqlSelect != "" || sqlReglasID != "")
				{
					switch (id_tipo_relacion)
					{
						case 1:
						case 2:
						case 3:
							if (sqlSelect == "")
							{
								sqlSelect = "Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico";
								sqlOrderby = "Order by OrdenValor";
							}
							if (sqlReglasID != "")
							{
								// For id 12 and sqlReglasID "in (3,4)", the result is
								// "(ID_EntidadValor=12 and ID_Valor in (3,4))".
								sqlReglasID = string.Concat(new string[]
								{
									"(ID_EntidadValor=",
									id.ToString(),
									" and ID_Valor ",
									sqlReglasID,
									")"
								});
							}
							break;
						case 4:
							if (sqlReglasID != "")
							{
								sqlReglasID = "v.ID_Valor=r.Id_ValorResultado AND (ID " + sqlReglasID + ")";
							}
							break;
						case 5:
							sqlSelect = "Select distinct ID_Necesidad";
							break;
						case 6:
							sqlSelect = "Select distinct ID_Material, ID_Necesidad, OrdenMaterial";
							break;
						case 7:
							sqlSelect = "Select ID_Caracteristica, ValTXTCaracteristica";
							break;
						case 8:
							sqlSelect = "Select " + id.ToString() + " ID_Material, ValorManual";
							break;
						case 9:
							sqlSelect = "Select ID_Texto";
							break;
						case 10:
							sqlSelect = "Select ID_Material,Plano";
							break;
						case 11:
							sqlSelect = "Select ID_Material,Esquema";
							break;
					}
					// Stored rows are matched on the ID_Entidad column whatever the source table
					// was, so a material, need or text ID is looked up there too.
					DataRow[] row = dtAll.Select("ID_Entidad=" + id.ToString() + " and ID_Tipo_Relacion=" + id_tipo_relacion.ToString());
					if (row.GetLength(0) > 0)
					{
						row[0].BeginEdit();
						row[0]["selectQuery"] = "";
						row[0]["whereQuery"] = sqlWhere;
						row[0]["orderQuery"] = sqlOrderby;
						row[0]["reglasID"] = sqlReglasID;
						row[0].EndEdit();
					}
					else
					{
						// The values are positional, so they must follow the column order of the
						// table returned by Select.
						dtAll.Rows.Add(new object[]
						{
							id,
							id_tipo_relacion,
							sqlSelect,
							sqlWhere,
							sqlOrderby,
							sqlReglasID
						});
					}
				}
				else
				{
					DataRow[] row = dtAll.Select("ID_Entidad=" + id.ToString() + " and ID_Tipo_Relacion=" + id_tipo_relacion.ToString());
					if (row.GetLength(0) > 0)
					{
						row[0].Delete();
					}
				}
			}
			// GetChanges returns null when nothing was added, edited or deleted, and in that case
			// no save call is made.
			return (dtAll.GetChanges() == null || this.Update(dtAll) == 0) ? 0 : 2;
		}

		/// <summary>
		/// Single-item version of the loop above, for one ID and type. Its return value has the
		/// same meaning: 2 when saved changes were reported, otherwise 0.
		/// </summary>
		public int updateCalculoSQLReglas(int id_entidad, int id_tipo_relacion)
		{
			string sqlSelect = "";
			string sqlWhere = "";
			string sqlOrderby = "";
			string sqlReglasID = "";
			DataTable dtAll = this.Select(id_entidad, id_tipo_relacion);
			NecesidadesBL objNecesidades = new NecesidadesBL();
			MaterialesBL objMateriales = new MaterialesBL();
			EntidadesBL objEntidades = new EntidadesBL();
			TextosBL objTextos = new TextosBL();
			DataTable dt;
			switch (id_tipo_relacion)
			{
				case 5:
				case 6:
					dt = objNecesidades.CargarNecesidades();
					break;
				case 7:
				case 8:
				case 10:
				case 11:
					dt = objMateriales.ObtenerMateriales();
					break;
				case 9:
					dt = objTextos.SelectAllSinMemo();
					break;
				default:
					dt = objEntidades.SelectAllDataTable();
					break;
			}
			DataRow objEntidad = dt.Rows[0];
			sqlSelect = "";
			sqlWhere = "";
			sqlOrderby = "";
			sqlReglasID = "";
			this.ObtenerQueryResultadosEntidad(id_entidad, id_tipo_relacion, ref sqlSelect, ref sqlWhere, ref sqlOrderby, ref sqlReglasID);
			if (sqlSelect != "" || sqlReglasID != "")
			{
				// Unlike the bulk version, types 1 and 2 and types 5 to 11 clear sqlReglasID here.
				// Types 1 and 2 also keep whatever select text ObtenerQueryResultadosEntidad
				// produced.
				switch (id_tipo_relacion)
				{
					case 1:
						sqlReglasID = "";
						break;
					case 2:
						sqlReglasID = "";
						break;
					case 3:
						if (sqlSelect == "")
						{
							sqlSelect = "Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico";
							sqlOrderby = "Order by OrdenValor";
						}
						if (sqlReglasID != "")
						{
							sqlReglasID = string.Concat(new string[]
							{
								"(ID_EntidadValor=",
								id_entidad.ToString(),
								" and ID_Valor ",
								sqlReglasID,
								")"
							});
						}
						break;
					case 4:
						if (sqlReglasID != "")
						{
							sqlReglasID = "v.ID_Valor=r.Id_ValorResultado AND (ID " + sqlReglasID + ")";
						}
						break;
					case 5:
						sqlReglasID = "";
						sqlSelect = "Select distinct ID_Necesidad";
						break;
					case 6:
						sqlReglasID = "";
						sqlSelect = "Select distinct ID_Material, ID_Necesidad, OrdenMaterial";
						break;
					case 7:
						sqlReglasID = "";
						sqlSelect = "Select ID_Caracteristica,ValTXTCaracteristica";
						break;
					case 8:
						sqlReglasID = "";
						sqlSelect = "Select " + id_entidad.ToString() + " ID_Material ,ValorManual";
						break;
					case 9:
						sqlReglasID = "";
						sqlSelect = "Select ID_Texto";
						break;
					case 10:
						sqlReglasID = "";
						sqlSelect = "Select ID_Material, Plano";
						break;
					case 11:
						sqlReglasID = "";
						sqlSelect = "Select ID_Material, Esquema";
						break;
				}
				// Matched on ID_Entidad and the type, as in the bulk version. There is at most one
				// row per pair, since only row[0] is used.
				DataRow[] row = dtAll.Select("ID_Entidad=" + id_entidad.ToString() + " and ID_Tipo_Relacion=" + id_tipo_relacion.ToString());
				if (row.GetLength(0) > 0)
				{
					row[0].BeginEdit();
					row[0]["selectQuery"] = "";
					row[0]["whereQuery"] = sqlWhere;
					row[0]["orderQuery"] = sqlOrderby;
					row[0]["reglasID"] = sqlReglasID;
					row[0].EndEdit();
				}
				else
				{
					dtAll.Rows.Add(new object[]
					{
						id_entidad,
						id_tipo_relacion,
						sqlSelect,
						sqlWhere,
						sqlOrderby,
						sqlReglasID
					});
				}
			}
			else
			{
				DataRow[] row = dtAll.Select("ID_Entidad=" + id_entidad.ToString() + " and ID_Tipo_Relacion=" + id_tipo_relacion.ToString());
				if (row.GetLength(0) > 0)
				{
					row[0].Delete();
				}
			}
			return (dtAll.GetChanges() == null || this.Update(dtAll) == 0) ? 0 : 2;
		}

		/// <summary>
		/// Resets the where, order and rule-ID outputs, but not sqlSelect, which is only assigned
		/// when at least one where clause was collected. sqlReglasID is passed into
		/// ObtenerQueryResultadosIDPosibles by reference, so every related row can extend it.
		/// </summary>
		public void ObtenerQueryResultadosEntidad(int id_entidad, int id_tipo_relacion, ref string sqlSelect, ref string sqlWhere, ref string sqlOrderby, ref string sqlReglasID)
		{
			string tmpsqlWhere = "";
			sqlWhere = "";
			// The large initial capacity leaves room to join many relation clauses without the
			// buffer growing.
			StringBuilder strbsqlWhere = new StringBuilder(100000);
			sqlOrderby = "";
			sqlReglasID = "";
			RelacionesBL objRelaciones = new RelacionesBL();
			DataTable dtRelaciones = objRelaciones.SelectRelacionesEntidad(id_entidad, id_tipo_relacion);
			foreach (object obj in dtRelaciones.Rows)
			{
				int intIdEntidad = Convert.ToInt32(((DataRow)obj)["ID"]);
				tmpsqlWhere = this.ObtenerQueryResultadosIDPosibles(intIdEntidad, ref sqlReglasID, id_tipo_relacion);
				if (tmpsqlWhere != "")
				{
					// Only the text after the first " where " (7 characters) is kept. For example,
					// "select * from t where a=1" becomes "a=1 or ".
					tmpsqlWhere = tmpsqlWhere.Substring(tmpsqlWhere.IndexOf(" where ") + 7) + " or ";
					strbsqlWhere.Append(tmpsqlWhere);
				}
			}
			// For type 3 with no relations at all, the rule-ID clause falls back to the entity's
			// ID_ValorPreferente. For example, "5,7" gives "in (5,7)".
			if (id_tipo_relacion == 3 && dtRelaciones.Rows.Count == 0)
			{
				EntidadesBL objEntidades = new EntidadesBL();
				DataTable dtTipoEntidad = objEntidades.SelectEntidadByID(id_entidad);
				if (dtTipoEntidad.Rows.Count > 0)
				{
					if (dtTipoEntidad.Rows[0]["ID_ValorPreferente"].ToString() != "")
					{
						sqlReglasID = "in (" + dtTipoEntidad.Rows[0]["ID_ValorPreferente"].ToString() + ")";
					}
				}
			}
			if (strbsqlWhere.Length > 0)
			{
				// Drops the trailing " or " (4 characters), so "a=1 or b=2 or " becomes "a=1 or
				// b=2".
				sqlWhere = strbsqlWhere.ToString(0, strbsqlWhere.Length - 4);
				switch (id_tipo_relacion)
				{
					case 1:
						// sqlOrderby was set to an empty string at the start, so this += simply
						// assigns the text.
						sqlOrderby += "Order by OrdenValor";
						sqlSelect = "Select distinct Id_EntidadValor,ID_Valor,Valor,ValorNumerico,Descripcion,ToolTip";
						break;
					case 2:
						sqlSelect = "Select distinct *";
						break;
					case 3:
						sqlOrderby += "Order by OrdenValor";
						sqlSelect = "Select distinct Id_EntidadValor,Id_ValorPreferente,Valor,ValorNumerico";
						break;
					case 4:
						sqlOrderby += "Order by OrdenValor";
						sqlSelect = "Select distinct Id_Entidad,Imagen";
						break;
					case 5:
						sqlSelect = "Select distinct ID_Necesidad";
						break;
					case 6:
						sqlOrderby = (sqlOrderby ?? "");
						sqlSelect = "Select distinct ID_Material";
						break;
					case 7:
						sqlOrderby = (sqlOrderby ?? "");
						sqlSelect = "Select ID_Caracteristica,ValTXTCaracteristica";
						break;
					case 8:
						sqlOrderby = (sqlOrderby ?? "");
						sqlSelect = "Select " + id_entidad.ToString() + " ID_Material, ValorManual";
						break;
					case 9:
						sqlOrderby = (sqlOrderby ?? "");
						sqlSelect = "Select Id_Texto";
						break;
					case 10:
						sqlOrderby = (sqlOrderby ?? "");
						sqlSelect = "Select ID_Material, Plano";
						break;
					case 11:
						sqlOrderby = (sqlOrderby ?? "");
						sqlSelect = "Select ID_Material, Esquema";
						break;
				}
			}
		}

		/// <summary>
		/// Loads the stored rows and three need lists only on first use: all groups, "Picas" and
		/// "Edificios". Later calls return at once, even if the data has since changed.
		/// </summary>
		public void cargarDTEntidadRelacionesQuery()
		{
			if (this.dtEntidadRelacionesQuery == null)
			{
				this.dtEntidadRelacionesQuery = this.objEntidadRelacionesQueryDAL.SelectAll();
				NecesidadesBL objNecesidades = new NecesidadesBL();
				this.lstNecesidadesTodos = objNecesidades.ObtenerNecesidadesGruposOrdenado("");
				this.listPicasTodos = objNecesidades.ObtenerNecesidadesGruposOrdenado("Picas");
				this.listEdificioTodos = objNecesidades.ObtenerNecesidadesGruposOrdenado("Edificios");
			}
		}

		/// <summary>
		/// Same load-once pattern for the full entity table.
		/// </summary>
		private void cargarDTEntidades()
		{
			if (this.dtEntidades == null)
			{
				this.dtEntidades = new EntidadesBL().SelectAllDataTable();
			}
		}

		public void cargarFunction2ReplaceInCode()
		{
			if (this.listFunction2ReplaceInCode == null)
			{
				this.listFunction2ReplaceInCode = this.objEntidadRelacionesQueryDAL.cargarFunction2ReplaceInCode();
			}
		}

		/// <summary>
		/// Sets valor to null on each entry and keeps the entries themselves. This depends on the
		/// list the constructor loaded.
		/// </summary>
		public void resetValuesInlistFunction2ReplaceInCode()
		{
			this.listFunction2ReplaceInCode.ForEach(delegate (ListaStringString x)
			{
				x.valor = null;
			});
		}

		/// <summary>
		/// This one instance serves every forwarding method and holds the login set by
		/// setUsuarioLogin.
		/// </summary>
		private readonly EntidadRelacionesQueryDAL objEntidadRelacionesQueryDAL;

		private readonly MaterialesBL materialesBL;

		public DataTable dtEntidadRelacionesQuery;

		public DataTable dtEntidades;

		public StringBuilder errores = new StringBuilder(10000);

		/// <summary>
		/// Filled once from the DAL, either by the constructor or by a later call to
		/// cargarFunction2ReplaceInCode while it is still null.
		/// </summary>
		private List<ListaStringString> listFunction2ReplaceInCode;

		private List<NecesidadDL> lstNecesidadesTodos;

		private List<NecesidadDL> listPicasTodos;

		private List<NecesidadDL> listEdificioTodos;
	}
}
