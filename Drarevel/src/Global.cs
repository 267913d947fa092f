/*
 * Holds process-wide state shared through static fields: folder paths built from application
 * settings, the current project's id, change flag and state, and lists and tables used as caches.
 * Static field initializers run in textual order, so each derived path relies on the base folder
 * declared above it. Some lists start empty while others stay null until code elsewhere assigns
 * them.
 */
using LanvoTor;
using NorveVia;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace Drarevel
{
    static class Global
    {
        public static Process process = Process.GetCurrentProcess();
        /// <summary>
        /// Base folder for shared data: the all-users application data folder combined with the
        /// "Path" setting. If a setting is absent, AppSettings returns null and Path.Combine
        /// throws, so the type fails to initialize.
        /// </summary>
        public static string commonApplicationData = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), ConfigurationManager.AppSettings["Path"]);
        public static string folderMyDocuments = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ConfigurationManager.AppSettings["Path"]);

        /// <summary>
        /// Schema and drawing folders sit under the shared data folder, so this line must stay
        /// below the declaration of commonApplicationData.
        /// </summary>
        public static string pathEsquemas = System.IO.Path.Combine(commonApplicationData, ConfigurationManager.AppSettings["Esquemas"]);
        public static string pathDibujos = System.IO.Path.Combine(commonApplicationData, ConfigurationManager.AppSettings["Dibujos"]);
        /// <summary>
        /// Project files live under the current user's Documents folder, not the shared one.
        /// </summary>
        public static string folderProyectos = System.IO.Path.Combine(folderMyDocuments, ConfigurationManager.AppSettings["PathProyectos"]);

        public static int idProyectoActual;

        public static string versionProgram = "1";
        public static string versionBBDD = "1";

        /// <summary>
        /// A fresh process starts as a changed, new project.
        /// </summary>
        public static bool proyectoCambiado = true;
        public static EstadoProyecto proyectoEstado = EstadoProyecto.nuevo;

        public static EntidadRelacionesQueryBL entidadRelacionesQueryBL = null;

        public static List<int> entitiesWithNoRulesPreferentes = new List<int>();
        public static List<int> entitiesWithNoRulesOpciones = new List<int>();
        public static List<int> entitiesWithNoRulesParametros = new List<int>();
        public static List<int> entitiesWithNoRulesImagenes = new List<int>();

        /// <summary>
        /// Unlike the lists above, these two start null and must be assigned before use.
        /// </summary>
        public static List<int> NecesidadesTrafos;
        public static List<int> NecesidadesCuadrosBT;

        public static List<int> entitiesNotInRulesPreferentes = new List<int>();
        public static List<int> entitiesNotInRulesParametros = new List<int>();

        public static ValoresBL valoresBL = new ValoresBL();

        /// <summary>
        /// Null until loaded.
        /// </summary>
        public static List<Mensajes_DL> listMensajes = null;

        public static DataTable dtEdificiosConTrafosLaterales = null;

        public static List<EntidadDL> listaEntidades = null;
        public static List<TVPEntidadValorDL> listaEntidadValorPreferenteProyectoInicial = null;
        public static List<ValorPosibleDL> listaValoresPosiblesProyectoInicial = null;

        public static DataTable dtValores;
    }
}
