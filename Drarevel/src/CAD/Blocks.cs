/*
 * Declares CAD data types: an Item record holding a name, a block and old and new handle strings,
 * plus enums naming file sections and table kinds.
 */
using NorveVia.InterfazUsuario;

namespace CAD
{
    public struct Item
    {
        public string name;
        public string block;
        public string newHandle;
        public string oldHandle;
    }

    public enum SectionTypes { header, classes, tables, blocks, entities, objects };

    public enum TablesTypes
    {
        tablesAPPID,
        tablesDIMSTYLE,
        tablesLAYER,
        tablesLTYPE,
        tablesSTYLE,
        tablesUCS,
        tablesVIEW,
        tablesVPORT,
        tablesBLOCK_RECORD
    };
}
