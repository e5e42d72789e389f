/*
 * Collects the program's extension and static helpers. One group runs ReadByQuery, QueryFunction
 * or batched functions through an OnlineClient, pages through every result, and turns each
 * returned XML element into a typed object through ToXMLString and FromXMLString, or into a
 * DataTable row. The synchronous RunQueryGetAllResults wrappers block on those async runners.
 * Other groups handle XML serialization and paths, hashing, Base64 and symmetric encryption,
 * files, folders, SQL, HttpListener responses and WinForms controls updated from worker threads.
 * The Send methods share one static lock, and each ends in Write, which closes the output stream,
 * so headers are added before it.
 */
using Intacct.SDK;
using Intacct.SDK.Functions;
using Intacct.SDK.Functions.Common;
using Intacct.SDK.Functions.Common.NewQuery;
using Intacct.SDK.Xml;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using static RenmeRix.Extensions;

namespace RenmeRix
{
    public static partial class Extensions
    {

        /// <summary>
        /// Returns a new table with copies of the rows whose column equals value, on the source
        /// schema. A null table gives a fresh empty DataTable and a missing column gives an empty
        /// clone, so a table always comes back. Value must not be null because Replace is called on
        /// it.
        /// </summary>
        public static DataTable FilterByColumn(this DataTable dataTable, string columnName, string value)
        {
            if (dataTable == null || !dataTable.Columns.Contains(columnName))
                return dataTable?.Clone() ?? new DataTable();

            // Single quotes in the value are doubled so the filter keeps one literal: O'Neil
            // becomes Name = 'O''Neil'. The column name goes into the expression exactly as given.
            var rows = dataTable.Select($"{columnName} = '{value.Replace("'", "''")}'");

            if (rows.Length > 0)
            {
                // ImportRow copies each matched row, values and row state, into the clone, so
                // later edits to the result leave the source table untouched.
                DataTable filtered = dataTable.Clone();
                foreach (DataRow row in rows)
                    filtered.ImportRow(row);
                return filtered;
            }

            return dataTable.Clone(); // Return an empty DataTable with the same structure
        }

        /// <summary>
        /// Returns the amount to add to the total so its fractional part lands on a multiple of
        /// denominator; it does not return the rounded total. The whole-number part is never
        /// changed. A zero denominator returns 0 instead of dividing by zero.
        /// </summary>
        public static decimal CalculateEvoRounding(this decimal documentTotal, decimal denominator, int roundingOption)
        {
            if (denominator == 0)
                return 0;

            decimal integerPart = Math.Floor(documentTotal);
            decimal fractionPart = documentTotal - integerPart;
            // floorAdjusted and ceilAdjusted are the multiples of denominator at or below and at
            // or above the fraction. For 12.37 with 0.05 the fraction is 0.37 and 0.37 / 0.05 =
            // 7.4, so floorAdjusted = 0.35 and ceilAdjusted = 0.40.
            decimal floorAdjusted = Math.Floor(fractionPart / denominator) * denominator;
            decimal ceilAdjusted = Math.Ceiling(fractionPart / denominator) * denominator;

            // Determine rounding option
            switch (roundingOption)
            {
                // Option 1 always takes the lower multiple, so 12.37 gives 12 + 0.35 - 12.37 =
                // -0.02.
                case 1: // RoundingOptions.Down
                    ceilAdjusted = floorAdjusted;
                    break;
                // Option 2 drops to the lower multiple only while the fraction plus half a step is
                // still below the upper one. 0.37 + 0.025 = 0.395 < 0.40 gives -0.02. For 0.38,
                // 0.405 is not below 0.40, giving +0.02. The midpoint 0.375 reaches exactly 0.40
                // and so rounds up.
                case 2: // RoundingOptions.Nearest
                    if (fractionPart + denominator / new decimal(2) < ceilAdjusted)
                        ceilAdjusted = floorAdjusted;
                    break;
                // Keeping ceilAdjusted gives 12.40 - 12.37 = +0.03. A fraction already on a
                // multiple yields 0 under every option.
                default: // RoundingOptions.Up or any other value
                    break;
            }

            return integerPart + ceilAdjusted - documentTotal;
        }

        /// <summary>
        /// Returns the raw text between the first exact opening tag and the next closing tag, found
        /// by ordinal search. Null is returned for empty input, a missing closing tag, or a tag
        /// written with attributes, a namespace prefix or the self-closing form.
        /// "&lt;A&gt;&lt;DOCNO&gt;PO-1&lt;/DOCNO&gt;&lt;/A&gt;" with "DOCNO" yields "PO-1".
        /// Entities are not decoded and nested markup comes back as is.
        /// </summary>
        public static string ExtractXMLValue(string xmlText, string value)
        {
            if (string.IsNullOrEmpty(xmlText)) return null;

            string startTag = $"<{value}>";
            string endTag = $"</{value}>";
            int startIndex = xmlText.IndexOf(startTag, StringComparison.Ordinal);
            if (startIndex < 0) return null;
            // The closing-tag search starts after the opening tag, so a closing tag earlier in the
            // text is never paired with it.
            startIndex += startTag.Length;
            int endIndex = xmlText.IndexOf(endTag, startIndex, StringComparison.Ordinal);
            if (endIndex < 0) return null;
            return xmlText.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Replaces every character the platform reports as invalid in file names, then trims outer
        /// whitespace and trailing dots and spaces. "a/b. " becomes "a_b". Null or empty input
        /// returns an empty string, and input that trims down to nothing returns "untitled".
        /// </summary>
        public static string SanitizeFileName(
            this string input,
            string replacement = "_"
        )
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            // Remove invalid characters
            foreach (char c in Path.GetInvalidFileNameChars())
                input = input.Replace(c.ToString(), replacement);

            // Trim trailing dots and spaces (invalid in Windows)
            input = input.Trim().TrimEnd('.', ' ');

            // Optionally prevent names that are just whitespace
            if (string.IsNullOrWhiteSpace(input))
                input = "untitled";

            return input;
        }

        /// <summary>
        /// Executes the query, then requests further pages with ReadMore until none remain, turning
        /// each returned element into T. Only records from the first response are written to disk,
        /// and only there is a failed deserialization rethrown with its position; later pages skip
        /// both. The awaits use ConfigureAwait(false), so their continuations do not return to the
        /// caller's context.
        /// </summary>
        public static async Task<List<T>> RunQueryGetAllResultsAsync<T>(this ReadByQuery query, OnlineClient onlineClient)
        {
            OnlineResponse response = await onlineClient.Execute(query).ConfigureAwait(false);
            List<T> records = new List<T>();
            int recordCount = 0;
            // Only Results[0] of the response is read.
            foreach (System.Xml.Linq.XElement xElementItem in response.Results[0].Data)
            {
                // The element is serialized back to text once; both the file copies and the T
                // deserialization work from this string.
                string itemXml = xElementItem.ToXMLString();
                // A record with a DOCNO is saved as "Header <DOCNO>.xml" in a folder named after T
                // under the application base directory. A later record with the same DOCNO
                // overwrites that file.
                string docNo = ExtractXMLValue(itemXml, "DOCNO");
                if (!string.IsNullOrEmpty(docNo))
                {
                    Log.Write($"We got a DocNo: [{docNo}]", ConsoleColor.Gray);
                    docNo = docNo.SanitizeFileName("_");
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, typeof(T).Name.SanitizeFileName("_"));
                    Directory.CreateDirectory(folder);
                    string filePath = Path.Combine(folder, $"Header {docNo}.xml");
                    System.IO.File.WriteAllText(filePath, itemXml);
                    Log.Write($"Saved XML for to file: [{filePath}]", ConsoleColor.Gray);
                }
                // A record with a DOCHDRID is saved as "Lines <id>.xml" after "Purchase Order-" is
                // removed from the id. A record that has both values is written twice, once under
                // each name.
                docNo = ExtractXMLValue(itemXml, "DOCHDRID");
                if (!string.IsNullOrEmpty(docNo))
                {
                    Log.Write($"We got a DOCHDRID: [{docNo}]", ConsoleColor.Gray);
                    docNo = docNo.Replace("Purchase Order-", "");
                    docNo = docNo.SanitizeFileName("_");
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, typeof(T).Name.SanitizeFileName("_"));
                    Directory.CreateDirectory(folder);
                    string filePath = Path.Combine(folder, $"Lines {docNo}.xml");
                    System.IO.File.WriteAllText(filePath, itemXml);
                    Log.Write($"Saved XML for to file: [{filePath}]", ConsoleColor.Gray);
                }
                try
                {
                    // The counter rises before deserializing, so the message is 1-based. A failure
                    // on the third element reads "on record: 3 of: N", where N is the count
                    // reported for the first result.
                    recordCount += 1;
                    records.Add(itemXml.FromXMLString<T>());
                }
                catch (Exception ex)
                {
                    // XmlSerializer puts the underlying parse error in the InnerException, so that
                    // text is added to the message when present.
                    if (ex.InnerException != null)
                    {
                        throw new Exception($"{ex.Message} - {ex.InnerException.ToString()} on record: {recordCount} of: {response.Results[0].Count}");
                    }
                    else
                    {
                        throw new Exception($"{ex.Message} on record: {recordCount} of: {response.Results[0].Count}");
                    }
                }
            }
            // Each ReadMore uses the latest ResultId and returns a new remaining count; the loop
            // ends when it reaches zero. If nothing remains after the first response, no further
            // calls are made.
            var numRemaining = response.Results[0].NumRemaining;
            var resultId = response.Results[0].ResultId;
            while (numRemaining > 0)
            {
                OnlineResponse nextResponse = await onlineClient.Execute(new ReadMore() { ResultId = resultId }).ConfigureAwait(false);
                numRemaining = nextResponse.Results[0].NumRemaining;
                resultId = nextResponse.Results[0].ResultId;
                foreach (System.Xml.Linq.XElement xElementItem in nextResponse.Results[0].Data)
                {
                    records.Add(xElementItem.ToXMLString().FromXMLString<T>());
                }
            }
            return records;
        }

