/*
 * Moves data between DataTables and lists of objects by matching column names to public property
 * names through reflection, and offers a replace of the first occurrence of a string.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Amikit_Helper
{
    public static class Helper
    {
        public static List<T> DataTableToList<T>(this DataTable table) where T : class, new()
        {
            try
            {
                List<T> list = new List<T>();

                foreach (var row in table.AsEnumerable())
                {
                    T obj = new T();

                    foreach (var prop in obj.GetType().GetProperties())
                    {
                        try
                        {
                            var propertyInfo = obj.GetType().GetProperty(prop.Name);
                            // Each property is filled from the column with the same name through
                            // Convert.ChangeType. A missing column or a failed conversion throws,
                            // and that property is skipped and keeps its default.
                            propertyInfo.SetValue(obj, Convert.ChangeType(row[prop.Name], propertyInfo.PropertyType), null);
                        }
                        catch { continue; }
                    }

                    list.Add(obj);
                }

                return list;
            }
            catch
            {
                // A failure outside a single property, such as a null table, yields null instead
                // of an exception.
                return null;
            }
        }

        public static DataTable ListToDataTable<T>(List<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            System.Reflection.PropertyInfo[] Props = typeof(T).GetProperties();
            // Int has no public properties, so one untyped (string) Id column is added, and each
            // row holds the item itself; for example, [5, 7] gives a table named Int32 with rows
            // "5" and "7".
            if (Props.Length == 0 && typeof(T) == typeof(int)) { dataTable.Columns.Add("Id"); }
            foreach (System.Reflection.PropertyInfo prop in Props)
            {
                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name, prop.PropertyType);
            }
            foreach (T item in items)
            {
                var values = new object[dataTable.Columns.Count];
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = i < Props.Length ? Props[i].GetValue(item, null) : item;
                }
                dataTable.Rows.Add(values);
            }
            //put a breakpoint here and check datatable
            return dataTable;
        }

        public static string ReplaceFirst(string text, string search, string replace)
        {
            // For example, ReplaceFirst("a-b-c", "-", "+") finds position 1 and returns a+b-c.
            // Later matches are left alone, and text with no match comes back unchanged.
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
