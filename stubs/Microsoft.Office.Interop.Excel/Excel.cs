// Stand-in for Microsoft.Office.Interop.Excel, written for this project. It holds only the members
// the program names. Excel is not installed here, so creating the Application fails as it does on
// a machine without Excel: a COMException with REGDB_E_CLASSNOTREG (0x80040154).
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10 }
    public enum XlLineStyle { xlContinuous = 1 }
    public enum XlHAlign { xlHAlignCenter = -4108 }
    public enum XlRgbColor { rgbBlue = 16711680, rgbLightGray = 13882323 }
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }
    public enum XlSaveAsAccessMode { xlExclusive = 3 }

    public class Application
    {
        /// <summary>
        /// The interop class starts Excel when it is registered. Here construction throws on every
        /// machine, so Workbooks, DisplayAlerts and Quit are never reached on an instance.
        /// </summary>
        public Application()
        {
            throw new COMException("Retrieving the COM class factory for component with CLSID {00024500-0000-0000-C000-000000000046} failed due to the following error: "
                + "80040154 Class not registered (Exception from HRESULT: 0x80040154 (REGDB_E_CLASSNOTREG)).", unchecked((int)0x80040154));
        }

        public Workbooks Workbooks { get; }
        public bool DisplayAlerts { get; set; }
        public void Quit() { }
    }

    public interface Workbooks
    {
        Workbook Add(object Template);
    }

    public interface Workbook
    {
        object ActiveSheet { get; }
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
            XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
        void Close(object SaveChanges);
    }

    public interface _Worksheet
    {
        Range Cells { get; }
        Range Range { get; }
        Range Columns { get; }
    }

    public interface Range
    {
        dynamic this[object RowIndex, object ColumnIndex] { get; set; }
        object HorizontalAlignment { get; set; }
        Interior Interior { get; }
        Font Font { get; }
        Borders Borders { get; }
        void Merge();
        void AutoFit();
    }

    public interface Interior
    {
        object Color { get; set; }
    }

    public interface Font
    {
        object Bold { get; set; }
        object Size { get; set; }
    }

    public interface Borders
    {
        Border this[XlBordersIndex Index] { get; }
    }

    public interface Border
    {
        object LineStyle { get; set; }
    }
}
