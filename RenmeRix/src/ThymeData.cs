/*
 * Converts data between in-memory shapes and text files: DataTable rows to a delimited file, a
 * Dictionary to and from comma-separated key and value lines, an object to an XML file, and a
 * delimited string to a sorted single-column DataTable. The table and XML exports catch every
 * exception and report it through Log.Write instead of throwing. The dictionary methods let
 * exceptions reach the caller. The methods share no state, and each opens and closes its own file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace RenmeRix
{
    /// <summary>
    /// Designed for all types of data conversions between types
    /// </summary>
    public class ThymeData
    {

        /// <summary>
        /// Convert data table to delimited csv file
        /// </summary>
        /// <param name="table">Table with data to convert</param>
        /// <param name="filename">Save location and filename</param>
        /// <param name="seperateChar">Delimiter used to seperate values (e.g. comma)</param>
        /// <param name="append">Append to file if already exists?</param>
        public static void DataTable2Csv(DataTable table, string filename, string seperateChar, bool append = false)
        {
            // Declared outside the try so the finally block can close it after a failure; closing
            // an already closed StreamWriter has no effect, so the earlier Close does no harm.
            StreamWriter sw = null;
            try
            {
                // With append false an existing file is overwritten; with true the rows are added
                // to its end.
                sw = new StreamWriter(filename, append);

                // Only data rows are written, with no header line of column names.
                foreach (DataRow dr in table.Rows)
                {
                    // The separator starts empty and becomes the delimiter after the first column,
                    // so values x and y with a semicolon delimiter are written as x;y. Trailing
                    // spaces of each value are trimmed.
                    string seperator = "";
                    StringBuilder builder = new StringBuilder();
                    foreach (DataColumn column in table.Columns)
                    {
                        builder.Append(seperator).Append(dr[column.ColumnName].ToString().TrimEnd());
                        seperator = seperateChar;
                    }
                    sw.WriteLine(builder.ToString());
                    sw.Flush();
                }
                // The success message is logged only for exports that do not append.
                if (!append) { Log.Write("File successfully exported as '" + filename + "'", Color.Green, "DataTable2Csv"); }
                sw.Close();

            }
            catch (System.Exception ex)
            {
                Log.Write("Exception in DataTable2CSV function\r\nError: " + ex.Message, Color.Red, "DataTable2Csv");
            }
            finally
            {
                if (sw != null) sw.Close();
            }
        }
        /// <summary>
        /// Convert templated Dictionary object to csv
        /// </summary>
        public static void Dictionary2Csv<T1, T2>(Dictionary<T1, T2> dictionary, string filename)
        {
            // Each pair is written as key, comma, value using their string forms, and any existing
            // file is overwritten.
            using (StreamWriter wtr = new StreamWriter(filename) { AutoFlush = true })
            {
                foreach (var kvp in dictionary)
                {
                    wtr.WriteLine(string.Format("{0},{1}", kvp.Key, kvp.Value));
                }
                wtr.Close();
            }
        }

        /// <summary>
        /// Convert delimited CSV file to Dictionary object with templates to cast to objects
        /// </summary>
        public static Dictionary<T1, T2> Csv2Dictionary<T1, T2>(string filename)
        {
            Dictionary<T1, T2> dictionary = new Dictionary<T1, T2>();
            StreamReader rdr = null;
            try
            {
                // Blank lines are skipped. Every other line is split on commas, and its first two
                // parts are converted with Convert.ChangeType; any further parts are ignored.
                using (rdr = new StreamReader(filename))
                    while (!rdr.EndOfStream)
                    {
                        string line = rdr.ReadLine();
                        if (line.Trim() == string.Empty) continue;
                        var kvpair = line.Split(',');
                        // A line without a comma, a value that cannot be converted, or a repeated
                        // key throws. Nothing catches it, so the exception reaches the caller and
                        // no dictionary is returned.
                        dictionary.Add((T1)Convert.ChangeType(kvpair[0], typeof(T1)), (T2)Convert.ChangeType(kvpair[1], typeof(T2)));
                    }
            }
            finally { if (rdr != null) rdr.Close(); }
            return dictionary;
        }
        /// <summary>
        /// Convert Class object to Xml
        /// </summary>
        public static void ClassToXml<TSourceType>(TSourceType cls, string filename)
        {
            StreamWriter sw = null;
            try
            {
                // The file is opened, and so created or emptied, before serializing, so a
                // serialization failure leaves an empty file.
                sw = new StreamWriter(filename);

                using (StringWriter writer = new StringWriter())
                {
                    // Serializes with the object's runtime type, so a derived instance is written
                    // with its own members; a null object throws and is logged by the catch.
                    XmlSerializer xml = new XmlSerializer(cls.GetType());
                    xml.Serialize(writer, cls);
                    string xmlString = writer.ToString();
                    sw.WriteLine(xmlString);
                }

                Log.Write("File successfully exported as '" + filename + "'", Color.Green, "ClassToXml");
            }
            catch (System.Exception ex)
            {
                Log.Write("Exception in DataTable2CSV function\r\nError: " + ex.Message, Color.Red, "ClassToXml");
            }
            finally
            {
                if (sw != null) sw.Close();
            }
        }
        /// <summary>
        /// Convert delimited variable to a single column datatable
        /// </summary>
        public static DataTable DelimitedStringToDataTable(string str, char delimiter)
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Add("Option");
            // Each piece is trimmed and empty pieces are kept, so "b, a,,c" split on commas gives
            // the rows b, a, empty and c.
            foreach (var i in str.Split(delimiter))
            {
                DataRow row = tbl.NewRow();
                row["Option"] = i.Trim();
                tbl.Rows.Add(row);
            }

            // The DataView sort returns a new table in ascending order, so the example above comes
            // back as empty, a, b, c.
            return new DataView(tbl) { Sort = "Option ASC " }.ToTable();
        }
    }
}
