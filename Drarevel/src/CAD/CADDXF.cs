/*
 * Reads a DXF drawing as ISO-8859-8 text and splits it into its HEADER, CLASSES, TABLES, BLOCKS,
 * ENTITIES and OBJECTS sections. For each section it keeps the opening and closing text, plus the
 * records as strings, so that write() can join them back into a file. All editing is done by
 * string search on group-code lines such as "  5" (handle), "330"/"331" (owner/reference), "  2"
 * (name) and " 10"/" 20" (coordinates), joined with Environment.NewLine. Copying a material out of
 * another CADDXF (insertMaterial, insertMaterialAllEntities) takes its entity, BLOCK_RECORD,
 * BLOCK, LTYPE and LAYER records, renumbers their handles from the shared handseed counter,
 * repoints owners and moves coordinates. read() has to run first, because it fills the lists,
 * handseed, InsBase and width, and write() stores handseed back into $HANDSEED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using NorveVia;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Numerics;


namespace CAD
{
    /// <summary>
    /// In-memory, text-level model of one DXF file; section text and records are plain strings
    /// edited in place by the helper methods further down.
    /// </summary>
    class CADDXF
    {
        #region definitionVart

        /// <summary>
        /// Insertion base read from the header's $INSBASE X/Y/Z in read(). AjustarCoordenadasBase
        /// adds the material's first coordinates to it, the second insertConnection overload zeroes
        /// its X and Y, and cambiarCoordenadasByTipo subtracts a source drawing's value when moving
        /// entities.
        /// </summary>
        public SFPoint InsBase = new SFPoint(0, 0, 0);
        /// <summary>
        /// read() concatenates this directly with materialFileName and adds no separator, so it has
        /// to end with a directory separator or be empty.
        /// </summary>
        public String materialPathFile = "";
        public String materialFileName = "";

        /// <summary>
        /// Entity and block name searched for when this drawing is used as a material source.
        /// materialSurName is only read when insertMaterialAllEntities builds block names, where it
        /// defaults to empty.
        /// </summary>
        public String materialName = "";
        public String materialSurName = "";

        /// <summary>
        /// Set in read() as |$EXTMIN x| + $EXTMAX x, e.g. EXTMIN x = -50 and EXTMAX x = 150 give 50
        /// + 150 = 200. It moves the next free X for an insertion point forward in lstPtoInsercion.
        /// </summary>
        public float width;
        //Header Section
        public String headerSection = "";
        /// <summary>
        /// headerSection holds every line up to and including "HEADER", headers holds the body, and
        /// headerSectionEnd holds "  0" plus "ENDSEC".
        /// </summary>
        public String headerSectionEnd = "";
        public String headers = "";
        //Classes Section
        public String classesSection = "";
        /// <summary>
        /// Holds the "  0" line left over before ENDSEC plus ENDSEC itself; each classes item is
        /// one record that starts with its "  0" line.
        /// </summary>
        public String classesSectionEnd = "";
        public List<String> classes = new List<String>();
        //Tables Section
        public String tablesSection = "";
        /// <summary>
        /// The "  0" line held back before ENDSEC, followed by the ENDSEC line.
        /// </summary>
        public String tablesSectionEnd = "";
        //Tables Section - Inside
        public Tables_Table tablesAPPID = new Tables_Table();
        public Tables_Table tablesDIMSTYLE = new Tables_Table();
        public Tables_Table tablesLAYER = new Tables_Table();
        public Tables_Table tablesLTYPE = new Tables_Table();
        public Tables_Table tablesSTYLE = new Tables_Table();
        public Tables_Table tablesUCS = new Tables_Table();
        public Tables_Table tablesVIEW = new Tables_Table();
        public Tables_Table tablesVPORT = new Tables_Table();
        public Tables_Table tablesBLOCK_RECORD = new Tables_Table();
        /// <summary>
        /// Handle of the BLOCK_RECORD named *Model_Space, found at the end of the TABLES pass in
        /// read(); newLine() writes it as the 330 owner of every generated LINE.
        /// </summary>
        public String tablesBLOCK_RECORD_ModelSpaceHandle = "";
        //Blocks section
        public String blocksSection = "";
        public String blocksSectionEnd = "";
        /// <summary>
        /// One string per block, running from its "  0"/"BLOCK" line to the last group line of its
        /// ENDBLK record.
        /// </summary>
        public List<String> blocks = new List<String>();
        //Entities section
        public String entitiesSection = "";
        public String entitiesSectionEnd = "";
        /// <summary>
        /// One string per entity, each starting with its "  0" line; the material-copy methods and
        /// insertConnection append to it.
        /// </summary>
        public List<String> entities = new List<String>();
        //Objects section
        public String objectsSection = "";
        public String objectsSectionEnd = "";
        /// <summary>
        /// Object records, each starting with "  0"; read() leaves ACAD_PROXY_OBJECT records out.
        /// </summary>
        public List<String> objects = new List<String>();

        /// <summary>
        /// Next free handle value, read as hex from $HANDSEED. Each new handle is this value in
        /// uppercase hex, after which it is incremented, and write() stores it back. Being a
        /// BigInteger, it cannot overflow.
        /// </summary>
        private BigInteger handseed = 0;
        /// <summary>
        /// Lookup failures in getItem, getCoordenadas and the insert methods append messages here
        /// and carry on without throwing.
        /// </summary>
        public StringBuilder errores = new StringBuilder(8 * 1024);
        /// <summary>
        /// For each insertion-point name, the X at which the next material placed there starts;
        /// each placement moves it forward by that material's width.
        /// </summary>
        private Dictionary<string, SFPoint> lstPtoInsercion = new Dictionary<string, SFPoint>();
        /// <summary>
        /// Entity names already copied by insertMaterialAllEntities. A repeated name gets "_" plus
        /// indexEntitiesNames, which starts at 1 and is one counter shared by every name.
        /// </summary>
        private List<string> listEntitiesNames = new List<string>();
        private int indexEntitiesNames = 1;

        #endregion

        #region dxf definition

        /// <summary>
        /// Container for one DXF table; the constructor creates table, and read() sets header and
        /// footer.
        /// </summary>
        public class Tables_Table
        {
            public String header;
            public List<String> table;
            public String footer;
        }

        #endregion

        #region constructor

        /// <summary>
        /// Stores the directory and file name; materialName drops the extension, so "pump.dxf"
        /// becomes "pump". The record lists are created here so that read() and the insert methods
        /// can add to them.
        /// </summary>
        public CADDXF(string pathProject, string projectName)
        {
            this.materialPathFile = pathProject;
            this.materialFileName = projectName;
            this.materialName = Path.GetFileNameWithoutExtension(projectName);
            this.tablesAPPID.table = new List<String>();
            this.tablesDIMSTYLE.table = new List<String>();
            this.tablesLAYER.table = new List<String>();
            this.tablesLTYPE.table = new List<String>();
            this.tablesSTYLE.table = new List<String>();
            this.tablesUCS.table = new List<String>();
            this.tablesVIEW.table = new List<String>();
            this.tablesVPORT.table = new List<String>();
            this.tablesBLOCK_RECORD.table = new List<String>();
        }

        #endregion 

        #region handle

        /// <summary>
        /// Returns the value on the line after the first "330" group code, i.e. the owner handle,
        /// or "" when there is none. The newline required before "330" keeps a 330 value line at
        /// the very start of the record from matching.
        /// </summary>
        public string getHandleRef(ref string item)
        {
            return getBetween(item, Environment.NewLine + "330" + Environment.NewLine, Environment.NewLine);
        }

        /// <summary>
        /// Removes every BLOCK_RECORD whose text contains "$TD_AUDIT_GENERATED" (case-insensitive)
        /// and then every block whose first 330 owner equals one of their handles. Both loops run
        /// backward so RemoveAt does not skip the element that slides into the freed index.
        /// </summary>
        public void purge()
        {
            List<String> AUDITs = new List<String>();
            string tag;
            string item;
            bool ok;

            int i;

            //tables BLOCK_RECORD
            for (i = tablesBLOCK_RECORD.table.Count - 1; i >= 0; i--)
            {
                if (tablesBLOCK_RECORD.table[i].IndexOf("$TD_AUDIT_GENERATED", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    item = tablesBLOCK_RECORD.table[i];
                    // The handle is collected before the record is removed, so the second loop can
                    // match blocks owned by it.
                    AUDITs.Add(this.getHandle(ref item));
                    tablesBLOCK_RECORD.table.RemoveAt(i);
                    continue;
                }
            }

            //blocks ( delete unusal objects )
            for (i = blocks.Count - 1; i >= 0; i--)
            {
                item = blocks[i];
                // The owner is compared with exact, case-sensitive Equals against each collected
                // handle.
                tag = getHandleRef(ref item);
                ok = false;
                foreach (string elem in AUDITs)
                {
                    if (elem.Equals(tag))
                    {
                        ok = true;
                        break;
                    }
                }
                if (ok)
                {
                    blocks.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Chooses the list by section and, for tables, by subtype 0..8 (APPID, DIMSTYLE, LAYER,
        /// LTYPE, STYLE, UCS, VIEW, VPORT, BLOCK_RECORD). It returns the index of the first record
        /// that contains name followed by a newline, ignoring case, or -1.
        /// </summary>
        public int getItemIndex(SectionTypes type, string name, int subtype)
        {
            int i;
            int ret = -1;
            List<string> list = null;
            switch (type)
            {
                case SectionTypes.classes:
                    list = classes;
                    break;
                case SectionTypes.tables:
                    switch (subtype)
                    {
                        case 0:
                            list = tablesAPPID.table;
                            break;
                        case 1:
                            list = tablesDIMSTYLE.table;
                            break;
                        case 2:
                            list = tablesLAYER.table;
                            break;
                        case 3:
                            list = tablesLTYPE.table;
                            break;
                        case 4:
                            list = tablesSTYLE.table;
                            break;
                        case 5:
                            list = tablesUCS.table;
                            break;
                        case 6:
                            list = tablesVIEW.table;
                            break;
                        case 7:
                            list = tablesVPORT.table;
                            break;
                        case 8:
                            list = tablesBLOCK_RECORD.table;
                            break;
                        default:
                            break;
                    }
                    break;
                case SectionTypes.blocks:
                    list = blocks;
                    break;
                case SectionTypes.entities:
                    list = entities;
                    break;
                case SectionTypes.objects:
                    list = objects;
                    break;
                case SectionTypes.header:
                default:
                    break;
            }

            //Search the item
            for (i = 0; i < list.Count; i++)
            {
                // This is a substring test, so name "A" matches any record with a line ending in
                // "A". Callers that need a whole line put Environment.NewLine in front of the name
                // (insert_LTYPE, insert_LAYER).
                if (list[i].IndexOf(name + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Selects the list the same way as getItemIndex and returns the first record that contains
        /// name plus newline. When parentHandle is non-empty, the record must also carry a "330" or
        /// "331" line equal to it. If that fails, it logs and retries with name + "1". For entities
        /// with copiarTodasEntidades true, a final miss returns every entity record joined into one
        /// string. Otherwise a miss returns "".
        /// </summary>
        public string getItem(SectionTypes type, string name, int subtype, string parentHandle, bool copiarTodasEntidades = true)
        {
            int i;
            string ret = "";
            List<String> list = null;
            switch (type)
            {
                case SectionTypes.classes:
                    list = classes;
                    break;
                case SectionTypes.tables:
                    switch (subtype)
                    {
                        case 0:
                            list = tablesAPPID.table;
                            break;
                        case 1:
                            list = tablesDIMSTYLE.table;
                            break;
                        case 2:
                            list = tablesLAYER.table;
                            break;
                        case 3:
                            list = tablesLTYPE.table;
                            break;
                        case 4:
                            list = tablesSTYLE.table;
                            break;
                        case 5:
                            list = tablesUCS.table;
                            break;
                        case 6:
                            list = tablesVIEW.table;
                            break;
                        case 7:
                            list = tablesVPORT.table;
                            break;
                        case 8:
                            list = tablesBLOCK_RECORD.table;
                            break;
                        default:
                            break;
                    }
                    break;
                case SectionTypes.blocks:
                    list = blocks;
                    break;
                case SectionTypes.entities:
                    list = entities;
                    break;
                case SectionTypes.objects:
                    list = objects;
                    break;
                case SectionTypes.header:
                default:
                    break;
            }

            //Search the item
            for (i = 0; i < list.Count; i++)
            {
                if (list[i].IndexOf(name + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    // An empty parentHandle accepts the first record with the name, whatever its
                    // owner.
                    if (parentHandle.Length == 0)
                    {
                        ret = list[i];
                        break;
                    }
                    else if ((list[i].IndexOf("330" + Environment.NewLine + parentHandle + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1) ||
                             (list[i].IndexOf("331" + Environment.NewLine + parentHandle + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1))
                    {
                        ret = list[i];
                        break;
                    }
                }
            } //for

            // Fallback pass: the miss is logged and the same search is repeated for the name with
            // "1" appended, e.g. "PT_INS" becomes "PT_INS1"; a hit is logged too.
            if (ret.Length == 0)
            {
                errores.Append("Error: No se encuentra punto " + name + Environment.NewLine);
                //Search the item
                for (i = 0; i < list.Count; i++)
                {
                    if (list[i].IndexOf(name + "1" + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        if (parentHandle.Length == 0)
                        {
                            ret = list[i];
                            errores.Append("       Se encuentra punto " + name + "1" + Environment.NewLine);
                            break;
                        }
                        else if ((list[i].IndexOf("330" + Environment.NewLine + parentHandle + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1) ||
                                 (list[i].IndexOf("331" + Environment.NewLine + parentHandle + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase) != -1))
                        {
                            ret = list[i];
                            errores.Append("       Se encuentra punto " + name + "1" + Environment.NewLine);
                            break;
                        }
                    }
                } //for

            }

            // The joined result holds many records, and callers then treat it as one record
            // string, searching it for names, handles and coordinates.
            if (copiarTodasEntidades && ret.Length == 0 && type == SectionTypes.entities)
            {
                for (i = 0; i < list.Count; i++)
                {
                    ret += list[i];
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the value after the first "  5" group line, which in a record is its own handle,
        /// or "" when absent.
        /// </summary>
        public string getHandle(ref string item)
        {
            return getBetween(item, "  5" + Environment.NewLine, Environment.NewLine);
        }

        /// <summary>
        /// Same lookup for callers that have no variable to pass by ref.
        /// </summary>
        public string getHandle(string item)
        {
            return getBetween(item, "  5" + Environment.NewLine, Environment.NewLine);
        }

        #endregion

        #region Read & Write

        /// <summary>
        /// Finds the LAYER record that contains layerName plus newline and replaces the value of
        /// its first " 62" group (colour) with color right-aligned to six characters, e.g. 3
        /// becomes "     3". Nothing changes when no layer matches.
        /// </summary>
        public void setLayerColor(string layerName, int color)
        {
            int index = getItemIndex(SectionTypes.tables, layerName, 2);
            if (index != -1)
            {
                changePropertieInList(tablesLAYER.table, index, Environment.NewLine + " 62" + Environment.NewLine, color.ToString().PadLeft(6));
            }
        }

        /// <summary>
        /// pos moves forward through all lines. For each section it collects lines up to the
        /// section name, splits the body into records at "  0" lines, and stores the ENDSEC line in
        /// the matching *End field. Each scan only looks forward, so the sections have to come in
        /// the order HEADER, CLASSES, TABLES, BLOCKS, ENTITIES, OBJECTS.
        /// </summary>
        public void read()
        {
            int pos = 0;
            int i, aux;
            StringBuilder tempStr = new StringBuilder(8 * 1024);
            string delete = "";

            // write() uses the same encoding, so single-byte characters come back out unchanged.
            string[] lines = File.ReadAllLines(materialPathFile + materialFileName, System.Text.Encoding.GetEncoding("iso-8859-8"));

            //header
            while (lines[pos] != "HEADER")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            // The section name line itself belongs to headerSection, so headers starts with the
            // first variable.
            tempStr.Append(lines[pos] + Environment.NewLine);
            headerSection = tempStr.ToString();
            tempStr.Clear();
            pos++;
            //
            while (lines[pos] != "ENDSEC")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            // The last line collected before ENDSEC is its "  0" group code. The Remove drops that
            // "  0" and its newline, whatever Environment.NewLine is. headerSectionEnd puts the
            // "  0" back, so write() reproduces the original text.
            tempStr.Remove(tempStr.Length - 3 - Environment.NewLine.Length, 3 + Environment.NewLine.Length); //Environment.NewLine + lines[i]  (ENDSEC) ULTIMO ELEMENTO
            headers = tempStr.ToString();
            // Puts back the "  0" that the Remove above took off headers, followed by ENDSEC.
            headerSectionEnd = "  0" + Environment.NewLine + lines[pos] + Environment.NewLine;
            pos++;
            tempStr.Clear();
            // The value on the line after "$HANDSEED" and "  5" is parsed as base 16, so "2A0"
            // gives 672.
            handseed = Convert.ToInt64(getBetween(headers, "$HANDSEED" + Environment.NewLine + "  5" + Environment.NewLine, Environment.NewLine), 16);
            // Cuts the text from "$INSBASE" through the end of the line after its first "30"
            // group. index + 10 starts beyond the label, index2 + 4 steps past "30" and a newline,
            // and +2 keeps a two-character line break.
            int index = headers.IndexOf("$INSBASE" + Environment.NewLine);
            int index2 = headers.IndexOf("30" + Environment.NewLine, index + 10);
            index2 = headers.IndexOf(Environment.NewLine, index2 + 4);
            string insBase = headers.Substring(index, index2 - index + 2);
            if (insBase != "")
            {
                // "10"+newline also matches inside " 10"+newline, so each value is the text
                // between two group labels; z ends at the newline after its value.
                string x = getBetween(insBase, "10" + Environment.NewLine, "20" + Environment.NewLine);
                string y = getBetween(insBase, "20" + Environment.NewLine, "30" + Environment.NewLine);
                string z = getBetween(insBase, "30" + Environment.NewLine, Environment.NewLine);
                // The point is only parsed when an X value was found, so otherwise InsBase keeps
                // its default.
                if (x.Length>0)
                {
                    InsBase.X = float.Parse(x, NumberFormatInfo.InvariantInfo);
                    InsBase.Y = float.Parse(y, NumberFormatInfo.InvariantInfo);
                    InsBase.Z = float.Parse(z, NumberFormatInfo.InvariantInfo);
                }
            }
            //
            index = headers.IndexOf("$EXTMIN" + Environment.NewLine);
            // Only the X of $EXTMIN is used, and width starts as its absolute value.
            index2 = headers.IndexOf("30" + Environment.NewLine, index + 10);
            index2 = headers.IndexOf(Environment.NewLine, index2 + 4);
            insBase = headers.Substring(index, index2 - index + 2);
            if (insBase != "")
            {
                string x = getBetween(insBase, "10" + Environment.NewLine, "20" + Environment.NewLine);
                if (x.Length > 0)
                {
                    width = Math.Abs(float.Parse(x, NumberFormatInfo.InvariantInfo));
                }
            }
            //
            index = headers.IndexOf("$EXTMAX" + Environment.NewLine);
            // The X of $EXTMAX is added to width, giving the drawing's extent in X, e.g. |−50| +
            // 150 = 200.
            index2 = headers.IndexOf("30" + Environment.NewLine, index + 10);
            index2 = headers.IndexOf(Environment.NewLine, index2 + 4);
            insBase = headers.Substring(index, index2 - index + 2);
            if (insBase != "")
            {
                string x = getBetween(insBase, "10" + Environment.NewLine, "20" + Environment.NewLine);
                if (x.Length > 0)
                {
                    width += float.Parse(x, NumberFormatInfo.InvariantInfo);
                }
            }

            //classes
            while (lines[pos] != "CLASSES")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            // The CLASSES line ends classesSection, and record collection starts on the next line.
            tempStr.Append(lines[pos] + Environment.NewLine);
            classesSection = tempStr.ToString();
            tempStr.Clear();
            pos++;
            //
            while (lines[pos] != "ENDSEC")
            {
                // Each "  0" pushes the record collected so far and starts a new one. The "  0"
                // just before ENDSEC stays in tempStr and becomes part of classesSectionEnd.
                switch (lines[pos])
                {
                    case "  0":
                        if (tempStr.Length != 0)
                        {
                            classes.Add(tempStr.ToString());
                            tempStr.Clear();
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                    default:
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                }
                pos++;
            }
            classesSectionEnd = tempStr.ToString() + lines[pos] + Environment.NewLine;
            pos++;
            tempStr.Clear();

            //tables
            while (lines[pos] != "TABLES")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            tempStr.Append(lines[pos] + Environment.NewLine);
            tablesSection = tempStr.ToString();
            tempStr.Clear();
            pos++;
            //
            Tables_Table subTableAux = tablesAPPID;
            // Records are added to subTableAux, which starts as tablesAPPID and changes at each "
            // 0"/"TABLE". A "  0" before a record is held in delete and only written when the
            // record's next line arrives, so a "  0" followed by TABLE, ENDTAB or ENDSEC never
            // opens an empty record.
            while (lines[pos] != "ENDSEC")
            {
                switch (lines[pos])
                {
                    case "  0":
                        if (tempStr.Length != 0)
                        {
                            // Pushes the previous record before deciding what the "  0" starts.
                            subTableAux.table.Add(tempStr.ToString());
                            tempStr.Clear();
                        }
                        // Lines pos+1..pos+3 are "TABLE", "  2" and the table name. An unknown
                        // name keeps the previous target, which then has its header overwritten.
                        if (lines[pos + 1] == "TABLE")
                        {
                            switch (lines[pos + 3])
                            {
                                case "APPID":
                                    subTableAux = tablesAPPID;
                                    break;
                                case "DIMSTYLE":
                                    subTableAux = tablesDIMSTYLE;
                                    break;
                                case "LAYER":
                                    subTableAux = tablesLAYER;
                                    break;
                                case "LTYPE":
                                    subTableAux = tablesLTYPE;
                                    break;
                                case "STYLE":
                                    subTableAux = tablesSTYLE;
                                    break;
                                case "UCS":
                                    subTableAux = tablesUCS;
                                    break;
                                case "VIEW":
                                    subTableAux = tablesVIEW;
                                    break;
                                case "VPORT":
                                    subTableAux = tablesVPORT;
                                    break;
                                case "BLOCK_RECORD":
                                    subTableAux = tablesBLOCK_RECORD;
                                    break;
                            }
                            // The header takes lines until ENDTAB or the first record's "  0".
                            // pos-- moves back so the loop's pos++ lands on that "  0" and the
                            // record is handled normally.
                            subTableAux.header = lines[pos] + Environment.NewLine;
                            pos++;
                            while (lines[pos] != "ENDTAB" && lines[pos] != "  0")
                            {
                                subTableAux.header += lines[pos] + Environment.NewLine;
                                pos++;
                            }
                            if (lines[pos] == "  0")
                            {
                                pos--;
                            }
                        }
                        else if (lines[pos + 1] == "ENDTAB")
                        {
                            // The footer is "  0" plus "ENDTAB"; ++pos uses up the ENDTAB line so
                            // it is not processed again.
                            subTableAux.footer = lines[pos] + Environment.NewLine + lines[++pos] + Environment.NewLine;
                        }
                        else
                        {
                            // Any other "  0" is held back; the default branch writes it before
                            // the next line, so it opens the next record.
                            delete = lines[pos] + Environment.NewLine;
                        }
                        break;
                    default:
                        if (delete.Length > 0)
                        {
                            tempStr.Append(delete);
                            delete = "";
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                }
                pos++;
            }
            // delete still holds the "  0" that came before ENDSEC, so it goes to the section end
            // and not to a record.
            tablesSectionEnd = delete + lines[pos] + Environment.NewLine;
            pos++;
            tempStr.Clear();
            delete = "";
            string registros = string.Concat(tablesBLOCK_RECORD.table); //owner (330) of the connection LINEs
            // GetEntitieHandle finds the "  2 *Model_Space" line and takes the last "  5" before
            // it in the joined records.
            tablesBLOCK_RECORD_ModelSpaceHandle = GetEntitieHandle(ref registros, "*Model_Space");

            //revisar si los $TD_AUDIT_GENERATED, estan compartios con otros bloques.
            for (i = 0; i < tablesBLOCK_RECORD.table.Count; i++)
            {
                // In records with a "{BLKREFS" group, text after the first "}" following it is
                // dropped. index2 + 3 keeps "}" plus the next two characters (a CRLF), and the cut
                // only happens when more text follows.
                index = tablesBLOCK_RECORD.table[i].IndexOf("{BLKREFS" + Environment.NewLine);
                if (index != -1)
                {
                    index2 = tablesBLOCK_RECORD.table[i].IndexOf("}", index + 10);
                    if (index2 != -1)
                    {
                        index2 += 3;
                        if (index2 < tablesBLOCK_RECORD.table[i].Length)
                        {
                            tablesBLOCK_RECORD.table[i] = tablesBLOCK_RECORD.table[i].Substring(0, index2);
                        }
                    }
                }
            }


            //blocks
            while (lines[pos] != "BLOCKS")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            // The BLOCKS line closes blocksSection; record collection starts with the next line.
            blocksSection = tempStr.ToString() + lines[pos] + Environment.NewLine;
            tempStr.Clear();
            pos++;
            //
            while (lines[pos] != "ENDSEC")
            {
                // A "  0" is held in delete. "BLOCK" pushes the previous block and starts a new
                // one with the held "  0". "ENDBLK" closes the current block. Every other line
                // first writes the held "  0", so entity records stay inside their block.
                switch (lines[pos])
                {
                    case "ENDBLK":
                        tempStr.Append(delete + lines[pos] + Environment.NewLine);
                        //
                        aux = pos + 1;
                        delete = "";
                        while (lines[aux] != "  0")
                        {
                            delete += lines[aux] + Environment.NewLine;
                            aux++;
                        }
                        pos = aux - 1;
                        tempStr.Append(delete);
                        if (tempStr.Length != 0)
                        {
                            blocks.Add(tempStr.ToString());
                            tempStr.Clear();
                        }
                        delete = "";
                        break;
                    case "  0":
                        delete = lines[pos] + Environment.NewLine;
                        break;
                    case "BLOCK":
                        if (tempStr.Length != 0)
                        {
                            blocks.Add(tempStr.ToString());
                            tempStr.Clear();
                        }
                        tempStr.Append(delete + lines[pos] + Environment.NewLine);
                        delete = "";
                        break;
                    default:
                        if (delete.Length > 0)
                        {
                            tempStr.Append(delete);
                            delete = "";
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                }
                pos++;
            }
            // Joins the "  0" held before ENDSEC with the ENDSEC line.
            blocksSectionEnd = delete + lines[pos] + Environment.NewLine;
            pos++;
            tempStr.Clear();
            delete = "";


            //entities
            while (lines[pos] != "ENTITIES")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            tempStr.Append(lines[pos] + Environment.NewLine);
            entitiesSection = tempStr.ToString();
            tempStr.Clear();
            pos++;
            //
            while (lines[pos] != "ENDSEC")
            {
                // Same split as CLASSES. delete was cleared after BLOCKS and is not set in this
                // loop, so the default branch just appends the line.
                switch (lines[pos])
                {
                    case "  0":
                        if (tempStr.Length != 0)
                        {
                            entities.Add(tempStr.ToString());
                            tempStr.Clear();
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                    default:
                        if (delete.Length > 0)
                        {
                            tempStr.Append(delete);
                            delete = "";
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                }
                pos++;
            }
            // tempStr holds the final "  0", which joins ENDSEC in entitiesSectionEnd.
            entitiesSectionEnd = tempStr.ToString() + lines[pos] + Environment.NewLine;
            pos++;
            tempStr.Clear();


            //objects
            while (lines[pos] != "OBJECTS")
            {
                tempStr.Append(lines[pos] + Environment.NewLine);
                pos++;
            }
            tempStr.Append(lines[pos] + Environment.NewLine);
            objectsSection = tempStr.ToString();
            tempStr.Clear();
            pos++;
            //
            while (lines[pos] != "ENDSEC")
            {
                // An ACAD_PROXY_OBJECT record is skipped by moving pos to the next "  0" line.
                // continue re-checks that line without pos++, and the proxy's lines are never
                // stored, so write() leaves them out.
                if ((lines[pos] == "  0") && (lines[pos + 1] == "ACAD_PROXY_OBJECT"))
                {
                    do
                    {
                        pos++;
                    } while (lines[pos] != "  0");
                    continue;
                }
                switch (lines[pos])
                {
                    case "  0":
                        if (tempStr.Length != 0)
                        {
                            objects.Add(tempStr.ToString());
                            tempStr.Clear();
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                    default:
                        if (delete.Length > 0)
                        {
                            tempStr.Append(delete);
                            delete = "";
                        }
                        tempStr.Append(lines[pos] + Environment.NewLine);
                        break;
                }
                pos++;
            }
            // As in the other sections, the last "  0" and ENDSEC make up the closing text.
            objectsSectionEnd = tempStr.ToString() + lines[pos] + Environment.NewLine;
            pos++;
            tempStr.Clear();

            // Drops the reference to the line array once every section has been copied into
            // strings.
            lines = null;
        }

        /// <summary>
        /// Writes handseed into $HANDSEED as uppercase hex, then appends the sections in a fixed
        /// order, with the tables always in the order VPORT, LTYPE, LAYER, STYLE, VIEW, UCS, APPID,
        /// DIMSTYLE, BLOCK_RECORD, whatever order read() met them in. It ends with "  0"/"EOF" and
        /// writes to Path.Combine(path, fileName) in ISO-8859-8.
        /// </summary>
        public void write(string path, string fileName)
        {
            // Only the starting capacity; the builder grows past it when needed.
            StringBuilder temp = new StringBuilder(25 * 1000 * 1000);//25 MB

            int m;
            int n;
            //HandsSeed
            changePropertie(ref headers, "$HANDSEED" + Environment.NewLine + "  5" + Environment.NewLine, handseed.ToString("X"));


            //header
            temp.Append(headerSection);
            temp.Append(headers);
            temp.Append(headerSectionEnd);

            //classes
            temp.Append(classesSection);
            m = classes.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(classes[n]);
            }
            temp.Append(classesSectionEnd);

            //Table VPORT
            temp.Append(tablesSection);
            temp.Append(tablesVPORT.header);
            m = tablesVPORT.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesVPORT.table[n]);
            }
            temp.Append(tablesVPORT.footer);
            temp.Append(tablesLTYPE.header);
            m = tablesLTYPE.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesLTYPE.table[n]);
            }
            temp.Append(tablesLTYPE.footer);
            //Table LAYER
            temp.Append(tablesLAYER.header);
            m = tablesLAYER.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesLAYER.table[n]);
            }
            temp.Append(tablesLAYER.footer);
            //Table STYLE
            temp.Append(tablesSTYLE.header);
            m = tablesSTYLE.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesSTYLE.table[n]);
            }
            temp.Append(tablesSTYLE.footer);
            //Table VIEW
            temp.Append(tablesVIEW.header);
            m = tablesVIEW.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesVIEW.table[n]);
            }
            temp.Append(tablesVIEW.footer);
            //Table UCS
            temp.Append(tablesUCS.header);
            m = tablesUCS.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesUCS.table[n]);
            }
            temp.Append(tablesUCS.footer);
            //Table APPID
            temp.Append(tablesAPPID.header);
            m = tablesAPPID.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesAPPID.table[n]);
            }
            temp.Append(tablesAPPID.footer);
            //Table DIMSTYLE
            temp.Append(tablesDIMSTYLE.header);
            m = tablesDIMSTYLE.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesDIMSTYLE.table[n]);
            }
            temp.Append(tablesDIMSTYLE.footer);
            //Table BLOCK_RECORD
            temp.Append(tablesBLOCK_RECORD.header);
            m = tablesBLOCK_RECORD.table.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(tablesBLOCK_RECORD.table[n]);
            }
            temp.Append(tablesBLOCK_RECORD.footer);
            //end table
            temp.Append(tablesSectionEnd);


            //blocks
            temp.Append(blocksSection);
            m = blocks.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(blocks[n]);
            }
            temp.Append(blocksSectionEnd);

            //entities
            temp.Append(entitiesSection);
            m = entities.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(entities[n]);
            }
            temp.Append(entitiesSectionEnd);
            temp.Append(objectsSection);
            m = objects.Count;
            for (n = 0; n < m; n++)
            {
                temp.Append(objects[n]);
            }
            temp.Append(objectsSectionEnd);
            // read() stops at the OBJECTS ENDSEC, so the end-of-file marker is added here.
            temp.Append("  0" + Environment.NewLine + "EOF" + Environment.NewLine);
            fileName = Path.Combine(path, fileName);
            File.WriteAllText(fileName, temp.ToString(), System.Text.Encoding.GetEncoding("ISO-8859-8"));
            temp.Clear();
        }

        #endregion

        #region add elements in dxf

        //
        //Table LTYPE 
        //
        public string tablesInsert_LTYPE(string blockRecord, string handleRef)
        {
            // The current handseed becomes the record's handle. The first 330 value becomes
            // handleRef and the first "  5" value after a newline becomes the new handle, before
            // the record is appended to LTYPE.
            string ret = handseed.ToString("X");
            handseed++;
            changePropertie(ref blockRecord, Environment.NewLine + "330" + Environment.NewLine, handleRef);
            changePropertie(ref blockRecord, Environment.NewLine + "  5" + Environment.NewLine, ret);
            tablesLTYPE.table.Add(blockRecord);
            return ret;
        }

        /// <summary>
        /// Returns handseed in uppercase hex and moves it forward, e.g. 672 gives "2A0" and the
        /// next call gets 673.
        /// </summary>
        private string getNewHandle()
        {
            string ret = handseed.ToString("X");
            handseed++;
            return ret;
        }
        //
        //BLOCK_RECORD
        //
        public string tablesInsert_Block_Record(string blockRecord, ref string entitieHandle, string handle = "")
        {
            // Uses the handle passed in or a fresh one and writes it after "BLOCK_RECORD"/"  5".
            // Owners are repointed to the BLOCK_RECORD table's own handle, read from its header.
            // If the text contains "331", the first 331 value becomes entitieHandle, i.e. the
            // INSERT that uses the block.
            string ret;
            if (handle.Length > 0)
            {
                ret = handle;
            }
            else
            {
                ret = getNewHandle();
            }
            changePropertie(ref blockRecord, "BLOCK_RECORD" + Environment.NewLine + "  5" + Environment.NewLine, ret);//handle
            string handseedParent = getBetween(tablesBLOCK_RECORD.header, "  2" + Environment.NewLine + "BLOCK_RECORD" + Environment.NewLine + "  5" + Environment.NewLine, Environment.NewLine);
            // Every line whose whole text equals the old first-330 value is replaced, whether or
            // not it follows a 330 label.
            changePropertieAndReplaceAll(ref blockRecord, Environment.NewLine + "330" + Environment.NewLine, handseedParent);
            // A plain substring test: any "331" anywhere in the record, a value included, counts.
            if (blockRecord.IndexOf("331") != -1)
            {
                changePropertie(ref blockRecord, "331" + Environment.NewLine, entitieHandle);
            }
            tablesBLOCK_RECORD.table.Add(blockRecord);
            return ret;
        }

        /// <summary>
        /// Writes the given or fresh handle after "BLOCK"/"  5" and replaces every line equal to
        /// the old owner with tableHandle. Every later "  5" in the block (its entities and ENDBLK)
        /// gets a new handle. The returned value is the last handle assigned, which is the BLOCK's
        /// only when no later "  5" exists.
        /// </summary>
        public string blocksInsert(ref string blockRecord, string tableHandle, string handle = "")
        {
            string ret;
            int indx;
            if (handle.Length > 0)
            {
                ret = handle;
            }
            else
            {
                ret = getNewHandle();
            }
            changePropertie(ref blockRecord, "BLOCK" + Environment.NewLine + "  5" + Environment.NewLine, ret);//handle
            changePropertieAndReplaceAll(ref blockRecord, Environment.NewLine + "330" + Environment.NewLine, tableHandle);
            // 12 is the length of "BLOCK"+CRLF+"  5"+CRLF, so indx points at the BLOCK's handle
            // value.
            indx = blockRecord.IndexOf("BLOCK" + Environment.NewLine + "  5" + Environment.NewLine) + 12; //default start if not found
            // The search starts after the BLOCK's own handle label, so only the handles that
            // follow get renumbered.
            indx = blockRecord.IndexOf(Environment.NewLine + "  5" + Environment.NewLine, indx + 8);
            while (indx != -1)
            {
                ret = handseed.ToString("X");
                handseed++;
                // startIndex indx makes changePropertie edit this exact occurrence and not the
                // first one in the block.
                changePropertie(ref blockRecord, Environment.NewLine + "  5" + Environment.NewLine, ret, indx);
                indx = blockRecord.IndexOf(Environment.NewLine + "  5" + Environment.NewLine, indx + 8);
            }
            blocks.Add(blockRecord);
            return ret;
        }

        /// <summary>
        /// Returns the handle of the record carrying a "  2" line equal to name (ignoring case), or
        /// "" when there is no name line or no "  5" before it.
        /// </summary>
        public string GetEntitieHandle(ref string entitie, string name)
        {
            string handle = "";
            int index = entitie.IndexOf("  2" + Environment.NewLine + name + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase);
            if (index != -1)
            {
                // The handle is the last "  5" group before the "  2" name line, belonging to the
                // record that carries the name. aux skips "  5" and its newline.
                int aux = entitie.LastIndexOf("  5" + Environment.NewLine, index);
                if (aux != -1)
                {
                    aux += 3 + Environment.NewLine.Length;
                    index = entitie.IndexOf(Environment.NewLine, aux);
                    handle = entitie.Substring(aux, index - aux);
                }
            }
            return handle;
        }

        /// <summary>
        /// Gives an entity record owner and handles that are valid here. Every line equal to its
        /// first 330 value becomes the handle of this drawing's first BLOCK_RECORD record. Then
        /// every "  5" preceded by a newline gets the next handseed value, in text order.
        /// </summary>
        public void EntitiesChangeHandles(ref string blockRecord)
        {
            //change handle, and ---- masive change of handle ------
            string temp = "";
            string handseedParent = getBetween(tablesBLOCK_RECORD.table[0], "  0" + Environment.NewLine + "BLOCK_RECORD" + Environment.NewLine + "  5" + Environment.NewLine, Environment.NewLine);
            changePropertieAndReplaceAll(ref blockRecord, Environment.NewLine + "330" + Environment.NewLine, handseedParent);
            int index = blockRecord.IndexOf(Environment.NewLine + "  5" + Environment.NewLine, 0);
            while (index != -1)
            {
                temp = handseed.ToString("X");
                handseed++;
                changePropertie(ref blockRecord, Environment.NewLine + "  5" + Environment.NewLine, temp, index);
                // Starting at index + 8 moves past the label just replaced.
                index = blockRecord.IndexOf(Environment.NewLine + "  5" + Environment.NewLine, index + 8);
            }
        }

        //
        //Save coordination
        //
        public void getCoordenadas(string nombre, ref SFPoint coordPoint)
        {
            // Finds the BLOCK_RECORD named nombre, then the BLOCK owned by it, and reads X and Y
            // from the POINT inside that block. Lookup errors and parse exceptions go into
            // errores, and coordPoint is left as it was.
            if ((nombre != null) && (nombre.Length > 0))
            {
                try
                {
                    Item tables_block = new Item();
                    Item blocks_block = new Item();
                    string[] arrayStr;

                    tables_block.block = getItem(SectionTypes.tables, nombre, 8, ""); //BLOCK_RECORD
                    tables_block.oldHandle = getHandle(ref tables_block.block);
                    //
                    blocks_block.block = getItem(SectionTypes.blocks, nombre, 0, tables_block.oldHandle); //BLOCK
                    if (blocks_block.block.Length > 0)
                    {
                        // getCoord returns " 10",X," 20",Y," 30",Z, one per line, so after
                        // splitting on the newline, indexes 1 and 3 hold X and Y.
                        arrayStr = Regex.Split(getCoord(ref blocks_block.block, nombre), Environment.NewLine);
                        coordPoint.X = float.Parse(arrayStr[1], NumberFormatInfo.InvariantInfo);
                        coordPoint.Y = float.Parse(arrayStr[3], NumberFormatInfo.InvariantInfo);

                        //Coordenada Minima del Material
                        SFPoint pointMin = getCoordElement(ref blocks_block.block, nombre);

                        // A non-zero point is moved by −InsBase + pointMin, e.g. (30,40) with
                        // InsBase (10,5) and pointMin (2,3) becomes (22,38).
                        if (coordPoint.X != 0 || coordPoint.Y != 0) //Move to minimun point
                        {
                            string mainMaterialEntities = getItem(SectionTypes.entities, materialName, 0, "", false); //ENTITIES from mainmaterialname
                            getCoordElement(ref mainMaterialEntities, materialName);
                            coordPoint.X = coordPoint.X - InsBase.X + pointMin.X;
                            coordPoint.Y = coordPoint.Y - InsBase.Y + pointMin.Y;
                        }
                    }
                    else
                    {
                        errores.Append(" - Error: No existe " + nombre + " en " + materialFileName + Environment.NewLine);
                    }
                }
                catch (Exception e)
                {
                    errores.Append("Error: " + e.Message + Environment.NewLine);
                }
            }
            else
            {
                errores.Append(" - Error: Punto no informado " + nombre + Environment.NewLine);
            }
        }

        public void AjustarCoordenadasBase()
        {
            // With the default copiarTodasEntidades, a missing entity name makes getItem return
            // all entities joined, and the coordinates come from that text.
            string entities = this.getItem(SectionTypes.entities, this.materialName, 0, "");
            string coords = this.getCoordWithoutPoint(ref entities, this.materialName);

            // The first coordinate triple after the material name is added to InsBase, e.g.
            // InsBase (0,0,0) and a first triple (5,10,0) give (5,10,0).
            if (coords.Length > 0)
            {
                SFPoint pointMin = new SFPoint();
                string[] arrayStr;

                arrayStr = Regex.Split(coords, Environment.NewLine);
                pointMin.X = float.Parse(arrayStr[1], NumberFormatInfo.InvariantInfo);
                pointMin.Y = float.Parse(arrayStr[3], NumberFormatInfo.InvariantInfo);
                pointMin.Z = float.Parse(arrayStr[5], NumberFormatInfo.InvariantInfo);

                this.InsBase.X = this.InsBase.X + pointMin.X;
                this.InsBase.Y = this.InsBase.Y + pointMin.Y;
                this.InsBase.Z = this.InsBase.Z + pointMin.Z;
            }
        }


        /// <summary>
        /// Copies dxfItem's material (its entity named materialName plus its BLOCK_RECORD and
        /// BLOCK) into this drawing. For tipoInsercion 0, the position is the POINT in this
        /// drawing's block puntoInsercion plus InsBase and xOffset; any other value uses
        /// coordInsertion as passed. ptoEncontrado turns false, and nothing is copied, when the
        /// point is missing.
        /// </summary>
        public SFPoint insertMaterial(ref CADDXF dxfItem, string puntoInsercion, SFPoint coordInsertion, float xOffset, int tipoInsercion, ref bool ptoEncontrado)
        {
            string coordenadasString = "";

            string material = dxfItem.materialName; //material found
            // The source line types are merged first, even when the insertion point later turns
            // out to be missing.
            insert_LTYPE(ref dxfItem);
            ptoEncontrado = true;
            ////ElementoEnProyecto
            if (tipoInsercion == 0)
            {
                Item tables_block = new Item();
                Item blocks_block = new Item();
                //PONTO DE INSERCION
                tables_block.block = getItem(SectionTypes.tables, puntoInsercion, 8, ""); //BLOCK_RECORD
                tables_block.oldHandle = getHandle(ref tables_block.block);
                //
                blocks_block.block = getItem(SectionTypes.blocks, puntoInsercion, 0, tables_block.oldHandle, true); //BLOCK
                coordenadasString = getCoord(ref blocks_block.block, puntoInsercion);
                if (coordenadasString.Length > 0)
                {
                    string[] temp = Regex.Split(coordenadasString, Environment.NewLine);
                    coordInsertion.X = float.Parse(temp[1], NumberFormatInfo.InvariantInfo) + InsBase.X + xOffset;
                    coordInsertion.Y = float.Parse(temp[3], NumberFormatInfo.InvariantInfo) + InsBase.Y;
                }
                else
                {
                    errores.Append(" - Error: Sin Punto de Inserción" + Environment.NewLine);
                    ptoEncontrado = false;
                }
            }
            //
            if (ptoEncontrado)
            {
                //PONTO DE INSERCION
                if (lstPtoInsercion.ContainsKey(puntoInsercion))
                {
                    coordInsertion.X = lstPtoInsercion[puntoInsercion].X;
                    lstPtoInsercion[puntoInsercion] = new SFPoint(coordInsertion.X + dxfItem.width, 0, 0);
                }
                else
                {
                    lstPtoInsercion.Add(puntoInsercion, new SFPoint(coordInsertion.X + dxfItem.width, 0, 0));
                }
                //
                Item entities = new Item(); //Entities
                Item tables_block = new Item();//BLOCK_RECORD
                Item blocks_block = new Item();//Blocks
                //busca en entities el material solicitado
                entities.block = dxfItem.getItem(SectionTypes.entities, material, 0, "");
                entities.oldHandle = dxfItem.getHandle(ref entities.block);
                //actualiza handles
                EntitiesChangeHandles(ref entities.block);
                entities.newHandle = GetEntitieHandle(ref entities.block, material);
                //busca en tablas el bloque
                tables_block.block = dxfItem.getItem(SectionTypes.tables, material, 8, ""); //BLOCK_RECORD
                tables_block.oldHandle = dxfItem.getHandle(ref tables_block.block);
                tables_block.newHandle = tablesInsert_Block_Record(tables_block.block, ref entities.newHandle, "");
                //buscar material en BLOCK, si no lo encuentra copia el bloque
                blocks_block.block = dxfItem.getItem(SectionTypes.blocks, material, 0, tables_block.oldHandle, true); //BLOCK
                //
                deleteAcDbBlockReference(ref blocks_block.block);
                blocks_block.newHandle = blocksInsert(ref blocks_block.block, tables_block.newHandle);
                insert_LAYER(ref dxfItem, ref blocks_block);
                // esMaterialPrincipal true sets every 10/11/12/13 X and Y of the entity to the
                // insertion point.
                cambiarCoordenadas(ref dxfItem, ref entities, coordInsertion, true, false);
                //
                this.entities.Add(entities.block);
            }
            return coordInsertion;
        }

        /// <summary>
        /// Works on the last block in this drawing, the one just added. For each INSERT in it, the
        /// referenced block is renamed to blockPadreNameNew + "_" + its name without "*". The first
        /// time a name is seen, its BLOCK_RECORD and BLOCK are copied from dxfItem under the new
        /// name. Later INSERTs with the same name are only renamed, and the copied record's last
        /// 331 may be repointed to them.
        /// </summary>
        public void changeAcDbBlockReferenceToEntitie(ref CADDXF dxfItem, string entitieName, string entitieOldHandle, string entitieNewHandle, string block_recordHandle, SFPoint coordInsertion, ref string blockPadreNameNew)
        {
            int index = 0;
            int aux = 0;
            Item tableAux = new Item();
            Item blockAux = new Item();
            int pos = blocks.Count - 1;
            string block = blocks[pos];
            string s = "";
            string blockNameNew = "";
            string blockName = "";
            string newHandle = "";
            Dictionary<string, int> subblocks = new Dictionary<string, int>();

            // 13 is the length of "  0"+CRLF+"INSERT"+CRLF, so index + 13 is the first group of
            // the INSERT, and its own "  2" is the first one found from there.
            index = block.IndexOf("  0" + Environment.NewLine + "INSERT" + Environment.NewLine);
            while (index != -1)
            {
                blockName = getBetween(block.Substring(index + 13), "  2" + Environment.NewLine, Environment.NewLine);
                if (subblocks.ContainsKey(blockName)) //existe, solo actualizamos el nombre del block
                {
                    blockNameNew = blockPadreNameNew + "_" + blockName.Replace("*", "");
                    changePropertie(ref block, Environment.NewLine + "  2" + Environment.NewLine, blockNameNew, index + 13);
                    //add to layer parent
                    aux = getItemIndex(SectionTypes.tables, blockNameNew, 8);//BLOCK_RECORD
                    int auxInd = tablesBLOCK_RECORD.table[aux].IndexOf("331");
                    if (auxInd != -1)
                    {
                        int auxLastInd = tablesBLOCK_RECORD.table[aux].IndexOf("}");
                        // Searching backward from "}" finds the last 331 inside the reference
                        // list. It is only rewritten when it differs from the first 331, i.e. when
                        // the list has at least two.
                        int auxLastInd2 = tablesBLOCK_RECORD.table[aux].LastIndexOf("331", auxLastInd);
                        if (auxInd < auxLastInd2)
                        {
                            // The handle of this INSERT is the first "  5" after its type line.
                            newHandle = getBetween(block.Substring(index + 13), "  5" + Environment.NewLine, Environment.NewLine);
                            tableAux.block = tablesBLOCK_RECORD.table[aux];
                            changePropertie(ref tableAux.block, "331" + Environment.NewLine, newHandle, auxLastInd2);
                            tablesBLOCK_RECORD.table[aux] = tableAux.block;
                        }
                    }
                }
                else
                {
                    blockNameNew = blockPadreNameNew + "_" + blockName.Replace("*", "");
                    //ENTIDAD PADRE
                    tableAux.block = dxfItem.getItem(SectionTypes.tables, blockName, 8, ""); //BLOCK_RECORD
                    tableAux.name = blockName;
                    changePropertie(ref tableAux.block, Environment.NewLine + "  2" + Environment.NewLine, blockNameNew);
                    tableAux.oldHandle = dxfItem.getHandle(ref tableAux.block);
                    blockAux.block = dxfItem.getItem(SectionTypes.blocks, blockName, 0, tableAux.oldHandle, true); //BLOCK
                    // A name is only marked as seen when the source has its block, so a later
                    // INSERT with an unknown name repeats the lookup and keeps its original name.
                    if (blockAux.block.Length > 0)
                    {
                        subblocks.Add(blockName, 0);
                        // Splitting at the INSERT makes the rename and getHandle act on this
                        // INSERT, not on earlier groups; the two parts are joined again
                        // afterwards.
                        s = block.Substring(0, index);
                        block = block.Substring(index);
                        changePropertie(ref block, Environment.NewLine + "  2" + Environment.NewLine, blockNameNew);
                        newHandle = getHandle(ref block);
                        tableAux.newHandle = tablesInsert_Block_Record(tableAux.block, ref newHandle, ""); //BLOCK_RECORD
                        // The BLOCK carries its name in both "  2" and "  3", so both are renamed.
                        changePropertie(ref blockAux.block, Environment.NewLine + "  2" + Environment.NewLine, blockNameNew);
                        changePropertie(ref blockAux.block, Environment.NewLine + "  3" + Environment.NewLine, blockNameNew);
                        block = s + block;
                        blockAux.newHandle = blocksInsert(ref blockAux.block, tableAux.newHandle);
                    }
                }
                // The search goes on after the current INSERT; the length check stops it when
                // nothing follows.
                if (block.Length > index + 13)
                {
                    index = block.IndexOf("  0" + Environment.NewLine + "INSERT" + Environment.NewLine, index + 13);
                }
                else
                {
                    index = -1;
                }
            } //end while 
            // The edited copy replaces the block in the list.
            blocks[pos] = block;
        }

        /// <summary>
        /// Removes the first INSERT in the block: from the newline before its "  0" up to the
        /// newline before the "  0" that follows its AcDbBlockReference marker. The next record's
        /// line break stays in place.
        /// </summary>
        private void deleteAcDbBlockReference(ref string block)
        {
            int indx = 0;
            int indfin = 0;
            indx = block.IndexOf(Environment.NewLine + "  0" + Environment.NewLine + "INSERT" + Environment.NewLine);
            if (indx != -1)
            {
                indfin = block.IndexOf(Environment.NewLine + "AcDbBlockReference" + Environment.NewLine, indx + 10);
                if (indfin != -1)
                {
                    indfin = block.IndexOf(Environment.NewLine + "  0" + Environment.NewLine, indfin + 10);
                    block = block.Remove(indx, indfin - indx);
                }
            }
        }

        public void insert_LTYPE(ref CADDXF dxfItem)
        {
            // Copied line types get the handle of this drawing's first LTYPE record as their 330
            // value.
            string handleNew = getHandle(tablesLTYPE.table[0]);
            string blockName = "";

            foreach (string blockRecord in dxfItem.tablesLTYPE.table)
            {
                blockName = getBetween(blockRecord, "  2" + Environment.NewLine, Environment.NewLine);
                // Whole-line, case-insensitive test on the name, so only line types not already
                // here are copied. Later calls see the added records and skip them.
                if ((blockName.Length > 0) && (getItemIndex(SectionTypes.tables, Environment.NewLine + blockName, 3) == -1))
                {
                    tablesInsert_LTYPE(blockRecord, handleNew);
                }
            }
        }

        /// <summary>
        /// Reads the value of the block's second "  8" (layer) group. If this drawing already has
        /// that layer, its colour is set to the source's when they differ. If not, the source LAYER
        /// record is copied with a new handle.
        /// </summary>
        public void insert_LAYER(ref CADDXF dxfItem, ref Item blocks_block)
        {
            //search layer
            int indx = 0;
            string blockName = "";
            indx = blocks_block.block.IndexOf(Environment.NewLine + "  8" + Environment.NewLine, 0);
            if (indx != -1)
            {
                indx = blocks_block.block.IndexOf(Environment.NewLine + "  8" + Environment.NewLine, indx + 7);
                if (indx != -1)
                {
                    blockName = getBetween(blocks_block.block.Substring(indx), Environment.NewLine + "  8" + Environment.NewLine, Environment.NewLine);
                    if (blockName.Length > 0)
                    {

                        Item aux = new Item(); //need rename
                        // Prefixing a newline makes both lookups match the layer name as a whole
                        // line.
                        aux.block = dxfItem.getItem(SectionTypes.tables, Environment.NewLine + blockName, 2, ""); //LAYER
                        indx = getItemIndex(SectionTypes.tables, Environment.NewLine + blockName, 2);
                        if (indx != -1)
                        {
                            //update color
                            string x = getBetween(tablesLAYER.table[indx], " 62" + Environment.NewLine, Environment.NewLine);
                            string y = getBetween(aux.block, " 62" + Environment.NewLine, Environment.NewLine);
                            if (x != y)
                            {
                                // The source colour is right-aligned to six characters, the same
                                // width setLayerColor writes.
                                changePropertieInList(tablesLAYER.table, indx, Environment.NewLine + " 62" + Environment.NewLine, y.PadLeft(6));
                            }
                        }
                        else
                        {
                            string LayerBase = tablesLAYER.table[0];
                            aux.newHandle = handseed.ToString("X");
                            handseed++;
                            changePropertie(ref aux.block, "LAYER" + Environment.NewLine + "  5" + Environment.NewLine, aux.newHandle);
                            // The copied layer's 330 value becomes the handle of this drawing's
                            // first LAYER record.
                            changePropertie(ref aux.block, Environment.NewLine + "330" + Environment.NewLine, getHandle(ref LayerBase));
                            tablesLAYER.table.Add(aux.block);
                        }
                    } //end if

                } //end if
            } //end if
        }

        /// <summary>
        /// Copies every entity of dxfItem, not only the material's own. For tipoInsercion 0, the
        /// position is the POINT of puntoInsercion plus xOffset; unlike insertMaterial, InsBase is
        /// not added. Each named entity gets its BLOCK_RECORD and BLOCK copied under a name built
        /// from material, surname and the rounded insertion point. Its nested INSERTs and layer
        /// follow, then its coordinates are moved and the entity is appended.
        /// </summary>
        public SFPoint insertMaterialAllEntities(ref CADDXF dxfItem, string puntoInsercion, SFPoint coordInsertion, float xOffset, int tipoInsercion, ref bool ptoEncontrado)
        {
            string coordenadasString = "";

            ptoEncontrado = true;

            //PT_INS
            if (tipoInsercion == 0)
            {
                Item tables_block = new Item();
                Item blocks_block = new Item();
                //PONTO DE INSERCION
                tables_block.block = getItem(SectionTypes.tables, puntoInsercion, 8, ""); //BLOCK_RECORD
                tables_block.oldHandle = getHandle(ref tables_block.block);
                //
                blocks_block.block = getItem(SectionTypes.blocks, puntoInsercion, 0, tables_block.oldHandle, true); //BLOCK
                coordenadasString = getCoord(ref blocks_block.block, puntoInsercion);
                if (coordenadasString.Length > 0)
                {
                    string[] temp = Regex.Split(coordenadasString, Environment.NewLine);
                    coordInsertion.X = float.Parse(temp[1], NumberFormatInfo.InvariantInfo) + xOffset;
                    coordInsertion.Y = float.Parse(temp[3], NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    errores.Append(" - Error: Sin Punto de Inserción" + Environment.NewLine);
                    ptoEncontrado = false;
                }
            }
            //


            if (ptoEncontrado)
            {
                //PONTO DE INSERCION
                if (tipoInsercion == 0)
                {
                    // The running X per insertion point is only used and moved forward for
                    // tipoInsercion 0.
                    if (lstPtoInsercion.ContainsKey(puntoInsercion))
                    {
                        coordInsertion.X = lstPtoInsercion[puntoInsercion].X;
                        lstPtoInsercion[puntoInsercion] = new SFPoint(coordInsertion.X + dxfItem.width, 0, 0);
                    }
                    else
                    {
                        lstPtoInsercion.Add(puntoInsercion, new SFPoint(coordInsertion.X + dxfItem.width, 0, 0));
                    }
                }
                //
                string nameIndexed = "";
                Item entities = new Item();//Entities
                Item tables_block = new Item();//BLOCK_RECORD
                Item blocks_block = new Item();//Blocks
                string blockName = "";

                for (int i = 0; i < dxfItem.entities.Count; i++)
                {
                    entities.block = dxfItem.entities[i];
                    entities.name = getBetween(entities.block, Environment.NewLine + "  2" + Environment.NewLine, Environment.NewLine);
                    // Repeats across all calls get numbered: names A, B, A, A become A, B, A_1,
                    // A_2. Empty names are added to the list but never numbered.
                    if (entities.name.Length > 0 && listEntitiesNames.Contains(entities.name))
                    {
                        nameIndexed = entities.name + "_" + indexEntitiesNames.ToString();
                        indexEntitiesNames = indexEntitiesNames + 1;
                    }
                    else
                    {
                        listEntitiesNames.Add(entities.name);
                        nameIndexed = "";
                    }

                    entities.oldHandle = getHandle(ref entities.block);
                    EntitiesChangeHandles(ref entities.block);//actualiza handles
                    entities.newHandle = GetEntitieHandle(ref entities.block, entities.name);
                    if (entities.name.Length > 0)
                    {
                        if (entities.name.ToLower() == dxfItem.materialName.ToLower())
                        {
                            // Coordinates are rounded to whole numbers with invariant culture,
                            // e.g. material "M", surname "S" and point (120.4, 50.6, 0) give
                            // "M-S-(120_51_0)". Other entities get "<name or numbered name>_" in
                            // front.
                            blockName = dxfItem.materialName + "-" + dxfItem.materialSurName + "-(" + coordInsertion.X.ToString("0", CultureInfo.InvariantCulture) + "_" + coordInsertion.Y.ToString("0", CultureInfo.InvariantCulture) + "_" + coordInsertion.Z.ToString("0", CultureInfo.InvariantCulture) + ")";
                        }
                        else
                        {
                            blockName = (nameIndexed.Length == 0 ? entities.name : nameIndexed) + "_" + dxfItem.materialName + "-" + dxfItem.materialSurName + "-(" + coordInsertion.X.ToString("0", CultureInfo.InvariantCulture) + "_" + coordInsertion.Y.ToString("0", CultureInfo.InvariantCulture) + "_" + coordInsertion.Z.ToString("0", CultureInfo.InvariantCulture) + ")";
                        }

                        //buscar en blockName el id de la etiqueta
                        tables_block.block = dxfItem.getItem(SectionTypes.tables, entities.name, 8, entities.oldHandle); //BLOCK_RECORD
                        // The original name is kept so the BLOCK can be found in the source after
                        // the record has been renamed.
                        tables_block.name = getBetween(tables_block.block, Environment.NewLine + "  2" + Environment.NewLine, Environment.NewLine);
                        changePropertie(ref tables_block.block, Environment.NewLine + "  2" + Environment.NewLine, blockName);
                        tables_block.oldHandle = dxfItem.getHandle(ref tables_block.block);
                        tables_block.newHandle = tablesInsert_Block_Record(tables_block.block, ref entities.newHandle, "");
                        //buscar material en BLOCK, si no lo encuentra copia el bloque
                        blocks_block.block = dxfItem.getItem(SectionTypes.blocks, tables_block.name, 0, tables_block.oldHandle, true); //BLOCK
                        if (blocks_block.block.Length > 0)
                        {
                            changePropertie(ref blocks_block.block, Environment.NewLine + "  2" + Environment.NewLine, blockName);//Name
                            changePropertie(ref blocks_block.block, Environment.NewLine + "  3" + Environment.NewLine, blockName);//Name
                            blocks_block.newHandle = blocksInsert(ref blocks_block.block, tables_block.newHandle);
                            // Blocks nested in the copied block are copied and renamed under
                            // blockName.
                            changeAcDbBlockReferenceToEntitie(ref dxfItem, entities.name, entities.oldHandle, entities.newHandle, tables_block.oldHandle, coordInsertion, ref blockName);
                            insert_LAYER(ref dxfItem, ref blocks_block);
                        }
                    } //end if
                    // Only the entity named like the material is pinned to the insertion point;
                    // the others are moved by the difference between the source InsBase and the
                    // insertion point.
                    cambiarCoordenadas(ref dxfItem, ref entities, coordInsertion, (entities.name.ToLower() == dxfItem.materialName.ToLower()), false);
                    changePropertie(ref entities.block, Environment.NewLine + "  2" + Environment.NewLine, blockName);
                    //
                    this.entities.Add(entities.block);

                    // Line types are merged once per entity; the name check stops duplicates.
                    insert_LTYPE(ref dxfItem);
                } //end for
            }
            return coordInsertion;
        }

        /// <summary>
        /// Builds an INSERT on layer "0" at the origin that references block name, owned by
        /// handleRef. Its handle comes from handseed and is returned through newhandle.
        /// </summary>
        public string getNewEntidad(string name, ref string newhandle, string handleRef)
        {
            newhandle = handseed.ToString("X");
            handseed++;
            return "  0" + Environment.NewLine +
                   "INSERT" + Environment.NewLine +
                   "  5" + Environment.NewLine +
                   newhandle + Environment.NewLine +
                   "330" + Environment.NewLine +
                   handleRef + Environment.NewLine +
                   "100" + Environment.NewLine +
                   "AcDbEntity" + Environment.NewLine +
                   "  8" + Environment.NewLine +
                   "0" + Environment.NewLine +
                   "100" + Environment.NewLine +
                   "AcDbBlockReference" + Environment.NewLine +
                   "  2" + Environment.NewLine +
                   name + Environment.NewLine +
                   " 10" + Environment.NewLine +
                   "0.0" + Environment.NewLine +
                   " 20" + Environment.NewLine +
                   "0.0" + Environment.NewLine +
                   " 30" + Environment.NewLine +
                   "0.0" + Environment.NewLine;
        }

        /// <summary>
        /// For the chosen pair (10/20, 11/21, 12/22 or 13/23), goes through each occurrence of the
        /// X group in the entity text. X and the next Y after it become the insertion value (main
        /// material) or value − source InsBase + insertion, e.g. 15 − 5 + 100 = 110. A value is
        /// only rewritten when it changes.
        /// </summary>
        private void cambiarCoordenadasByTipo(ref CADDXF dxfItem, ref Item entitie, SFPoint coordInsertion, bool esMaterialPrincipal, string tipoCoordenada, bool soloPrimeraOcurrencia = false)
        {
            //change coordenates from entities
            int index = 0;
            int indEnd = 0;
            string s = "";
            string s2 = "";
            //' 10, 11, 12, 13
            switch (tipoCoordenada)
            {
                case "10":
                    s = " 10";
                    s2 = " 20";
                    break;
                case "11":
                    s = " 11";
                    s2 = " 21";
                    break;
                case "12":
                    s = " 12";
                    s2 = " 22";
                    break;
                case "13":
                    s = " 13";
                    s2 = " 23";
                    break;
            }
            index = entitie.block.IndexOf(Environment.NewLine + s + Environment.NewLine);
            if (index == -1)
            {
                return;
            }
            while (index != -1)
            {
                //cambiar la coordenada X
                index += (Environment.NewLine.Length + s.Length) + Environment.NewLine.Length;//length
                indEnd = entitie.block.IndexOf(Environment.NewLine, index);
                float valuePoint = float.Parse(entitie.block.Substring(index, indEnd - index), NumberFormatInfo.InvariantInfo);
                float valuePointModificated;
                if (esMaterialPrincipal)
                {
                    valuePointModificated = coordInsertion.X;
                }
                else
                {
                    valuePointModificated = valuePoint - dxfItem.InsBase.X + coordInsertion.X;
                }
                if (valuePoint != valuePointModificated)
                {
                    entitie.block = entitie.block.Remove(index, indEnd - index).Insert(index, valuePointModificated.ToString(NumberFormatInfo.InvariantInfo));
                }
                //cambiar la coordenada Y
                index = entitie.block.IndexOf(s2 + Environment.NewLine, index);
                index += s2.Length + Environment.NewLine.Length;//length
                indEnd = entitie.block.IndexOf(Environment.NewLine, index);
                valuePoint = float.Parse(entitie.block.Substring(index, indEnd - index), NumberFormatInfo.InvariantInfo);
                if (esMaterialPrincipal)
                {
                    valuePointModificated = coordInsertion.Y;
                }
                else
                {
                    valuePointModificated = valuePoint - dxfItem.InsBase.Y + coordInsertion.Y;
                }
                if (valuePoint != valuePointModificated)
                {
                    entitie.block = entitie.block.Remove(index, indEnd - index).Insert(index, valuePointModificated.ToString(NumberFormatInfo.InvariantInfo));
                }

                // With soloPrimeraOcurrencia, only the first pair is changed.
                if (soloPrimeraOcurrencia)
                {
                    break;
                }

                // The next X search starts after the Y value.
                index = entitie.block.IndexOf(Environment.NewLine + s + Environment.NewLine, index);
            }
        }

        /// <summary>
        /// Applies the move to groups 10, 11, 12 and 13 in that order; Z groups are left as they
        /// are.
        /// </summary>
        public void cambiarCoordenadas(ref CADDXF dxfItem, ref Item entitie, SFPoint coordInsertion, bool esMaterialPrincipal, bool soloPrimeraOcurrencia = false)
        {
            cambiarCoordenadasByTipo(ref dxfItem, ref entitie, coordInsertion, esMaterialPrincipal, "10", soloPrimeraOcurrencia);
            cambiarCoordenadasByTipo(ref dxfItem, ref entitie, coordInsertion, esMaterialPrincipal, "11", soloPrimeraOcurrencia);
            cambiarCoordenadasByTipo(ref dxfItem, ref entitie, coordInsertion, esMaterialPrincipal, "12", soloPrimeraOcurrencia);
            cambiarCoordenadasByTipo(ref dxfItem, ref entitie, coordInsertion, esMaterialPrincipal, "13", soloPrimeraOcurrencia);
        }

        /// <summary>
        /// Parses X and Y from the text getCoordenadasDXF returns; the split puts the values at
        /// indexes 1 and 3.
        /// </summary>
        private SFPoint getCoordenadas(ref string block, string puntoInsercion)
        {
            SFPoint coordenadas = new SFPoint();
            string[] temp = Regex.Split(getCoordenadasDXF(ref block, puntoInsercion), Environment.NewLine);
            coordenadas.X = float.Parse(temp[1], NumberFormatInfo.InvariantInfo);
            coordenadas.Y = float.Parse(temp[3], NumberFormatInfo.InvariantInfo);
            return coordenadas;
        }

        /// <summary>
        /// Builds a LINE on layer "0" owned by Model_Space, from point1 to point2 with both Z at
        /// 0.0. The current handseed is its handle, and the counter is moved forward afterwards.
        /// </summary>
        private string newLine(SFPoint point1, SFPoint point2)
        {
            string temp = "  0" + Environment.NewLine +
                          "LINE" + Environment.NewLine +
                          "  5" + Environment.NewLine +
                          handseed.ToString("X") + Environment.NewLine +
                          "330" + Environment.NewLine +
                          tablesBLOCK_RECORD_ModelSpaceHandle + Environment.NewLine +
                          "100" + Environment.NewLine +
                          "AcDbEntity" + Environment.NewLine +
                          "  8" + Environment.NewLine +
                          "0" + Environment.NewLine +
                          "100" + Environment.NewLine +
                          "AcDbLine" + Environment.NewLine +
                          " 10" + Environment.NewLine +
                          point1.X.ToString(NumberFormatInfo.InvariantInfo) + Environment.NewLine +
                          " 20" + Environment.NewLine +
                          point1.Y.ToString(NumberFormatInfo.InvariantInfo) + Environment.NewLine +
                          " 30" + Environment.NewLine +
                          "0.0" + Environment.NewLine +
                          " 11" + Environment.NewLine +
                          point2.X.ToString(NumberFormatInfo.InvariantInfo) + Environment.NewLine +
                          " 21" + Environment.NewLine +
                          point2.Y.ToString(NumberFormatInfo.InvariantInfo) + Environment.NewLine +
                          " 31" + Environment.NewLine +
                          "0.0" + Environment.NewLine;
            handseed += 1;
            return temp;
        }

        /// <summary>
        /// Adds three LINEs: from point1 to temp1, from point2 to temp2, and from temp1 to temp2,
        /// where temp1 and temp2 take the Y of the source points reduced by 200.
        /// </summary>
        public void insertConnection(SFPoint point1, SFPoint point2)
        {
            const float verticalOffset = 200;
            //Principal lines
            SFPoint temp1 = point1;//source
            SFPoint temp2 = point2;//destiny
            temp1.Y = temp1.Y - verticalOffset;
            temp2.Y = temp2.Y - verticalOffset;
            string s = newLine(point1, temp1);//draw vertical line from point1
            entities.Add(s);
            s = newLine(point2, temp2);//draw vertical line from point2
            entities.Add(s);
            s = newLine(temp1, temp2);//join both vertical lines
            entities.Add(s);
        }

        /// <summary>
        /// Zeroes this drawing's InsBase X and Y, which also affects later calls, then offsets each
        /// insertion point by its connection point. Both legs end at the lower of the two insertion
        /// Ys plus yOffset, so the joining line is horizontal. Inserts (0,100) and (500,300),
        /// connections (10,20) and (5,15), yOffset −50: legs (10,120)-(10,50) and
        /// (505,315)-(505,50), joined by (10,50)-(505,50).
        /// </summary>
        public void insertConnection(SFPoint pointInsert1, SFPoint pointConexion1, SFPoint pointInsert2, SFPoint pointConexion2, float yOffset)
        {
            SFPoint point1 = new SFPoint();
            SFPoint point2 = new SFPoint();
            //Join lines
            SFPoint temp3 = new SFPoint();
            SFPoint temp4 = new SFPoint();
            //
            InsBase.X = 0;
            InsBase.Y = 0;
            //
            point1.X = pointInsert1.X + pointConexion1.X + InsBase.X;
            point1.Y = pointInsert1.Y + pointConexion1.Y + InsBase.Y;
            point2.X = pointInsert2.X + pointConexion2.X + InsBase.X;
            point2.Y = pointInsert2.Y + pointConexion2.Y + InsBase.Y;
            //
            temp3.X = point1.X;
            temp3.Y = pointInsert1.Y + InsBase.Y + yOffset;
            temp4.X = point2.X;
            temp4.Y = pointInsert2.Y + InsBase.Y + yOffset;
            //Revisar para que no se repitan las lineas.
            if (temp3.Y > temp4.Y)
            {
                temp3.Y = temp4.Y;
            }
            else
            {
                temp4.Y = temp3.Y;
            }
            string s = newLine(point1, temp3);
            entities.Add(s);
            s = newLine(point2, temp4);
            entities.Add(s);
            s = newLine(temp3, temp4);
            entities.Add(s);
        }

        /// <summary>
        /// Reads each material's DXF text from "&lt;name&gt;.dxf" relative to the working directory
        /// and locates its connection point with getCoordenadasDXF. The single LINE added runs from
        /// point1 to temp2, both worked out from the first material's point.
        /// </summary>
        public void insertConnection(string nameMaterial1, string puntoInsercion1, string puntoConexionMaterial1, string nameMaterial2, string puntoInsercion2, string puntoConexionMaterial2)
        {
            SFPoint point1 = new SFPoint();
            SFPoint point2 = new SFPoint();
            SFPoint temp1 = new SFPoint();
            SFPoint temp2 = new SFPoint();
            //
            string entitieString = File.ReadAllText(nameMaterial1 + ".dxf");
            temp2 = getCoordenadas(ref entitieString, puntoConexionMaterial1);
            temp2.X = temp2.X + point1.X;
            point1.X = temp2.X;
            float tempFloat = temp2.Y;
            temp2.Y = point1.Y - tempFloat;
            point1.Y = point1.Y + tempFloat;
            temp2.Z = temp2.Z + point1.Z;
            //
            entitieString = File.ReadAllText(nameMaterial2 + ".dxf");
            temp1 = getCoordenadas(ref entitieString, puntoConexionMaterial2);
            temp1.X = temp1.X + point2.X;
            point2.X = temp1.X;
            temp1.Y = temp2.Y;
            point2.Y = point1.Y;
            temp1.Z = temp1.Z + point2.Z;
            //
            entities.Add(newLine(point1, temp2));
        }

        #endregion

        #region auxiliary methods

        /// <summary>
        /// Returns the text after the first strStart up to the next strEnd, or "" when either
        /// marker is missing. With includeSourceEnd, the result starts at strStart and runs through
        /// strEnd. E.g. source "  5"+CRLF+"2A0"+CRLF with start "  5"+CRLF and end CRLF gives
        /// "2A0". An empty strStart starts at index 0.
        /// </summary>
        public static string getBetween(string strSource, string strStart, string strEnd, bool includeSourceEnd = false)
        {
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start = strSource.IndexOf(strStart, 0) + (includeSourceEnd ? 0 : strStart.Length);
                int End = strSource.IndexOf(strEnd, Start) + (includeSourceEnd ? strEnd.Length : 0);
                return strSource.Substring(Start, End - Start);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// pattern is used as a regular expression. The handle of the block containing the first
        /// match is read from the 100 characters before it. The method then returns 350 characters
        /// from the first "330" line pointing at that handle. If they include POINT, the text is
        /// narrowed to " 10" plus everything after the AcDbPoint X label up to "  0"/"ENDBLK".
        /// </summary>
        private string getCoordenadasDXF(ref string input, string pattern)
        {
            string tempStr = "";
            string ret = "";
            int indx;
            //
            MatchCollection matches = Regex.Matches(input, pattern, RegexOptions.Multiline);
            if (matches.Count > 0)
            {
                indx = matches[0].Index;
                // The window is expected to hold the block's "5" handle line just before the name.
                tempStr = input.Substring(indx - 100, 100); //busca el handle del bloque al cual pertenece el punto
                tempStr = getBetween(tempStr, "5" + Environment.NewLine, Environment.NewLine);
                matches = Regex.Matches(input, "330" + Environment.NewLine + tempStr, RegexOptions.Multiline);
                indx = matches[0].Index;
                ret = input.Substring(indx, 350);
                if (ret.IndexOf("POINT") != -1)
                {
                    ret = " 10" + getBetween(ret, "AcDbPoint" + Environment.NewLine + " 10", "  0" + Environment.NewLine + "ENDBLK");
                }
            }

            return ret;
        }

        /// <summary>
        /// Removes, from indexInit on, every occurrence of propertie together with the text up to
        /// the first line break found at least two characters past the label, plus two characters
        /// for that break.
        /// </summary>
        private void deletePropertieAll(ref string input, string propertie, int indexInit)
        {
            int indexAux = input.IndexOf(propertie, indexInit);
            while (indexAux != -1)
            {
                int auxLength = input.IndexOf(Environment.NewLine, indexAux + propertie.Length + 2);
                auxLength = auxLength - indexAux + 2;
                input = input.Remove(indexAux, auxLength);
                indexAux = input.IndexOf(propertie, indexAux);
            }
        }

        /// <summary>
        /// Removes only the first occurrence at or after indexInit, with the same length rule.
        /// </summary>
        private void deletePropertie(ref string input, string propertie, int indexInit, int indexEnd)
        {
            int indexAux = input.IndexOf(propertie, indexInit);
            if (indexAux != -1)
            {
                int auxLength = input.IndexOf(Environment.NewLine, indexAux + propertie.Length + 2);
                auxLength = auxLength - indexAux + 2;
                input = input.Remove(indexAux, auxLength);
            }
        }

        /// <summary>
        /// Removes the label's line and the line after it, assuming two-character line breaks. It
        /// returns "" when the label is absent.
        /// </summary>
        private string deletePropertie(string input, string propertie)
        {
            int index = input.IndexOf(propertie);
            if (index != -1)
            {
                int length = input.IndexOf(Environment.NewLine, index);
                length += 2;
                length = input.IndexOf(Environment.NewLine, length) + 2;
                length = length - index;
                return input.Remove(index, length);
            }
            return "";
        }

        //Reset Entity Point
        
        public void EntitieResetCoord()
        {
            // In the entity record containing materialName, the first coordinate triple after the
            // name becomes 0.0, 0.0, 0.0 and its scale groups 41..43 are removed.
            int index = getItemIndex(SectionTypes.entities, materialName, 0);
            if (index != -1)
            {
                string entity = entities[index];
                changeCoord(ref entity, materialName, " 10" + Environment.NewLine + "0.0" + Environment.NewLine + " 20" + Environment.NewLine + "0.0" + Environment.NewLine + " 30" + Environment.NewLine + "0.0" + Environment.NewLine);                
                changeScale(ref entity, materialName, "");
                entities[index] = entity;                
            }
        }

        //COORD

        public string getCoord(ref string input, string element)
        {
            // Finds element (ignoring case), then the first "  0"/"POINT" after it. It returns the
            // text from that point's " 10" label through the end of its " 30" value line, e.g. "
            // 10",5.0," 20",7.5," 30",0.0 on separate lines. +2 keeps a two-character line break.
            // It returns "" when element or POINT is missing.
            int index;
            int indexOut;
            string ret;
            index = input.IndexOf(element, StringComparison.InvariantCultureIgnoreCase);
            ret = "";
            if (index != -1)
            {
                index = input.IndexOf("  0" + Environment.NewLine + "POINT", index + element.Length + 2);
                if (index != -1)
                {
                    index = input.IndexOf(" 10" + Environment.NewLine, index + 10);
                    indexOut = input.IndexOf(" 30" + Environment.NewLine, index + 10);
                    indexOut = input.IndexOf(Environment.NewLine, indexOut + 6);
                    ret = input.Substring(index, indexOut - index + 2);
                }
            }
            return ret;
        }

        public string getCoordWithoutPoint(ref string input, string element)
        {
            // Same cut as getCoord but taken from the first " 10" after element, with no POINT
            // required; "" only when element is absent.
            int index;
            int indexOut;
            string ret;
            index = input.IndexOf(element, StringComparison.InvariantCultureIgnoreCase);
            ret = "";
            if (index != -1)
            {
                index = input.IndexOf(" 10" + Environment.NewLine, index + element.Length + 2);
                indexOut = input.IndexOf(" 30" + Environment.NewLine, index + 10);
                indexOut = input.IndexOf(Environment.NewLine, indexOut + 6);
                ret = input.Substring(index, indexOut - index + 2);
            }
            return ret;
        }

        public SFPoint getCoordElement(ref string input, string element)
        {
            // Parses X, Y and Z at split indexes 1, 3 and 5; when nothing is found, the new
            // SFPoint is returned unchanged.
            string value = getCoordWithoutPoint(ref input, element);
            SFPoint point = new SFPoint();
            
            if (value.Length > 0)
            {
                string[] arrayStr = Regex.Split(value, Environment.NewLine);
                point.X = float.Parse(arrayStr[1], NumberFormatInfo.InvariantInfo);
                point.Y = float.Parse(arrayStr[3], NumberFormatInfo.InvariantInfo);
                point.Z = float.Parse(arrayStr[5], NumberFormatInfo.InvariantInfo);
            }
            return point;
        }

        public string changeCoordAll(ref string input, string newValue)
        {
            // Replaces every span from a " 10" label through the end of its " 30" value line with
            // newValue and returns the last span replaced; "" when there is none.
            int index;
            int indexOut;
            string ret = "";
            index = input.IndexOf(" 10" + Environment.NewLine);
            while (index != -1)
            {
                indexOut = input.IndexOf(" 30" + Environment.NewLine, index + 6);
                indexOut = input.IndexOf(Environment.NewLine, indexOut + 6);
                ret = input.Substring(index, indexOut - index + 2);
                input = input.Substring(0, index) + newValue + input.Substring(indexOut + 2);
                index = input.IndexOf(" 10" + Environment.NewLine, index + 6);
            }
            return ret;
        }

        public string changeCoord(ref string input, string element, string newValue)
        {
            // Replaces only the first " 10".." 30" span after element. The tail is cut with
            // Environment.NewLine.Length, so it fits any line-break width. It returns the old
            // span.
            int index;
            int indexOut;
            string ret;
            index = input.IndexOf(element, StringComparison.InvariantCultureIgnoreCase);
            ret = "";
            if (index != -1)
            {
                index = input.IndexOf(" 10" + Environment.NewLine, index + element.Length + 2);
                if (index != -1)
                {
                    indexOut = input.IndexOf(" 30" + Environment.NewLine, index + 6);
                    indexOut = input.IndexOf(Environment.NewLine, indexOut + 6);
                    ret = input.Substring(index, indexOut - index + 2);
                    input = input.Substring(0, index) + newValue + input.Substring(indexOut + Environment.NewLine.Length);
                }
            }
            return ret;
        }

        public string changeScaleAll(ref string input, string newValue)
        {
            // Same as changeCoordAll for the 41..43 groups, which hold the X, Y and Z scale
            // factors of an INSERT.
            int index;
            int indexOut;
            string ret = "";

            index = input.IndexOf(" 41" + Environment.NewLine, StringComparison.InvariantCultureIgnoreCase);

            while (index != -1)
            {
                indexOut = input.IndexOf(" 43" + Environment.NewLine, index + 6);
                indexOut = input.IndexOf(Environment.NewLine, indexOut + 6);
                ret = input.Substring(index, indexOut - index + 2);
                input = input.Substring(0, index) + newValue + input.Substring(indexOut + 2);
                index = input.IndexOf(" 41" + Environment.NewLine, index + 6);
            }

            return ret;
        }

        public string changeScale(ref string input, string element, string newValue)
        {
            // Replaces the first 41..43 span found from 10 characters after element;
            // EntitieResetCoord passes "" to delete it.
            int index;
            int indexOut;
            string ret;
            index = input.IndexOf(element, StringComparison.InvariantCultureIgnoreCase);
            ret = "";
            if (index != -1)
            {
                index = input.IndexOf(" 41" + Environment.NewLine, index + 10);
                if (index != -1)
                {
                    indexOut = input.IndexOf(" 43" + Environment.NewLine, index + 10);
                    indexOut = input.IndexOf(Environment.NewLine, indexOut + 6);
                    ret = input.Substring(index, indexOut - index + 2);
                    input = input.Substring(0, index) + newValue + input.Substring(indexOut + 2);
                }
            }
            return ret;
        }

        public string changePropertieAndReplaceAll(ref string input, string propertie, string newValue)
        {
            // Reads the old value after the first propertie and replaces every line in input whose
            // whole text equals it. E.g. an owner "1F" also changes any other line that reads
            // "1F". It returns the old value, or "" when the label is absent.
            int index = input.IndexOf(propertie);
            string olValue = "";
            if (index != -1)
            {
                index = index + propertie.Length;
                int length = input.IndexOf(Environment.NewLine, index);
                olValue = input.Substring(index, length - index);
                input = input.Replace(Environment.NewLine + olValue + Environment.NewLine, Environment.NewLine + newValue + Environment.NewLine);
                return olValue;
            }
            return "";
        }

        public string changePropertie(ref string input, string propertie, string newValue, int startIndex = 0)
        {
            // Replaces the value between the first propertie at or after startIndex and the next
            // newline, e.g. propertie "  5"+CRLF over "2A0" with "2B0". It returns the old value,
            // or "" when not found.
            int index = input.IndexOf(propertie, startIndex);
            string olValue = "";
            if (index != -1)
            {
                index = index + propertie.Length;
                int length = input.IndexOf(Environment.NewLine, index);
                olValue = input.Substring(index, length - index);
                input = input.Substring(0, index) + newValue + input.Substring(length);
                return olValue;
            }
            return "";
        }

        public string changePropertieInList(List<string> input, int indexList, string propertie, string newValue, int startIndex = 0)
        {
            // Same edit as changePropertie, applied to one list element, with the new string
            // stored back into the list.
            int index = input[indexList].IndexOf(propertie, startIndex);
            string olValue = "";
            if (index != -1)
            {
                index = index + propertie.Length;
                int length = input[indexList].IndexOf(Environment.NewLine, index);
                olValue = input[indexList].Substring(index, length - index);
                input[indexList] = input[indexList].Substring(0, index) + newValue + input[indexList].Substring(length);
                return olValue;
            }
            return "";
        }

        //String ToArray
        public string[] readCoordenates(string input, string name)
        {
            // Splits the text after the first name on each newline character, so a CRLF leaves an
            // empty string between values.
            return input.Substring(input.IndexOf(name) + name.Length).Split(Environment.NewLine.ToCharArray());
        }

        #endregion

        #region GetInformation

        private string getEntitie(ref string input, string name, out int indexInit, out int indexOut)
        {
            string tempStr = ""; //busca entities para entregar informacion 
            // Takes the text between "ENTITIES" and the first "ENDSEC" at least 50 characters
            // later, skipping 10 characters for "ENTITIES" and its line break. It returns it only
            // if name appears in it, ignoring case.
            indexInit = input.IndexOf("ENTITIES");
            indexOut = input.IndexOf("ENDSEC", indexInit + 50);
            tempStr = input.Substring(indexInit + 10, indexOut - indexInit - 10);
            if (tempStr.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return tempStr;
            }
            return "";
        }

        private string getEntitie(ref string input, string name)
        {
            string tempStr = ""; //busca entities para entregar informacion 
            // Same cut, but 5 more characters come off the end, which leaves out the "  0" line
            // and line break before ENDSEC.
            int indexInit = input.IndexOf("ENTITIES");
            int indexOut = input.IndexOf("ENDSEC", indexInit + 50);
            tempStr = input.Substring(indexInit + 10, indexOut - indexInit - 15);
            if (tempStr.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return tempStr;
            }
            return "";
        }

        private string getBlock(ref string input, string blockInit, string blockEnd)
        {
            // Same offsets as getEntitie for any pair of markers: 10 characters after blockInit,
            // ending 5 characters before blockEnd.
            int indexInit = input.IndexOf(blockInit);
            int indexOut = input.IndexOf(blockEnd, indexInit + 50);
            return input.Substring(indexInit + 10, indexOut - indexInit - 15);
        }

        private int getHANDSEED(ref string input)
        {
            // Skips 15 characters ("HANDSEED", CRLF, "  5", CRLF) after the first match and parses
            // the value in the next 10 characters, up to its line break, as hex. It returns -1
            // when no HANDSEED is present.
            int ret = -1;
            string pattern = "HANDSEED";
            MatchCollection matches = Regex.Matches(input, pattern, RegexOptions.Multiline);

            if (matches.Count > 0)
            {
                ret = Convert.ToInt32(getBetween(input.Substring(matches[0].Index + 15, 10), "", Environment.NewLine), 16);
            }

            return ret;
        }

        private int getMaxHandleDXF(ref string input)
        {
            // Parses the hex value after each "  5" group line and returns the largest, or 0 when
            // there are none.
            int ret = 0;
            int tempInt = 0;

            string pattern = Environment.NewLine + "  5" + Environment.NewLine;
            MatchCollection matches = Regex.Matches(input, pattern, RegexOptions.Multiline);

            foreach (Match item in matches)
            {
                tempInt = Convert.ToInt32(getBetween(input.Substring(item.Index, 20), pattern, Environment.NewLine), 16);
                if (ret < tempInt)
                {
                    ret = tempInt;
                }
            }

            return ret;
        }

        #endregion
    }
}