        /// <summary>
        /// Executes the query and appends one DataRow per returned element, including elements from
        /// every ReadMore page. When dt is null, string columns come from the first entry of
        /// query.Fields split on commas: "RECORDNO, NAME" gives RECORDNO and NAME. A supplied dt
        /// keeps its own columns and types, and new rows follow any it already holds.
        /// </summary>
        public static async Task<DataTable> RunQueryGetAllResultsAsyncAsDataTable(this ReadByQuery query,
            OnlineClient onlineClient, DataTable dt = null)
        {
            OnlineResponse response = await onlineClient.Execute(query).ConfigureAwait(false);
            string[] queryFields = query.Fields[0].Split(',');

            if (dt == null)
            {
                dt = new DataTable();
                foreach (string item in queryFields)
                {
                    dt.Columns.Add(item.Trim(), typeof(string));
                }
            }

            foreach (System.Xml.Linq.XElement result in response.Results[0].Data)
            {
                DataRow dr = dt.NewRow();
                // Every column must exist as a child element of each record, looked up by trimmed
                // name. Element returns null for a missing name, and reading Value then throws.
                foreach (DataColumn column in dt.Columns.Cast<DataColumn>().ToArray())
                {
                    // Only one type check can match a column. String values are copied as text;
                    // the other listed types go through Parse with the current culture, so an
                    // empty or malformed value throws FormatException. Columns of other types keep
                    // their default value.
                    if (column.DataType == typeof(string))
                    {
                        dr[column.ColumnName.Trim()] = result.Element(column.ColumnName.Trim()).Value;
                    }
                    if (column.DataType == typeof(DateTime))
                    {
                        dr[column.ColumnName.Trim()] = DateTime.Parse(result.Element(column.ColumnName.Trim()).Value);
                    }
                    if (column.DataType == typeof(double))
                    {
                        dr[column.ColumnName.Trim()] = double.Parse(result.Element(column.ColumnName.Trim()).Value);
                    }
                    if (column.DataType == typeof(int))
                    {
                        dr[column.ColumnName.Trim()] = int.Parse(result.Element(column.ColumnName.Trim()).Value);
                    }
                    if (column.DataType == typeof(bool))
                    {
                        dr[column.ColumnName.Trim()] = bool.Parse(result.Element(column.ColumnName.Trim()).Value);
                    }
                    if (column.DataType == typeof(decimal))
                    {
                        dr[column.ColumnName.Trim()] = decimal.Parse(result.Element(column.ColumnName.Trim()).Value);
                    }
                }
                dt.Rows.Add(dr);
            }
            // Later pages are converted column by column exactly like the first one.
            var numRemaining = response.Results[0].NumRemaining;
            var resultId = response.Results[0].ResultId;
            while (numRemaining > 0)
            {
                OnlineResponse nextResponse = await onlineClient.Execute(new ReadMore() { ResultId = resultId }).ConfigureAwait(false);
                numRemaining = nextResponse.Results[0].NumRemaining;
                resultId = nextResponse.Results[0].ResultId;
                foreach (System.Xml.Linq.XElement result in nextResponse.Results[0].Data)
                {
                    DataRow dr = dt.NewRow();
                    foreach (DataColumn column in dt.Columns.Cast<DataColumn>().ToArray())
                    {
                        if (column.DataType == typeof(string))
                        {
                            dr[column.ColumnName.Trim()] = result.Element(column.ColumnName.Trim()).Value;
                        }
                        if (column.DataType == typeof(DateTime))
                        {
                            dr[column.ColumnName.Trim()] = DateTime.Parse(result.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(double))
                        {
                            dr[column.ColumnName.Trim()] = double.Parse(result.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(int))
                        {
                            dr[column.ColumnName.Trim()] = int.Parse(result.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(bool))
                        {
                            dr[column.ColumnName.Trim()] = bool.Parse(result.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(decimal))
                        {
                            dr[column.ColumnName.Trim()] = decimal.Parse(result.Element(column.ColumnName.Trim()).Value);
                        }
                    }
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }


        /// <summary>
        /// Sends all functions in one batch request and gathers every result into one table, paging
        /// each result with ReadMore. When dt is null its columns come from the first function's
        /// Fields. Every returned element must carry those columns, or the row conversion throws.
        /// </summary>
        public static async Task<DataTable> RunQueryGetAllResultsAsyncAsDataTable(this List<IFunction> queryList,
            OnlineClient onlineClient, DataTable dt = null)
        {

            // The cast throws InvalidCastException unless the first function is a ReadByQuery. The
            // columns are built before anything is sent.
            string[] queryFields = ((ReadByQuery)queryList[0]).Fields[0].Split(',');

            if (dt == null)
            {
                dt = new DataTable();
                foreach (string item in queryFields)
                {
                    dt.Columns.Add(item.Trim(), typeof(string));
                }
            }

            OnlineResponse response = await onlineClient.ExecuteBatch(queryList).ConfigureAwait(false);

            for (int i = 0; i < response.Results.Count; i++)
            {
                Intacct.SDK.Xml.Response.Result result = response.Results[i];

                // The early return fires only when the batch has exactly one result and it is
                // empty. With several results, an empty one adds no rows and the loop goes on.
                if (result.Data.Count == 0 && response.Results.Count == 1)
                {
                    Log.Write($"No records returned from query [{i + 1}/{response.Results.Count}]", ConsoleColor.Gray);
                    return dt;
                }

                foreach (System.Xml.Linq.XElement xelement in result.Data)
                {
                    DataRow dr = dt.NewRow();
                    foreach (DataColumn column in dt.Columns.Cast<DataColumn>().ToArray())
                    {
                        if (column.DataType == typeof(string))
                        {
                            dr[column.ColumnName.Trim()] = xelement.Element(column.ColumnName.Trim()).Value;
                        }
                        if (column.DataType == typeof(DateTime))
                        {
                            dr[column.ColumnName.Trim()] = DateTime.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(double))
                        {
                            dr[column.ColumnName.Trim()] = double.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(int))
                        {
                            dr[column.ColumnName.Trim()] = int.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(bool))
                        {
                            dr[column.ColumnName.Trim()] = bool.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                        }
                        if (column.DataType == typeof(decimal))
                        {
                            dr[column.ColumnName.Trim()] = decimal.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                        }
                    }
                    dt.Rows.Add(dr);
                }

                // Each result carries its own ResultId, so one result is paged to the end before
                // the next starts. Rows land in the table in batch order.
                var numRemaining = result.NumRemaining;
                var resultId = result.ResultId;
                while (numRemaining > 0)
                {
                    OnlineResponse nextResponse = await onlineClient.Execute(new ReadMore() { ResultId = resultId }).ConfigureAwait(false);
                    numRemaining = nextResponse.Results[0].NumRemaining;
                    resultId = nextResponse.Results[0].ResultId;
                    foreach (System.Xml.Linq.XElement xelement in nextResponse.Results[0].Data)
                    {
                        DataRow dr = dt.NewRow();
                        foreach (DataColumn column in dt.Columns.Cast<DataColumn>().ToArray())
                        {
                            if (column.DataType == typeof(string))
                            {
                                dr[column.ColumnName.Trim()] = xelement.Element(column.ColumnName.Trim()).Value;
                            }
                            if (column.DataType == typeof(DateTime))
                            {
                                dr[column.ColumnName.Trim()] = DateTime.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                            }
                            if (column.DataType == typeof(double))
                            {
                                dr[column.ColumnName.Trim()] = double.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                            }
                            if (column.DataType == typeof(int))
                            {
                                dr[column.ColumnName.Trim()] = int.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                            }
                            if (column.DataType == typeof(bool))
                            {
                                dr[column.ColumnName.Trim()] = bool.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                            }
                            if (column.DataType == typeof(decimal))
                            {
                                dr[column.ColumnName.Trim()] = decimal.Parse(xelement.Element(column.ColumnName.Trim()).Value);
                            }
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Pages by offset rather than ReadMore: the same query is run again with Offset = PageSize
        /// × page number until NumRemaining is zero. With PageSize 100 the second call uses offset
        /// 100 and the third uses 200. The query object keeps the last offset it was given after
        /// the method returns.
        /// </summary>
        public static async Task<List<T>> RunQueryGetAllResultsAsync<T>(this QueryFunction query, OnlineClient onlineClient)
        {
            OnlineResponse response = await onlineClient.Execute(query).ConfigureAwait(false);
            List<T> records = new List<T>();
            foreach (System.Xml.Linq.XElement xElementItem in response.Results[0].Data)
            {
                records.Add(xElementItem.ToXMLString().FromXMLString<T>());
            }
            var numRemaining = response.Results[0].NumRemaining;
            int count = 1;
            while (numRemaining > 0)
            {
                query.Offset = query.PageSize * count;
                OnlineResponse nextResponse = await onlineClient.Execute(query).ConfigureAwait(false);
                numRemaining = nextResponse.Results[0].NumRemaining;
                foreach (System.Xml.Linq.XElement xElementItem in nextResponse.Results[0].Data)
                {
                    records.Add(xElementItem.ToXMLString().FromXMLString<T>());
                }
                count++;
            }
            return records;
        }

        /// <summary>
        /// Blocks on the async runner. Wait wraps failures in AggregateException, so the inner
        /// exception is taken out and rethrown as a new Exception holding its full text, including
        /// the record-position message.
        /// </summary>
        public static List<T> RunQueryGetAllResults<T>(this ReadByQuery query, OnlineClient onlineClient)
        {
            try
            {
                Task<List<T>> task = query.RunQueryGetAllResultsAsync<T>(onlineClient);
                task.Wait();
                return task.Result;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.InnerException.ToString());
            }
        }

        /// <summary>
        /// Blocking wrapper for the DataTable runner. Failures arrive as the AggregateException
        /// thrown by Wait.
        /// </summary>
        public static DataTable RunQueryGetAllResults(this ReadByQuery query, OnlineClient onlineClient, DataTable dt = null)
        {
            Task<DataTable> task = query.RunQueryGetAllResultsAsyncAsDataTable(onlineClient, dt);
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Blocking wrapper for the batch runner. dt is passed through, so rows can be appended to
        /// an existing table.
        /// </summary>
        public static DataTable RunQueryGetAllResults(this List<IFunction> queryList, OnlineClient onlineClient, DataTable dt = null)
        {
            Task<DataTable> task = queryList.RunQueryGetAllResultsAsyncAsDataTable(onlineClient, dt);
            task.Wait();
            return task.Result;
        }

        //Before or At
        public static bool IsBeforeOrAt(this DateTime input, DateTime date)
        {
            return input <= date;
        }
        //After Or At
        public static bool IsAfterOrAt(this DateTime input, DateTime date)
        {
            return input >= date;
        }
        //Between Inclusive
        public static bool IsBetween(
            this DateTime input,
            DateTime startDate,
            DateTime endDate)
        {
            // Comparison uses ticks only and ignores DateTimeKind, so a UTC value and a local
            // value with the same clock reading count as equal.
            return (input >= startDate && input <= endDate);
        }

        /// <summary>
        /// Moves back to day 1 of the same month and keeps the time of day. On day 17, AddDays(-17
        /// + 1) steps back 16 days.
        /// </summary>
        public static DateTime GetFirstDayOfMonth(this DateTime dtInput)
        {
            DateTime dtStart = dtInput;
            dtStart = dtStart.AddDays(-(dtStart.Day) + 1);
            return dtStart;
        }

        /// <summary>
        /// Goes to day 1, adds a month, then steps back one day, which lands on the last day
        /// whatever the month's length, with the time kept. Starting from day 1 avoids AddMonths
        /// clamping: day 31 plus a month in a 30-day month would become day 30.
        /// </summary>
        public static DateTime GetLastDayOfMonth(this DateTime dtInput)
        {
            DateTime dtLastDay = dtInput.GetFirstDayOfMonth();
            dtLastDay = dtLastDay.AddMonths(1);
            dtLastDay = dtLastDay.AddDays(-1);
            return dtLastDay;
        }

        /// <summary>
        /// Writes the string into a MemoryStream and rewinds it so reading starts at the first
        /// byte. The writer is flushed but not disposed, because disposing it would close the
        /// stream. The caller owns the returned stream. StreamWriter's default here is UTF-8
        /// without a byte order mark.
        /// </summary>
        public static Stream ToStream(this string stringValue)
        {
            Stream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(stringValue);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Same as FromXMLString but limited to reference types.
        /// </summary>
        public static T ParseXML<T>(this string xmlString) where T : class
        {
            return FromXMLString<T>(xmlString);
        }

        /// <summary>
        /// Surrounding whitespace is trimmed before Json.NET reads the text; null input throws from
        /// Trim.
        /// </summary>
        public static T ParseJSON<T>(this string jsonString) where T : class
        {
            return JsonConvert.DeserializeObject<T>(jsonString.Trim());
        }

        /*
            Sure, there's always value.Value if you want that. As for the value, it looked like the xml element had mixed contents and LastOrDefault didn't cut it for me, because it just got up to the element in question. I then went with taking the last text node.
        */
        public static string InnerValue(this XElement element)
        {
            // XCData derives from XText, so CDATA sections count too. For <a>x<b/>y</a> the result
            // is "y". Text inside child elements is ignored, and an element with no direct text
            // gives an empty string.
            var textNode = element.Nodes().OfType<XText>().LastOrDefault();
            return textNode == null ? String.Empty : textNode.Value;
        }

        /// <summary>
        /// Compares the name paths of the two elements' parents, matching by names rather than node
        /// identity. Both elements need a parent, or GetPathToRoot throws ArgumentNullException.
        /// </summary>
        public static bool IsChildOfParent(this XElement element, XElement parent)
        {
            string pathToRoot = GetPathToRoot(element.Parent); //GetPathToRoot does array in reverse
            string parentPathToRoot = GetPathToRoot(parent.Parent);

            return pathToRoot.Contains(parentPathToRoot);
        }

        /// <summary>
        /// True when the parent's name path occurs inside the element's own path. An element
        /// therefore counts as a child of itself, and any element with the same names along its
        /// path also matches.
        /// </summary>
        public static bool IsChildOf(this XElement element, XElement parent)
        {
            string pathToRoot = GetPathToRoot(element); //GetPathToRoot does array in reverse
            string parentPathToRoot = GetPathToRoot(parent);

            return pathToRoot.Contains(parentPathToRoot);
        }

        /// <summary>
        /// Joins local names from the root down with "-&gt;": a Line in an Order in Orders gives
        /// "Orders-&gt;Order-&gt;Line". Namespaces and sibling positions are not recorded.
        /// </summary>
        public static string GetPathToRoot(this XElement element)
        {
            //Not working on some xml because of duplicate name siblings

            if (element == null)
                throw new ArgumentNullException("element");

            // To calculate the XPath to the element, we basically start at the element,
            // and work our way backwards to the root calculating the relative xpaths. Finally
            // we just reverse the list and join them together.

            Func<XElement, string> relativeXPath = e =>
            {
                string name = e.Name.LocalName;                 // Get the name of the element.
                // Only the root has no parent, so its segment alone has no arrow and the path
                // never starts with one.
                string path = (e.Parent == null ? "" : "->") + name;

                return path;
            };

            // Get the string representations, and join them all together.
            return String.Concat(
                element.Ancestors().Select(e => relativeXPath(e)).Reverse().ToArray())
                + relativeXPath(element);
        }

        /// <summary>
        /// Builds an XPath-style path with 1-based positions among same-named siblings. The second
        /// Order's first Line under root Orders gives "/Orders/Order[2]/Line[1]". Only local names
        /// are used, so no namespace prefixes appear.
        /// </summary>
        public static string GetXPathToRoot(this XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            // To calculate the XPath to the element, we basically start at the element,
            // and work our way backwards to the root calculating the relative xpaths. Finally
            // we just reverse the list and join them together.

            Func<XElement, string> relativeXPath = e =>
            {
                int index = e.IndexPosition();                  // Get the index position of this element.
                string name = e.Name.LocalName;                 // Get the name of the element.

                return index == -1
                    ? "/" + name                              // If index == -1, we're at the root.
                    : String.Format("/{0}[{1}]", name, index); // Otherwise, we need to include the element index.
            };

            // Get the string representations, and join them all together.
            return String.Concat(
                element.Ancestors().Select(e => relativeXPath(e)).Reverse().ToArray())
                + relativeXPath(element);
        }

        /// <summary>
        /// Gives the element's 1-based position among siblings with the same name, as XPath numbers
        /// them; siblings with other names do not count. The root returns -1, which GetXPathToRoot
        /// uses to write its segment without brackets.
        /// </summary>
        public static int IndexPosition(this System.Xml.Linq.XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Parent == null)
                return -1;

            int i = 1; // Indexes for nodes start at 1, not 0

            // Siblings are compared by reference, so an element identical in content to an earlier
            // sibling still gets its own position. Ending the loop without a match means the
            // element is no longer under that parent.
            foreach (var sibling in element.Parent.Elements(element.Name))
            {
                if (sibling == element)
                    return i;

                i++;
            }

            throw new InvalidOperationException("element has been removed from its parent.");
        }


        /// <summary>
        /// Creates an XmlSerializer for T on each call. The root element must be the one
        /// XmlSerializer maps to T, or Deserialize throws InvalidOperationException with the cause
        /// inside.
        /// </summary>
        public static T FromXMLString<T>(this string inputXML)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (StringReader stringReader = new StringReader(inputXML))
            {
                return (T)xmlSerializer.Deserialize(stringReader);
            }
        }

        /// <summary>
        /// Output is lowercase hex without separators: BitConverter gives "AB-01" for bytes 0xAB,
        /// 0x01, which becomes "ab01". SHA-512 gives 128 characters, SHA-1 gives 40 and SHA-256
        /// gives 64.
        /// </summary>
        public static string SHA512Hash(this byte[] bytes)
        {
            using (SHA512CryptoServiceProvider sha512CryptoServiceProvider = new SHA512CryptoServiceProvider())
            {
                return BitConverter.ToString(sha512CryptoServiceProvider.ComputeHash(bytes)).Replace("-", "").ToLower();
            }
        }

        public static string SHA1Hash(this byte[] bytes)
        {
            using (SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider())
            {
                return BitConverter.ToString(sha1CryptoServiceProvider.ComputeHash(bytes)).Replace("-", "").ToLower();
            }
        }

        public static string SHA256Hash(this byte[] bytes)
        {
            using (SHA256CryptoServiceProvider sha256CryptoServiceProvider = new SHA256CryptoServiceProvider())
            {
                return BitConverter.ToString(sha256CryptoServiceProvider.ComputeHash(bytes)).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of value. It is a plain static method, not an extension.
        /// </summary>
        public static string SHA256Hash(string value)
        {
            using (SHA256CryptoServiceProvider sha256CryptoServiceProvider = new SHA256CryptoServiceProvider())
            {
                return BitConverter.ToString(sha256CryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// "hi" becomes UTF-8 bytes 0x68 0x69 and encodes to "aGk="; Base64DecodeUTF8 reverses
        /// this.
        /// </summary>
        public static string Base64EncodeUTF8(this string plainText)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }


        /// <summary>
        /// Text that is not valid Base64 throws FormatException. Bytes that are not valid UTF-8
        /// decode to replacement characters.
        /// </summary>
        public static string Base64DecodeUTF8(this string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Deletes files matching each pattern whose last write is more than days days old. It
        /// returns false only when listing itself throws, for example when the directory is
        /// missing. A file that cannot be deleted is skipped silently: it counts toward fileCount
        /// but not fileDeletedCount, which the summary reports as "deleted X of Y".
        /// </summary>
        public static bool DeleteFilesInFolderOlderThan(this DirectoryInfo directory, int days, string[] extensionPatterns, bool logDeletions, System.IO.SearchOption searchOption = System.IO.SearchOption.TopDirectoryOnly)
        {
            var now = System.DateTime.Now;
            int fileDeletedCount = 0;
            int fileCount = 0;

            if (logDeletions)
            {
                Log.Write($"Deleting files in directory: [{directory.FullName}] older than [{days}] days");
            }

            try
            {
                foreach (var pattern in extensionPatterns)
                {
                    if (logDeletions)
                    {
                        Log.Write($"Processing deletion of files with pattern " + pattern);
                    }

                    // Files are listed again for each pattern, so overlapping patterns never retry
                    // a file an earlier pattern already removed.
                    foreach (var file in directory.GetFiles(pattern, searchOption))
                    {
                        var age = now - file.LastWriteTime;
                        // The test is strict and fractional: with days = 30, a file 30.5 days old
                        // is deleted and one exactly 30 days old is kept. Both times are local.
                        if (age.TotalDays > days)
                        {
                            fileCount += 1;
                            try
                            {
                                file.Delete();

                                if (logDeletions)
                                {
                                    Log.Write($"Deleted file: {file.Name} as it is {age.TotalDays:#0.00} days old");
                                }

                                fileDeletedCount += 1;
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (logDeletions)
                {
                    Log.Write($"Successfully deleted {fileDeletedCount} of {fileCount} files");
                }
                return true;
            }
            catch (Exception ex)
            {
                if (logDeletions)
                {
                    Log.Write("Failed to delete all files, error: " + ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Removes empty folders bottom-up, children before the parent. A folder whose empty
        /// children were all removed is itself empty when checked, so a whole tree of empty folders
        /// collapses in one call. The starting directory is removed too when it ends up empty and
        /// is not excluded.
        /// </summary>
        public static bool DeleteEmptyDirectories(this DirectoryInfo directory, string[] excludeDirectoriesNamed = null)
        {
            try
            {
                try
                {
                    foreach (var subdirectory in directory.EnumerateDirectories())
                    {
                        // The recursive result is ignored, so a failure lower down leaves this
                        // level's return value unchanged.
                        DeleteEmptyDirectories(subdirectory, excludeDirectoriesNamed);
                    }

                    if (!Directory.EnumerateFileSystemEntries(directory.FullName).Any())
                    {
                        // Exclusion uses the exact, case-sensitive folder name and only spares
                        // that folder; its subfolders have already been processed.
                        if (excludeDirectoriesNamed != null && excludeDirectoriesNamed.Contains(directory.Name))
                        {
                            return true;
                        }

                        try
                        {
                            directory.Delete();
                            Log.Write($"Deleted directory: {directory.Name} as it contains no files");
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                        catch (DirectoryNotFoundException)
                        {
                        }
                    }

                }
                catch (UnauthorizedAccessException)
                {
                }
                // Access errors while listing are swallowed and still lead here, giving true. Any
                // other exception reaches the outer catch and gives false.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies rows into schema clones of batchSize rows each, named Table_1, Table_2 and so on;
        /// the last one holds the remainder. Five rows with batchSize 2 give two tables of two and
        /// Table_3 with one. An empty source gives an empty list. A batchSize of zero or less never
        /// equals the counter, so all rows go into Table_1.
        /// </summary>
        public static List<DataTable> SplitIntoBatches(this DataTable originalTable, int batchSize)
        {
            var batches = new List<DataTable>();
            int recordCount = 0;
            int tableNumber = 1;

            DataTable currentBatch = originalTable.Clone();
            currentBatch.TableName = "Table_" + tableNumber.ToString();
            currentBatch.Clear();

            foreach (DataRow row in originalTable.Rows)
            {
                DataRow newRow = currentBatch.NewRow();
                // A DataRow cannot belong to two tables, so the values are copied through
                // ItemArray into a row created by the batch table.
                newRow.ItemArray = row.ItemArray;
                currentBatch.Rows.Add(newRow);
                recordCount++;

                if (recordCount == batchSize)
                {
                    batches.Add(currentBatch);
                    tableNumber++;
                    currentBatch = originalTable.Clone();
                    currentBatch.TableName = "Table_" + tableNumber.ToString();
                    currentBatch.Clear(); // Remove content
                    recordCount = 0;
                }
            }

            // Add remaining rows
            if (currentBatch.Rows.Count > 0)
            {
                batches.Add(currentBatch);
                tableNumber++;
                currentBatch = originalTable.Clone();
                currentBatch.TableName = "Table_" + tableNumber.ToString();
                currentBatch.Clear();
            }

            return batches;
        }

        #region
        /// <summary>
        /// Sends the text as ASCII with status 200, so characters outside ASCII are written as "?".
        /// The output stream is closed afterward, so headers must already be set and nothing more
        /// can be written.
        /// </summary>
        public static void Write(this HttpListenerContext context, string html)
        {
            var buffer = Encoding.ASCII.GetBytes(html);
            context.Response.StatusCode = 200;
            context.Response.OutputStream.Write(buffer, 0, buffer.Length);
            context.Response.OutputStream.Flush();
            context.Response.OutputStream.Close();
        }

        /// <summary>
        /// One lock shared by every Send method, so no two responses are written through them at
        /// the same time, even on different contexts.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Copies from the stream's current position to its end.
        /// </summary>
        private static byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static byte[] RawBody(this HttpListenerContext context)
        {
            return ReadFully(context.Request.InputStream);
        }

        /// <summary>
        /// Headers are added before Write because Write closes the stream. The CORS header allows
        /// any origin.
        /// </summary>
        public static void SendHTMLResponse(this HttpListenerContext context, string html)
        {
            lock (locker)
            {
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Content-Type", "text/html");
                context.Response.AddHeader("Accept", "application/html");
                context.Write(html);
            }
        }

        public static void SendJSONResponse(this HttpListenerContext context, object json)
        {
            lock (locker)
            {
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Content-Type", "application/json");
                context.Response.AddHeader("Accept", "application/json");
                context.Write(JsonConvert.SerializeObject(json));
            }
        }

        /// <summary>
        /// The JSON text passes through Encrypt, so the body is a Base64 string. The receiver needs
        /// the same secret key and Decrypt to read it.
        /// </summary>
        public static void SendEncryptedJSONResponse(this HttpListenerContext context, object json, string secretKey)
        {
            lock (locker)
            {
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Content-Type", "application/json");
                context.Response.AddHeader("Accept", "application/json");

                string response = JsonConvert.SerializeObject(json);
                context.Write(response.Encrypt(secretKey));
            }
        }

        /// <summary>
        /// Returns the bytes before the first separator, or the whole body when the separator never
        /// occurs.
        /// </summary>
        public static byte[] GetFirstLine(this byte[] body, byte[] lineSeparator)
        {
            return body.Split(lineSeparator, false)[0];
        }

        /// <summary>
        /// Splits at every occurrence of the byte separator, or only at the first when
        /// separateByFirst is true. "a\r\nb\r\nc" on "\r\n" gives "a", "b", "c"; with
        /// separateByFirst it gives "a" and "b\r\nc". A separator at the very end leaves a trailing
        /// empty array. A source without the separator comes back as a single copy.
        /// </summary>
        public static byte[][] Split(this byte[] source, byte[] separator, bool separateByFirst = false)
        {
            var result = new List<byte[]>();

            var startIndex = 0;
            byte[] temparray;
            for (var i = 0; i < source.Length; ++i)
            {
                if (Equals(source, separator, i))
                {
                    temparray = new byte[i - startIndex];
                    Array.Copy(source, startIndex, temparray, 0, temparray.Length);
                    result.Add(temparray);

                    startIndex = i + separator.Length;
                    // Skips past the match, with the loop's ++i taking the final step. i lands on
                    // the byte right after the separator, so overlapping matches are not counted.
                    i += separator.Length - 1;
                    if (separateByFirst) break;
                }
            }

            // The bytes after the last separator, possibly none, are always added as the final
            // piece.
            temparray = new byte[source.Length - startIndex];
            Array.Copy(source, startIndex, temparray, 0, temparray.Length);
            result.Add(temparray);

            return result.ToArray();
        }

        /// <summary>
        /// Tells whether separator occurs at index. The bounds test stops a partial match near the
        /// end from reading past the source. This three-argument overload does not collide with the
        /// two-argument object.Equals.
        /// </summary>
        private static bool Equals(byte[] source, byte[] separator, int index)
        {
            for (var i = 0; i < separator.Length; ++i)
                if (index + i >= source.Length || source[index + i] != separator[i])
                    return false;
            return true;
        }
        #endregion

        /// <summary>
        /// Takes up to maxLength leading characters and then trims, so the result can be shorter:
        /// "Hello World".Left(6) gives "Hello ", trimmed to "Hello". A negative length counts as
        /// its absolute value. Null or empty input returns "". int.MinValue makes Math.Abs throw
        /// OverflowException.
        /// </summary>
        public static string Left(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return "";
            maxLength = Math.Abs(maxLength);

            return (value.Length <= maxLength
                ? value
                : value.Substring(0, maxLength)).Trim();
        }

        /// <summary>
        /// "Hello World".Right(5) gives "World". The sign, trimming and empty-input rules match
        /// Left.
        /// </summary>
        public static string Right(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return "";
            maxLength = Math.Abs(maxLength);

            return (value.Length <= maxLength
                ? value
                : value.Substring(value.Length - maxLength, maxLength)).Trim();
        }

        /// <summary>
        /// Removes empty and whitespace-only lines and ends every kept line, the last included,
        /// with Environment.NewLine; kept lines keep their indentation. Carriage returns are
        /// removed first, so CRLF and LF input split alike: "a\r\n\r\n b" becomes "a", newline, "
        /// b", newline. Null input throws.
        /// </summary>
        public static string RemoveBlankLines(this string value)
        {
            var result = "";
            value = value.Replace("\r", "");
            var items = value.Split('\n');

            foreach (var item in items)
            {
                if (item.Trim() != string.Empty)
                {
                    result += item + Environment.NewLine;
                }
            }

            return result;
        }

        /// <summary>
        /// Applies en-US casing rules without user overrides. Words in all capitals are left
        /// unchanged, so "hello WORLD" becomes "Hello WORLD".
        /// </summary>
        public static string ToTitleCase(this string value)
        {
            var culture = new CultureInfo("en-US", false).TextInfo;
            return culture.ToTitleCase(value);
        }

        #region Threadsafe events
        /// <summary>
        /// Off the UI thread, the method calls itself again on the control's thread through Invoke,
        /// which waits for that call to finish. On the UI thread it sets Enabled, repaints and
        /// processes pending messages. Every exception is swallowed, including one from a disposed
        /// control.
        /// </summary>
        public static void EnableThreadSafe(this Control control, bool enable = true)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    var d = new EnableThreadSafeCallback(EnableThreadSafe);
                    control.Invoke(d, new object[] { control, enable });
                }
                else
                {
                    control.Enabled = enable;
                    control.Refresh();
                    Application.DoEvents();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Delegate with the same parameters as EnableThreadSafe, so Invoke can pass control and
        /// enable as an object array.
        /// </summary>
        private delegate void EnableThreadSafeCallback(Control control, bool enable = true);

        /// <summary>
        /// Same Invoke pattern, advancing the bar by its Step.
        /// </summary>
        public static void PerformStepThreadSafe(this ProgressBar prg)
        {
            try
            {
                if (prg.InvokeRequired)
                {
                    var d = new PerformStepThreadSafeCallback(PerformStepThreadSafe);
                    prg.Invoke(d, new object[] { prg });
                }
                else
                {
                    prg.PerformStep();
                    prg.Refresh();
                    Application.DoEvents();
                }
            }
            catch
            { }
        }

        private delegate void PerformStepThreadSafeCallback(ProgressBar prg);

        /// <summary>
        /// Minimum, Maximum and Step are set before Value, because Value must lie inside the range.
        /// An out-of-range value throws in the setter and the catch swallows it, leaving the new
        /// range in place with the old value.
        /// </summary>
        public static void UpdateProgressBarThreadSafe(this ProgressBar prg, int value, int min = 1, int max = 100, int step = 1)
        {
            try
            {
                if (prg.InvokeRequired)
                {
                    var d = new UpdateProgressBarThreadSafeCallback(UpdateProgressBarThreadSafe);
                    prg.Invoke(d, new object[] { prg, value, min, max, step });
                }
                else
                {
                    prg.Minimum = min;
                    prg.Maximum = max;
                    prg.Step = step;
                    prg.Value = value;
                    prg.Refresh();
                    Application.DoEvents();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Invoke always passes all five arguments, so this delegate's default values never apply.
        /// </summary>
        private delegate void UpdateProgressBarThreadSafeCallback(ProgressBar prg, int value, int min = 1, int max = 100, int step = 1);

        /// <summary>
        /// Packs space-separated words into lines of at most numberOfCharacters, cutting any longer
        /// word with Left. For "the quick brown fox" and 10: "the" opens a line and "quick" joins
        /// it (3 + 1 + 5 = 9). "brown" would reach 15 and opens a new line, where "fox" fits,
        /// giving "the quick" and "brown fox".
        /// </summary>
        public static List<string> SplitStringOnWholeWords(this string input, int numberOfCharacters)
        {
            var words = input.Split(' ');
            var buffer = new List<string>();

            foreach (var word in words)
            {
                var safeWord = word;

                if (safeWord.Length > numberOfCharacters)
                {
                    safeWord = safeWord.Left(numberOfCharacters);
                }

                // The + 1 counts the joining space. Consecutive spaces produce empty words, which
                // add an extra space to the current line whenever it fits.
                if (buffer.Count > 0 && safeWord.Length + buffer[buffer.Count - 1].Length + 1 <= numberOfCharacters)
                {
                    buffer[buffer.Count - 1] += " " + safeWord;
                }
                else
                {
                    buffer.Add(safeWord);
                }
            }

            return buffer;
        }

        /// <summary>
        /// Same Invoke pattern for Text. BackColor changes only when a color is given; otherwise
        /// the current color stays.
        /// </summary>
        public static void UpdateTextThreadSafe(this Control txt, string text, Color? bgColor = null)
        {
            try
            {
                if (txt.InvokeRequired)
                {
                    var d = new UpdateTextThreadSafeCallback(UpdateTextThreadSafe);
                    txt.Invoke(d, new object[] { txt, text, bgColor });
                }
                else
                {
                    txt.Text = text;

                    if (bgColor != null)
                    {
                        txt.BackColor = (Color)bgColor;
                    }
                }
            }
            catch
            { }
        }

        private delegate void UpdateTextThreadSafeCallback(Control txt, string text, Color? bgColor);
        #endregion

        /// <summary>
        /// Same Invoke pattern but without a catch, so an error from setting DocumentText reaches
        /// the caller.
        /// </summary>
        public static void UpdateDocumentTextThreadSafe(this WebBrowser web, string text)
        {
            if (web.InvokeRequired)
            {
                var d = new UpdateDocumentTextThreadSafeCallback(UpdateDocumentTextThreadSafe);
                web.Invoke(d, new object[] { web, text });
            }
            else
            {
                web.DocumentText = text;
            }
        }

        private delegate void UpdateDocumentTextThreadSafeCallback(WebBrowser web, string text);

        /// <summary>
        /// Needs a connection that is already open and throws otherwise. The command runs in its
        /// own transaction: if it throws, Commit is skipped and disposing the transaction rolls the
        /// work back.
        /// </summary>
        public static void ExecuteNonQuery(this SqlConnection sqlConnection, string sqlCommand)
        {
            if (sqlConnection.State == ConnectionState.Open)
            {
                using (SqlTransaction transaction = sqlConnection.BeginTransaction())
                using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection, transaction))
                {
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
            else
            {
                throw new Exception("Please ensure the database connection to 'sqlConnection' is open");
            }
        }

        /// <summary>
        /// Fills a new table from the command and leaves the connection open. A closed connection
        /// throws instead of being opened.
        /// </summary>
        public static DataTable ExecuteCommandDatatable(this SqlConnection sqlConnection, string sqlCommand)
        {
            DataTable ds = new DataTable();
            if (sqlConnection.State == ConnectionState.Open)
            {
                SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
                new SqlDataAdapter(command).Fill(ds);
                return ds;
            }
            else
            {
                throw new Exception("Please ensure the database connection to 'sqlConnection' is open");
            }
        }

        /// <summary>
        /// Serializes obj to StartupPath\subfolder\&lt;today as yyyy-MM-dd&gt;\&lt;new
        /// GUID&gt;.xml, creating the folders as needed, and returns only the file name. The log
        /// line names subfolder and file without the date folder. callingMethod is filled in with
        /// the caller's member name for the log.
        /// </summary>
        public static string SaveAsXML<T>(this T obj, string subfolder, [CallerMemberName] string callingMethod = "")
        {
            Log.Write("Saving input as XML...", callingMethod, "");
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            string startupPath = Application.StartupPath;
            string date = System.DateTime.Now.ToString("yyyy-MM-dd");
            Directory.CreateDirectory(startupPath + "\\" + subfolder);
            Directory.CreateDirectory(startupPath + "\\" + subfolder + "\\" + date);
            string fileName = Guid.NewGuid().ToString() + ".xml";

            using (TextWriter writer = new StreamWriter(startupPath + "\\" + subfolder + "\\" + date + "\\" + fileName, false))
            {
                xmlSerializer.Serialize(writer, obj);
                writer.Close();
            }

            Log.Write("Saved as: " + subfolder + "/" + fileName, callingMethod, "");
            return fileName;
        }

        /// <summary>
        /// Removes one occurrence per recursive call until none remain: "a-b-c" with '-' becomes
        /// "ab-c", then "abc". Recursion depth equals the number of occurrences.
        /// </summary>
        private static string RemoveCharFromString(string input, char charItem)
        {
            var index = input.IndexOf(charItem);
            if (index < 0) return input;
            return RemoveCharFromString(input.Remove(index, 1), charItem);
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default, so XmlSerializer would declare
        /// encoding="utf-16". Overriding Encoding makes the declaration say utf-8 instead.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Serializes with XmlSerializer, XML declaration included, then removes each listed
        /// substring anywhere in the text, markup included. A null charactersToRemove leaves the
        /// text as produced.
        /// </summary>
        public static string ToXMLString<T>(this T toSerialize, string[] charactersToRemove = null)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            string rValue = "";
            using (var stringWriter = new Utf8StringWriter())
            {
                xmlSerializer.Serialize(stringWriter, toSerialize);
                rValue = stringWriter.ToString();
            }

            if (charactersToRemove != null)
            {
                foreach (string item in charactersToRemove)
                {
                    rValue = rValue.Replace(item, "");
                }
            }

            return rValue;
        }

        /// <summary>
        /// Writes the ToXMLString output to the given file, replacing any existing content, and
        /// returns its full path.
        /// </summary>
        public static string SaveAsXML<T>(this T obj, FileInfo fileInfo, [CallerMemberName] string callingMethod = "", string[] charactersToRemove = null)
        {
            Log.Write("Saving input as XML...", callingMethod, "");
            string xmlString = ToXMLString(obj, charactersToRemove);
            StreamWriter sw = new StreamWriter(fileInfo.FullName, false);
            sw.Write(xmlString);
            sw.Close();
            Log.Write("Saved as: " + fileInfo.FullName, callingMethod, "");
            return fileInfo.FullName;
        }

        /// <summary>
        /// Writes indented JSON to StartupPath\subfolder\&lt;date&gt;\&lt;new GUID&gt;.json and
        /// returns only the file name. Null members are omitted, and reference loops are skipped
        /// rather than raising an error.
        /// </summary>
        public static string SaveAsJSON2<T>(this T obj, string subfolder, [CallerMemberName] string callingMethod = "")
        {
            Log.Write("Saving input as JSON2...", callingMethod, "");
            string startupPath = Application.StartupPath;
            string date = System.DateTime.Now.ToString("yyyy-MM-dd");
            Directory.CreateDirectory(startupPath + "\\" + subfolder);
            Directory.CreateDirectory(startupPath + "\\" + subfolder + "\\" + date);
            string fileName = Guid.NewGuid().ToString() + ".json";

            string jsonFile = startupPath + "\\" + subfolder + "\\" + date + "\\" + fileName;
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };
            var jsonString = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, jsonSerializerSettings);
            System.IO.File.WriteAllText(jsonFile, jsonString);

            Log.Write("Saved as: " + subfolder + "/" + fileName, callingMethod, "");
            return fileName;
        }

        /// <summary>
        /// Like SaveAsJSON2, except the caller supplies the name, so saving with the same guid on
        /// the same day overwrites the earlier file. Reference loops are not ignored here, so
        /// Json.NET's default makes them throw.
        /// </summary>
        public static string SaveAsJSON<T>(this T obj, string subfolder, string guid, [CallerMemberName] string callingMethod = "")
        {
            string startupPath = Application.StartupPath;
            string date = System.DateTime.Now.ToString("yyyy-MM-dd");
            Directory.CreateDirectory(startupPath + "\\" + subfolder);
            Directory.CreateDirectory(startupPath + "\\" + subfolder + "\\" + date);
            string fileName = guid + ".json";

            string jsonFile = startupPath + "\\" + subfolder + "\\" + date + "\\" + fileName;
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            var jsonString = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, jsonSerializerSettings);
            System.IO.File.WriteAllText(jsonFile, jsonString);
            return fileName;
        }

        /// <summary>
        /// Builds a new list from each item's Clone. How deep each copy goes depends on T's Clone,
        /// and a null item throws.
        /// </summary>
        public static IList<T> Clone <T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

        /// <summary>
        /// Takes the MD5 hash of the ASCII secret key as a 16-byte key and encrypts the ASCII bytes
        /// of input with RijndaelManaged, using its default CBC mode and PKCS7 padding. The result
        /// is returned as Base64. A 5-byte input pads to 16 bytes, giving 24 Base64 characters; 20
        /// bytes pad to 32, giving 44. Characters outside ASCII become "?" before encryption.
        /// </summary>
        public static string Encrypt(this string input, string secretKey)
        {
            string passPhrase = secretKey;        // Can be any string
            string ivText = "IV_PLACEHOLDER16";

            // The IV is the UTF-8 bytes of ivText. With the default 128-bit block, RijndaelManaged
            // needs exactly 16 bytes here, and Decrypt builds the same IV.
            byte[] iv = Encoding.UTF8.GetBytes(ivText);
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] hash = MD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(passPhrase));

            RijndaelManaged rij = new RijndaelManaged();
            ICryptoTransform encryptor = rij.CreateEncryptor(hash, iv);

            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            return System.Convert.ToBase64String(encryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length));
        }

        /// <summary>
        /// Empty input returns "" without decrypting. Surrounding double quotes are removed first,
        /// which covers a value read back as a JSON string literal. The key and IV are derived
        /// exactly as in Encrypt, so only text from Encrypt with the same secret key decodes.
        /// </summary>
        public static string Decrypt(this string input, string secretKey)
        {
            if (input == "")
            {
                return "";
            }
            string passPhrase = secretKey;        // Can be any string
            string ivText = "IV_PLACEHOLDER16";

            byte[] iv = Encoding.UTF8.GetBytes(ivText);
            if (input.StartsWith("\"") && input.EndsWith("\""))
            {
                input = input.Substring(1, input.Length - 2);
            }
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] hash = MD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(passPhrase));

            RijndaelManaged rij = new RijndaelManaged();
            ICryptoTransform decryptor = rij.CreateDecryptor(hash, iv);
            byte[] inputBytes = Convert.FromBase64String(input);
            byte[] output = decryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
            // Decodes as ASCII, matching the encoding Encrypt applied to the plain text.
            return System.Text.Encoding.ASCII.GetString(output);
        }

        /// <summary>
        /// Returns the next date falling on day and keeps the time of day. (day - current + 7) % 7
        /// counts forward: from Wednesday (3) to Monday (1) is (1 - 3 + 7) % 7 = 5 days. With
        /// allowToday true, a start already on that day returns itself; with false it moves one
        /// week ahead.
        /// </summary>
        public static DateTime GetNextWeekday(this DateTime start, DayOfWeek day, bool allowToday = true)
        {
            int add = 0;
            if (allowToday == true)
            {
                add = ((int)day - (int)start.DayOfWeek + 7) % 7;
            }
            else if (!allowToday && start.DayOfWeek == day)
            {
                add = 7;
            }
            else if (!allowToday && start.DayOfWeek != day)
            {
                // When the weekdays differ the formula never gives 0, so it serves both settings
                // unchanged.
                add = ((int)day - (int)start.DayOfWeek + 7) % 7;
            }

            return start.AddDays(add);
        }
    }
}
