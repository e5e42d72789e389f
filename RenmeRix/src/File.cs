/*
 * Static helpers that move tabular data between files and DataTables, and move handled files into
 * dated folders. The readers build all-string tables from delimited or line-based text. The
 * writers produce delimited or fixed-width text, or pass Excel output on to Office.Excel. The
 * Archive and MoveTo methods share one pattern: stamp the name with the current time, make sure a
 * month folder exists, copy the file there, then delete the source. The directory, peek,
 * compression and parent-path helpers stand alone. Problems are reported through Log.Write, and
 * only DataTable2CSV and the compression methods rethrow.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace RenmeRix
{
    /// <summary>
    /// File Class
    /// </summary>
    public static class File
    {
        /// <summary>
        /// Reads the CSV as a DataTable
        /// </summary>
        /// <param name="fi">The delimited file to read</param>
        /// <param name="separator">The separator.</param>
        /// <param name="useHeaderAsColumnNames">if set to <c>true</c> [use header as column names].</param>
        /// <returns>DataTable</returns>
        public static DataTable ReadCSVAsDataTable(FileInfo fi, string separator = ",", bool useHeaderAsColumnNames = true)
        {
            // Every column is added as typeof(string), so callers get text values and must convert
            // them themselves.
            DataTable tb = new DataTable();
            bool isFirstRow = true;
            // HasHeaderRecord follows the flag, so in header mode the reader takes the first
            // record as field names rather than data.
            CsvConfiguration cfg = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture) { Delimiter = separator, HasHeaderRecord = useHeaderAsColumnNames };
            // The first pass only measures the widest record in the whole file, so that headerless
            // tables get enough columns even when the first row is short.
            CsvHelper.CsvReader r = new CsvHelper.CsvReader(new StreamReader(fi.FullName), cfg);
            int maxColumnCount = 0;
            while (r.Read())
            {
                if (r.Parser.Record.Length > maxColumnCount)
                {
                    maxColumnCount = r.Parser.Record.Length;
                }
            }
            // The first reader has reached the end of the file, so a fresh reader is opened below
            // for the pass that fills the table.
            r.Dispose();

            int record = 0;
            r = new CsvHelper.CsvReader(new StreamReader(fi.FullName), cfg);
            if (useHeaderAsColumnNames && r.Read()) r.ReadHeader();
            while (r.Read())
            {
                record += 1;
                DataRow newRow;
                // Columns are created once, from the state at the first record, and every later
                // row has to fit them.
                if (isFirstRow)
                {
                    if (useHeaderAsColumnNames)
                    {
                        // Headers that are empty are skipped, so their fields never reach the
                        // table. A header name that appears twice makes Columns.Add throw a
                        // DuplicateNameException.
                        foreach(var fieldHeader in r.HeaderRecord.Where(h => !String.IsNullOrEmpty(h)))
                        {
                            tb.Columns.Add(fieldHeader, typeof(string));
                        }
                    }
                    else
                    {
                        //Create all the columns   
                        for (int i = 0; i < maxColumnCount; i++)
                        {
                            // Columns are named by position; for example, a widest record of 3
                            // fields gives columns "0", "1" and "2".
                            tb.Columns.Add(i.ToString(), typeof(string));
                        }
                    }
                    isFirstRow = false;
                }

                newRow = tb.NewRow();
                // FieldHeaders is used when headers were read, and values are then looked up by
                // name. Fields beyond the named headers are not copied.
                if (r.HeaderRecord != null)
                {
                    foreach (var fieldHeader in r.HeaderRecord.Where(h => !String.IsNullOrEmpty(h)))
                    {
                        newRow[fieldHeader] = r.GetField<string>(fieldHeader);
                    }
                }
                else
                {
                    int col = 0;
                    // Headerless records are copied by position, so a short record leaves its
                    // trailing columns empty.
                    foreach (string value in r.Parser.Record)
                    {
                        if (col <= maxColumnCount)
                        {
                            newRow[col] = value;
                        }
                        else
                        {
                            Log.Write($"Invalid number of columns on line {record} expected {maxColumnCount + 1} got {r.Parser.Record.Length + 1}", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                        }
                        col++;
                    }
                }
            
                // Every record read becomes a row, so the row count equals the number of records
                // in the second pass.
                tb.Rows.Add(newRow);
            }
            r.Dispose();
            return tb;
        }

        /// <summary>
        /// Reads the CSV as a DataTable
        /// </summary>
        /// <param name="fullFileName">Full path to file</param>
        /// <param name="separator">The separator.</param>
        /// <param name="useHeaderAsColumnNames">if set to <c>true</c> [use header as column names].</param>
        /// <returns>DataTable</returns>
        public static DataTable ReadCSVAsDataTable(string fullFileName, string separator = ",", bool useHeaderAsColumnNames = true)
        {
            // Wraps the path in a FileInfo and uses the FileInfo overload, with the same defaults.
            return ReadCSVAsDataTable(new FileInfo(fullFileName), separator, useHeaderAsColumnNames);
        }

        /// <summary>
        /// Reads a text file as a column.
        /// </summary>
        /// <param name="fullFileName">Full path to file</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>DataTable</returns>
        public static DataTable ReadTextFileAsColumn(string fullFileName, string columnName)
        {
            DataTable tb = new DataTable();
            // Columns.Add with only a name creates a string column, and it is the only column, so
            // each row holds one whole line.
            tb.Columns.Add(columnName);
            using (StreamReader reader = new StreamReader(fullFileName))
            {
                string currentLine;
                // ReadLine strips the line terminators. An empty line becomes a row with an empty
                // string, and an empty file gives a table with the column but no rows.
                while ((currentLine = reader.ReadLine()) != null)
                {
                    DataRow newRow = tb.NewRow();
                    newRow[0] = currentLine;
                    tb.Rows.Add(newRow);
                }
            }
            return tb;
        }

        /// <summary>
        /// Writes a DataTable to CSV
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filename">Full path to file</param>
        /// <param name="seperateChar">The seperate character.</param>
        /// <param name="showErrorMessages">if set to <c>true</c> [show error messages].</param>
        /// <param name="append">if set to <c>true</c> [append or overwrite existing data]</param>
        public static void DataTable2CSV(DataTable table, string filename, string seperateChar, bool useQuotes = true, bool exportHeader = true, bool showErrorMessages = false, bool append = false)
        {
            // The outer try catches what escapes the inner one, including failures while closing
            // the writer. Failures are logged and rethrown, so the caller sees a failed export.
            try
            {
                StreamWriter sw = null;
                try
                {
                    //Delete file if exists
                    if (System.IO.File.Exists(filename) && !append)
                    {
                        System.IO.File.Delete(filename);
                    }

                    //Setup file
                    sw = new StreamWriter(filename, append);

                    // sep starts empty so the first value has no leading separator. With columns
                    // A, B, C and ",", the header line is "A,B,C".
                    string sep = "";
                    var builder = new StringBuilder();
                    if (exportHeader)
                    {
                        // Header names are written as they are and never quoted, even when
                        // useQuotes is true.
                        foreach (DataColumn col in table.Columns)
                        {
                            builder.Append(sep).Append(col.ColumnName);
                            sep = seperateChar;
                        }
                        sw.WriteLine(builder.ToString());
                    }

                    foreach (DataRow row in table.Rows)
                    {
                        sep = "";
                        builder = new StringBuilder();

                        foreach (DataColumn col in table.Columns)
                        {
                            // Each value is converted with ToString and trimmed, so DBNull becomes
                            // an empty field. With quotes, " x " is written as "x" between double
                            // quotes, and an inner double quote is doubled.
                            if (useQuotes)
                            {
                                builder.Append(sep).Append("\"" + row[col.ColumnName].ToString().Trim().Replace("\"", "\"\"") + "\"");
                            }
                            else
                            {
                                builder.Append(sep).Append(row[col.ColumnName].ToString().Trim());
                            }
                            sep = seperateChar;
                        }
                        sw.WriteLine(builder.ToString());
                    }
                }
                catch (Exception)
                {
                    // Inner failures stop the export, and whatever was already written stays in
                    // the file. They are passed on to the outer catch, which logs them once.
                    throw;
                }
                finally
                {
                    // Closing in finally flushes the buffered lines and releases the file even
                    // after a failure partway through.
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                if (showErrorMessages)
                {
                    Log.Write(ex.Message, System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    Log.Write(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
                throw;
            }
        }

        /// <summary>
        /// Writes a DataTable to a file based on column header length
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filename">Full path to file</param>
        /// <param name="colLengths">The column lengths.</param>
        public static void DataTable2FlatFile(DataTable table, string filename, params int[] colLengths)
        {
            try
            {
                StreamWriter sw = null;
                try
                {
                    //Delete file if exists
                    if (System.IO.File.Exists(filename))
                    {
                        System.IO.File.Delete(filename);
                    }

                    //Setup file
                    sw = new StreamWriter(filename);

                    StringBuilder builder = new StringBuilder();

                    foreach (DataRow row in table.Rows)
                    {
                        builder = new StringBuilder();              
                        for(int i = 0; i < table.Columns.Count; i++)
                        {
                            DataColumn col = table.Columns[i];
                            // colLengths is matched to columns by position and needs at least one
                            // entry per column. A shorter array throws IndexOutOfRangeException
                            // here, which is logged and leaves a partial file.
                            int length = colLengths[i];

                            string value = row[col.ColumnName].ToString().Trim();
                            // Values longer than their width are cut on the right whatever their
                            // type; for example, width 5 turns "abcdefg" into "abcde".
                            if (value.Length > length)
                            {
                                value = value.Substring(0, length);
                            }
                            else
                            {
                                // Strings and unlisted types are left-aligned and numeric types
                                // are right-aligned; for example, width 5 gives "ab   " for the
                                // string "ab" and "   42" for the int 42.
                                if (col.DataType == typeof(string))
                                {
                                    value = value.PadRight(length, ' ');
                                }
                                else if (col.DataType == typeof(float) || col.DataType == typeof(double) || col.DataType == typeof(decimal))
                                {
                                    value = value.PadLeft(length, ' ');
                                }
                                else if (col.DataType == typeof(int) || col.DataType == typeof(Int64))
                                {
                                    value = value.PadLeft(length, ' ');
                                }
                                else
                                {
                                    value = value.PadRight(length, ' ');
                                }
                            }
                            builder.Append(value);
                        }

                        //Write to file
                        if (builder.ToString().Trim() != "")
                        {
                            sw.WriteLine(builder.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex.Message, System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Write(ex.Message, System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Write a DataTable to a Excel file.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filename">File name to export too.</param>
        /// <param name="templatename">The name of the template file to use.</param>
        public static void DataTableToXlsx(DataTable table, string filename, string templatename = null)
        {
            // A null template selects Office.Excel.Create; any other value is passed to
            // Office.Excel.Export together with the template name.
            if (templatename == null)
            {
                Office.Excel.Create(filename, table);
            }
            else
            {
                Office.Excel.Export(filename, templatename, table);
            }
        }

        /// <summary>
        /// Archives the specified file.
        /// </summary>
        /// <param name="strFileName">Name of the file.</param>
        public static void Archive(string strFileName)
        {
            // The archive name has the form "[yyyy.MM.dd HH.mm.ss] - name.ext" and is stored under
            // Archive\yyyy-MMM in the application's startup folder, so the stamp has one-second
            // resolution.
            string strArchiveFileName = "[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] - " + Path.GetFileName(strFileName);
            Log.Write("Archiving file: " + Path.GetFileName(strFileName) + "...", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);

            if (!Directory.Exists(Application.StartupPath + "\\Archive"))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\Archive");
            }

            if (!Directory.Exists(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM")))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM"));
            }

            // A second file with the same name archived within the same second finds its target
            // taken. It is then logged and copied under the stamp followed by a unique id.
            if (!System.IO.File.Exists(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM") + "\\" + strArchiveFileName))
            {
                System.IO.File.Copy(strFileName, Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM") + "\\" + strArchiveFileName);
            }
            else
            {
                Log.Write($"File [{Path.GetFileName(strArchiveFileName)}] already exists in the archive", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                System.IO.File.Copy(strFileName, Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM") + "\\[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] " + Guid.NewGuid().ToString("N") + " - " + Path.GetFileName(strFileName));
            }

            // The source is deleted only after one of the copies above was made. If File.Copy
            // throws, execution never gets here and the source stays.
            if (System.IO.File.Exists(strFileName))
            {
                System.IO.File.Delete(strFileName);
            }
        }

        /// <summary>
        /// Archives the specified FileInfo object.
        /// </summary>
        /// <param name="fi">FileInfo object</param>
        public static void Archive(this FileInfo fi)
        {
            // Does the same as the string overload, but as an extension on FileInfo. It uses
            // fi.Name for the stamp and fi.FullName for the copy and delete.
            string strArchiveFileName = "[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] - " + fi.Name;
            Log.Write("Archiving file: " + fi.Name + "...", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);

            if (!Directory.Exists(Application.StartupPath + "\\Archive"))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\Archive");
            }

            if (!Directory.Exists(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM")))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM"));
            }

            if (!System.IO.File.Exists(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM") + "\\" + strArchiveFileName))
            {
                System.IO.File.Copy(fi.FullName, Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM") + "\\" + strArchiveFileName);
            }
            else
            {
                Log.Write($"File [{Path.GetFileName(strArchiveFileName)}] already exists in the archive", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                System.IO.File.Copy(fi.FullName, Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM") + "\\[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] " + Guid.NewGuid().ToString("N") + " - " + fi.Name);
            }

            if (System.IO.File.Exists(fi.FullName))
            {
                System.IO.File.Delete(fi.FullName);
            }
        }

        /// <summary>
        /// Moves the specified FileInfo object to the Processed folder.
        /// </summary>
        /// <param name="fi">FileInfo object</param>
        public static void MoveToProcessedFolder(this FileInfo fi)
        {
            string strStampedFileName = "[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] - " + fi.Name;
            Log.Write($"Moving file: {fi.Name} to processed folder...", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Processed"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Processed");
            }

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Processed\{DateTime.Now.ToString("yyyy-MMM")}"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Processed\{DateTime.Now.ToString("yyyy-MMM")}");
            }

            // A name collision within the same second is logged and the copy gets a unique id
            // after the stamp, so the file is kept before the source is deleted below.
            if (!System.IO.File.Exists($@"{fi.Directory?.ToString()}\Processed\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}"))
            {
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Processed\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}");
            }
            else
            {
                Log.Write($"File [{Path.GetFileName(strStampedFileName)}] already exists in the processed folder", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Processed\{DateTime.Now.ToString("yyyy-MMM")}\[{DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss")}] {Guid.NewGuid():N} - {fi.Name}");
            }

            // The copy is followed by a delete rather than a move, so the source remains if the
            // copy throws.
            if (System.IO.File.Exists(fi.FullName))
            {
                System.IO.File.Delete(fi.FullName);
            }
        }

        /// <summary>
        /// Moves the specified file to the AlreadyProcessed folder.
        /// </summary>
        /// <param name="fi">FileInfo object</param>
        public static void MoveToAlreadyProcessedFolder(this FileInfo fi)
        {
            // Same copy-then-delete pattern as MoveToProcessedFolder, but with the folder name
            // Already_Processed beside the file.
            string strStampedFileName = "[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] - " + fi.Name;
            Log.Write($"Moving file: {fi.Name} to already processed folder...", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Already_Processed"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Already_Processed");
            }

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Already_Processed\{DateTime.Now.ToString("yyyy-MMM")}"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Already_Processed\{DateTime.Now.ToString("yyyy-MMM")}");
            }

            // The log names the stamped file when the target already exists, and the copy then gets
            // a unique id after the stamp before the source is removed below.
            if (!System.IO.File.Exists($@"{fi.Directory?.ToString()}\Already_Processed\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}"))
            {
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Already_Processed\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}");
            }
            else
            {
                Log.Write($"File [{Path.GetFileName(strStampedFileName)}] already exists in the already_processed folder", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Already_Processed\{DateTime.Now.ToString("yyyy-MMM")}\[{DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss")}] {Guid.NewGuid():N} - {fi.Name}");
            }

            if (System.IO.File.Exists(fi.FullName))
            {
                System.IO.File.Delete(fi.FullName);
            }
        }

        /// <summary>
        /// Moves the specified FileInfo object to the Error folder.
        /// </summary>
        /// <param name="fi">FileInfo object</param>
        public static void MoveToErrorFolder(this FileInfo fi)
        {
            // Same pattern with an Error folder beside the file, so failed inputs and their month
            // folders build up next to new inputs.
            string strStampedFileName = "[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] - " + fi.Name;
            Log.Write($"Moving file: {fi.Name} to error folder...", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Error"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Error");
            }

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Error\{DateTime.Now.ToString("yyyy-MMM")}"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Error\{DateTime.Now.ToString("yyyy-MMM")}");
            }

            // A collision is logged in red and the copy gets a unique id after the stamp; the
            // delete that follows then runs.
            if (!System.IO.File.Exists($@"{fi.Directory?.ToString()}\Error\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}"))
            {
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Error\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}");
            }
            else
            {
                Log.Write($"File [{Path.GetFileName(strStampedFileName)}] already exists in the error folder", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Error\{DateTime.Now.ToString("yyyy-MMM")}\[{DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss")}] {Guid.NewGuid():N} - {fi.Name}");
            }

            if (System.IO.File.Exists(fi.FullName))
            {
                System.IO.File.Delete(fi.FullName);
            }
        }

        /// <summary>
        /// Moves the specified file to the Duplicates folder.
        /// </summary>
        /// <param name="fi">FileInfo object</param>
        public static void MoveToDuplicateFolder(this FileInfo fi)
        {
            // Same pattern with a Duplicates folder beside the file.
            string strStampedFileName = "[" + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "] - " + fi.Name;
            Log.Write($"Moving file: {fi.Name} to Duplicates folder...", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Duplicates"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Duplicates");
            }

            if (!Directory.Exists($@"{fi.Directory?.ToString()}\Duplicates\{DateTime.Now.ToString("yyyy-MMM")}"))
            {
                Directory.CreateDirectory($@"{fi.Directory?.ToString()}\Duplicates\{DateTime.Now.ToString("yyyy-MMM")}");
            }

            // A collision is logged and the copy gets a unique id after the stamp; the delete below
            // then runs.
            if (!System.IO.File.Exists($@"{fi.Directory?.ToString()}\Duplicates\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}"))
            {
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Duplicates\{DateTime.Now.ToString("yyyy-MMM")}\{strStampedFileName}");
            }
            else
            {
                Log.Write($"File [{Path.GetFileName(strStampedFileName)}] already exists in the Duplicates folder", System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                System.IO.File.Copy(fi.FullName, $@"{fi.Directory?.ToString()}\Duplicates\{DateTime.Now.ToString("yyyy-MMM")}\[{DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss")}] {Guid.NewGuid():N} - {fi.Name}");
            }

            if (System.IO.File.Exists(fi.FullName))
            {
                System.IO.File.Delete(fi.FullName);
            }
        }

        /// <summary>
        /// Move a directory.
        /// </summary>
        /// <param name="source">Source directory.</param>
        /// <param name="target">Target directory.</param>
        public static void MoveDirectory(string source, string target)
        {
            // Trailing backslashes and spaces are trimmed so that the source prefix matches the
            // directory paths returned by enumeration, and the target prefix joins cleanly.
            var s = source.TrimEnd('\\', ' ');
            var t = target.TrimEnd('\\', ' ');
            // Files are grouped by their own folder so each target folder is created once. Folders
            // that hold no files are not recreated, and they are removed along with the source.
            var files = Directory.EnumerateFiles(s, "*", SearchOption.AllDirectories)
                                .GroupBy(Path.GetDirectoryName);
            foreach (var folder in files)
            {
                // The source prefix is replaced by the target; for example, with s = C:\in and t =
                // D:\out, C:\in\a maps to D:\out\a.
                var targetFolder = folder.Key.Replace(s, t);
                Directory.CreateDirectory(targetFolder);
                foreach (var file in folder)
                {
                    var targetFile = Path.Combine(targetFolder, Path.GetFileName(file));
                    // An existing target file is deleted first because File.Move will not
                    // overwrite, so files in the target are replaced by those from the source.
                    if (System.IO.File.Exists(targetFile)) System.IO.File.Delete(targetFile);
                    System.IO.File.Move(file, targetFile);
                }
            }
            // The recursive delete removes the source tree, including any empty subfolders left
            // after the moves.
            Directory.Delete(source, true);
        }

        /// <summary>
        /// Read a single line from StreamReader.
        /// </summary>
        /// <param name="reader">StreamReader</param>
        /// <returns></returns>
        public static string LinePeek(this StreamReader reader)
        {
            // Returns the first unread line and then rewinds to the very start of the stream, not
            // to the previous position. The stream must therefore be seekable, and later reads
            // begin at the top again.
            string line = reader.ReadLine();
            // The reader buffers ahead of the line it returned. Without discarding that buffer,
            // the next read would continue from the old buffered data instead of the rewound
            // position.
            reader.DiscardBufferedData();
            reader.BaseStream.Seek(0, SeekOrigin.Begin);
            return line;
        }

        /// <summary>
        /// Compress a file to GZ
        /// </summary>
        /// <param name="inputFileName">File to compress</param>
        public static void CompressToGz(string inputFileName)
        {
            try
            {
                // The output is written beside the input as its full path plus ".gz", and
                // File.Create replaces any earlier archive of that name.
                FileInfo fi = new FileInfo(inputFileName);
                using (FileStream inFile = fi.OpenRead())
                {
                    // Hidden files and files whose extension is exactly ".gz" are skipped without
                    // any message, and the extension check is case-sensitive. The input is already
                    // open at this point, so a missing file throws here.
                    if (!((System.IO.File.GetAttributes(fi.FullName) & FileAttributes.Hidden) == FileAttributes.Hidden) & fi.Extension != ".gz")
                    {
                        using (FileStream outFile = System.IO.File.Create(fi.FullName + ".gz"))
                        {
                            using (GZipStream Compress = new GZipStream(outFile, CompressionMode.Compress))
                            {
                                inFile.CopyTo(Compress);
                                Log.Write($"Compressed {fi.Name} from {fi.Length.ToString()} to {outFile.Length.ToString()} bytes.", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message, System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                // Unlike DataTable2FlatFile, failures are logged and then rethrown, so callers must
                // handle them.
                throw;
            }
        }

        /// <summary>
        /// Compress a file to ZIP
        /// </summary>
        /// <param name="inputFileName">File to compress</param>
        /// <param name="outFileName">File name of compressed file.</param>
        public static void CompressToZip(string inputFileName, string outFileName)
        {
            try
            {
                // File.Create replaces any existing archive at outFileName, and the archive holds
                // this one file only.
                ZipOutputStream zipStream = new ZipOutputStream(System.IO.File.Create(outFileName));
                // Level 9 is the strongest deflate setting, trading speed for size. With a null
                // Password the entry is not encrypted.
                zipStream.SetLevel(9);
                zipStream.Password = null;

                FileInfo fi = new FileInfo(inputFileName);
                // Only the file name goes into the entry, with no folder part, and CleanName puts
                // it into the zip entry naming form.
                string filename = ZipEntry.CleanName(fi.Name);
                Log.Write($"Zipping File: {fi.Name}", System.Drawing.Color.Gray, MethodBase.GetCurrentMethod().Name);
                // The entry keeps the source's last-write time rather than the time it was zipped.
                ZipEntry entry = new ZipEntry(filename) { DateTime = fi.LastWriteTime };

                // Setup the entry data as required.
                zipStream.UseZip64 = UseZip64.Off;
                entry.Size = fi.Length;

                // Write the file to the Zip file.
                // Writes a local header then the file data, and writes the compressed result to the Zip file.
                zipStream.PutNextEntry(entry);

                // Stream the file in in 4K chunks.
                byte[] buffer = new byte[4096];

                // Using a fixed size buffer here makes no noticeable difference for output
                // but keeps a lid on memory usage.
                using (FileStream fs = System.IO.File.OpenRead(inputFileName))
                {
                    // Copies through the fixed 4 KB buffer, so memory use does not grow with the
                    // file size.
                    StreamUtils.Copy(fs, zipStream, buffer);
                }

                // CloseEntry finishes the compressed data for this entry before the archive is
                // closed.
                zipStream.CloseEntry();

                // Close is important to wrap things up and unlock the file.
                try
                {
                    // Dispose writes the zip's central directory and releases the output file. Any
                    // error it raises is ignored, so the success message follows in any case.
                    zipStream.Dispose();
                }
                catch { }
                Log.Write($"File Zipped Successfully to path: {outFileName}", System.Drawing.Color.Green, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message, System.Drawing.Color.Red, MethodBase.GetCurrentMethod().Name);
                // Errors before the close are logged and rethrown, the same as in CompressToGz.
                throw;
            }
        }

        /// <summary>
        /// Gets the directory parent.
        /// </summary>
        /// <param name="directory">The directory.</param>
        public static string ParentDirectory(string directory)
        {
            // Adding "../" and resolving with GetFullPath goes up one level; for example,
            // C:\data\in becomes C:\data\, and the trim below gives C:\data. A relative input is
            // resolved against the current working directory.
            string results = Path.GetFullPath(Path.Combine(directory, @"../"));
            // The trailing backslash is always removed, so for a drive root such as C:\ the result
            // is C: with no separator.
            if (results.EndsWith(@"\"))
            {
                results = results.Substring(0, results.Length - 1);
            }
            return results;
        }
    }
}
