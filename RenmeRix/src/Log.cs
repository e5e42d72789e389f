/*
 * Fans each log message out to the console, an optional RichTextBox on a Windows Form, a daily
 * text file and the SQL table ztthymeLogging. One of the Initialize methods must run first: it
 * sets the time format and web flag, checks the table and opens a dedicated SqlConnection; until
 * then Write reaches the console only. Write picks the console colour under a shared lock and
 * hands off to PrivateWrite, which feeds the box, the text file and the database in that order.
 * Static flags make the table script and the six-month purge each succeed at most once per
 * process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace RenmeRix
{
    /// <summary>
    /// All state is static, so every caller in the process shares one log box, one time format and
    /// one logging connection.
    /// </summary>
    public static class Log
    {
        #region Auto Scroll RichTextBox

        /// <summary>
        /// Win32 message and scroll code that ScrollToBottom sends through SendMessage to page the
        /// box to its end.
        /// </summary>
        private const int WM_VSCROLL = 277;
        private const int SB_PAGEBOTTOM = 7;
        /// <summary>
        /// Set only after the create-table and add-column script has fully returned, so a throw
        /// midway lets the next CreateTable or PrivateWrite call try again.
        /// </summary>
        private static bool ztthymeLoggingHasRunOnce = false;
        /// <summary>
        /// Set when the purge of old rows starts, so it runs at most once per process.
        /// </summary>
        private static bool ztthymeLoggingClearHistoryHasRunOnce = false;
        /// <summary>
        /// Serialises Write, so one message's console colour changes, file append and insert are
        /// not interleaved with another thread's.
        /// </summary>
        private static readonly object locker = new object();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Form whose Invoke and BeginInvoke move every box update onto its UI thread; while null,
        /// the box is never touched.
        /// </summary>
        private static Form _parent;
        private static RichTextBox _rtbLogWindow;
        /// <summary>
        /// Format for the bracketed time prefix, e.g. "HH:mm:ss" gives [14:05:09].
        /// </summary>
        private static string _dateFormat;
        /// <summary>
        /// False until an Initialize method completes; before that, Write stops after the console.
        /// </summary>
        private static bool Initialized = false;
        /// <summary>
        /// When true, the text log goes under the site root from HttpContext and PrivateWrite takes
        /// page path and client IP from the current request.
        /// </summary>
        private static bool isWeb = false;
        /// <summary>
        /// Separate connection, built from the shared context's connection string, that carries
        /// only the INSERT of log rows.
        /// </summary>
        private static SqlConnection LoggingSqlConnection;

        // Interval after which a background thread recreates the log
        // RichTextBox's Win32 handle.
        private const int RecreateHandleIntervalHours = 12;
        /// <summary>
        /// Guards StartRecreateHandleWatcher so at most one watcher thread ever starts.
        /// </summary>
        private static bool _recreateHandleWatcherStarted = false;

        #endregion Auto Scroll RichTextBox

        /// <summary>
        /// Without an open shared connection this only writes a note; otherwise it runs the table
        /// script once. A throw from the script is not caught here and escapes to the calling
        /// Initialize method.
        /// </summary>
        private static void CreateTable()
        {
            if (!Evolution.DatabaseContext.IsConnectionOpen)
            {
                Write("Logging to text file, no database connection opened.", "CreateTable");
            }
            else if (!ztthymeLoggingHasRunOnce)
            {
                Evolution.DatabaseContext.ExecuteCommandNonQuery(@"IF NOT EXISTS (SELECT 1 FROM sys.objects WHERE name = 'ztthymeLogging')
                            CREATE TABLE [dbo].[ztthymeLogging](
                                 [id] [bigint] IDENTITY(1,1) NOT NULL,                                 
                                 [TimeStamp] [datetime] NOT NULL,
                                 [Message] [varchar](max) NOT NULL,                                 
                            ) ON [PRIMARY] ");

                // The INSERT in PrivateWrite fills these seven columns, none of which the CREATE
                // TABLE above defines.
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "Color", "[varchar](50)");
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "Application", "[varchar](150)");
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "PageName", "[varchar](150)");
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "CallingMethod", "[varchar](150)");
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "AgentName", "[varchar](150)");
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "RequestedByIP", "[varchar](150)");
                Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "Emailed", "bit");

                ztthymeLoggingHasRunOnce = true;
            }
        }

        #region Initialize Methods

        /// <summary>
        /// Console setup with a fixed "HH:mm:ss" format and no form or box; the table and logging
        /// connection are set up only when the shared context already has an open connection.
        /// </summary>
        public static void InitializeForConsole()
        {
            isWeb = false;
            _dateFormat = "HH:mm:ss";
            if (Evolution.DatabaseContext.IsConnectionOpen)
            {
                CreateTable();
                // On a first call Initialized is still false, so this notice reaches the console
                // only.
                Write("SQL Connection is open, we will be logging to the table ztthymeLogging and to text file...", "InitializeForConsole");

                // If Open throws, the exception escapes and Initialized stays false.
                LoggingSqlConnection = new SqlConnection(Evolution.DatabaseContext.DBConnection.ConnectionString);
                LoggingSqlConnection.Open();
            }
            Initialized = true;
        }

        /// <summary>
        /// Same steps as InitializeForConsole; only the method name recorded with the startup
        /// notice differs.
        /// </summary>
        public static void InitializeForService()
        {
            isWeb = false;
            _dateFormat = "HH:mm:ss";
            if (Evolution.DatabaseContext.IsConnectionOpen)
            {
                CreateTable();
                Write("SQL Connection is open, we will be logging to the table ztthymeLogging and to text file...", "InitializeForService");

                LoggingSqlConnection = new SqlConnection(Evolution.DatabaseContext.DBConnection.ConnectionString);
                LoggingSqlConnection.Open();
            }
            Initialized = true;
        }

        /// <summary>
        /// Overload for hosts without a form, web by default; it calls CreateTable even without an
        /// open connection, where that call only writes a note.
        /// </summary>
        public static void Initialize(bool IsWeb = true, string dateFormat = "HH:mm:ss")
        {
            _dateFormat = dateFormat;
            isWeb = IsWeb;

            CreateTable();
            if (Evolution.DatabaseContext.IsConnectionOpen)
            {
                Write("SQL Connection is open, we will be logging to the table ztthymeLogging and to text file...", "Initialize");

                LoggingSqlConnection = new SqlConnection(Evolution.DatabaseContext.DBConnection.ConnectionString);
                LoggingSqlConnection.Open();
            }
            Initialized = true;
        }

        /// <summary>
        /// Form overload: stores the box and its parent before the shared setup and starts the
        /// handle watcher only when both are given.
        /// </summary>
        public static void Initialize(RichTextBox rtbLogWindow = null, Form parent = null, string dateFormat = "HH:mm:ss", bool IsWeb = false)
        {
            _parent = parent;
            _rtbLogWindow = rtbLogWindow;
            _dateFormat = dateFormat;
            isWeb = IsWeb;

            CreateTable();
            if (Evolution.DatabaseContext.IsConnectionOpen)
            {
                Write("SQL Connection is open, we will be logging to the table ztthymeLogging and to text file...", "Initialize");

                LoggingSqlConnection = new SqlConnection(Evolution.DatabaseContext.DBConnection.ConnectionString);
                LoggingSqlConnection.Open();
            }
            Initialized = true;

            // Periodically recreate the underlying Win32 handle of the log window.
            if (_rtbLogWindow != null && _parent != null)
            {
                StartRecreateHandleWatcher();
            }
        }

        /// <summary>
        /// Starts a background thread that periodically calls
        /// RecreateHandle on the log RichTextBox. Safe to call multiple
        /// times if Initialize is re-invoked.
        /// </summary>
        private static void StartRecreateHandleWatcher()
        {
            if (_recreateHandleWatcherStarted) return;
            _recreateHandleWatcherStarted = true;

            // The loop sleeps before acting, so the first recreation comes 12 hours after start;
            // it never exits, and IsBackground lets the process end regardless.
            var watcher = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(TimeSpan.FromHours(RecreateHandleIntervalHours));
                    try
                    {
                        // Fields are re-read on each pass, so a later Initialize with another box
                        // or form is picked up.
                        var rtb = _rtbLogWindow;
                        var parent = _parent;
                        if (rtb == null || parent == null) continue;

                        // Invoke blocks this thread until the UI thread, which owns the handle,
                        // has rebuilt it.
                        parent.Invoke((Action)(() =>
                        {
                            if (rtb.IsDisposed) return;
                            // RecreateHandle is not public; invoke via reflection.
                            var m = typeof(Control).GetMethod("RecreateHandle",
                                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                            m?.Invoke(rtb, null);
                        }));
                    }
                    catch
                    {
                        // Best-effort maintenance; never let this kill the process.
                    }
                }
            });
            watcher.IsBackground = true;
            watcher.Name = "Log.RecreateHandleWatcher";
            watcher.Start();
        }
        #endregion Initialize Methods

        public static void Clear()
        {
            // Does nothing while no parent form is set; Invoke waits until the UI thread has
            // cleared the box.
            _parent?.Invoke((Action)(() => _rtbLogWindow.Clear()));
        }

        /// <summary>
        /// Logs an exception as red lines: its message, one "Caused by" line per inner exception
        /// from outermost to innermost, then the outer stack trace, e.g. a wrapper around an
        /// IOException gives three lines.
        /// </summary>
        public static void Write(Exception exception, [CallerMemberName] string callingMethod = "", string agentName = "")
        {
            Write("Message: " + exception.Message, Color.Red, callingMethod, agentName);
            var innerException = exception.InnerException;
            while (innerException != null)
            {
                Write("Caused by: [" + innerException.GetType().Name + "] " + innerException.Message, Color.Red, callingMethod, agentName);
                innerException = innerException.InnerException;
            }
            Write("Details: " + exception.StackTrace, Color.Red, callingMethod, agentName);
        }

        public static void NewLine()
        {
            // The second argument lands in callingMethod. With a box set, Write only adds an empty
            // line to the box; without one, the empty message takes the full path to console, file
            // and table.
            Write("", "NewLine");
        }

        /// <summary>
        /// Black becomes white on the console and stays black in the box.
        /// </summary>
        public static void Write(string message, [CallerMemberName] string callingMethod = "", string agentName = "")
        {
            Write(message, Color.Black, callingMethod, agentName, false);
        }

        /// <summary>
        /// Appends "time [method] message" to
        /// Logs\&lt;year-fullmonth&gt;\&lt;yyyy.MM.dd&gt;[-[thread]].txt under the app directory,
        /// opening and closing the file on each call; any exception is caught and ignored.
        /// </summary>
        private static void WriteToTextLog(string Time, string message, [CallerMemberName] string callingMethod = "")
        {
            try
            {
                string loggingDirectory;
                if (isWeb)
                {
                    // Outside a request HttpContext.Current is null, and the next line falls back
                    // to the base directory.
                    loggingDirectory = HttpContext.Current?.Server.MapPath("~");
                }
                else loggingDirectory = Environment.CurrentDirectory;
                if (loggingDirectory == null) loggingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // A directory under Windows\System32 is replaced by the executable's folder taken
                // from the command line with quotes removed, e.g. "C:\App\run.exe" gives C:\App.
                if (loggingDirectory.ToLower().Contains("windows") && loggingDirectory.ToLower().Contains("system32"))
                    loggingDirectory = Path.GetDirectoryName(Environment.CommandLine.Replace("\"", ""));

                var dir = new DirectoryInfo(loggingDirectory + "\\Logs\\" + DateTime.Now.ToString("yyyy-MMMM"));
                if (!dir.Exists)
                {
                    dir.Create();
                }

                // Named threads get their own file each day, e.g. a thread named Worker writes to
                // yyyy.MM.dd-[Worker].txt.
                var threadName = Thread.CurrentThread?.Name ?? "";
                if (threadName != "")
                    threadName = "-[" + threadName + "]";
                var file = new FileInfo(loggingDirectory + "\\Logs\\" + DateTime.Now.ToString("yyyy-MMMM") + "\\" + DateTime.Now.ToString("yyyy.MM.dd") + threadName + ".txt");
                var stream = file.Exists ? file.AppendText() : file.CreateText();

                stream.WriteLine(Time + " [" + callingMethod + "] " + message);
                stream.Flush();
                stream.Close();
            }
            catch { }
        }

        /// <summary>
        /// Main entry: the colour must be a System.Drawing.Color or a ConsoleColor, and anything
        /// else, null included, throws ArgumentException before the lock is taken.
        /// </summary>
        public static void Write(string message, object color, [CallerMemberName] string callingMethod = "", string agentName = "", bool emailed = false)
        {
            if (!(color is Color) && !(color is ConsoleColor))
            {
                throw new ArgumentException("Parameter 'color' must be of type System.Drawing.Color or ConsoleColor.", nameof(color));
            }

            lock (locker)
            {
                // A blank message with a box set goes only to the box, and only when the colour is
                // a Color; console, file and table are skipped.
                if (message.Trim() == "" && _rtbLogWindow != null)
                {
                    if (color is Color blankLineColor)
                        RichTextBoxWrite(blankLineColor, message);
                    return;
                }

                string time = "[" + DateTime.Now.ToString(_dateFormat) + "] ";

                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write(time);

                ConsoleColor consoleColor;
                if (color is ConsoleColor givenConsoleColor)
                {
                    consoleColor = givenConsoleColor;
                }
                else
                {
                    if (color is Color rtbColor)
                    {
                        // Black maps to white; any other Color goes to the nearest console colour
                        // found by ClosestConsoleColor.
                        consoleColor = rtbColor == Color.Black ? ConsoleColor.White : ClosestConsoleColor(rtbColor);
                    }
                    else consoleColor = ConsoleColor.White;
                }

                Console.ForegroundColor = consoleColor;
                Console.WriteLine(message);
                Console.ResetColor();

                // Before any Initialize call the message ends here, after the console.
                if (!Initialized)
                    return;

                // A ConsoleColor caller gets black in the box and in the Color column.
                Color boxColor = (color is Color c) ? c : Color.Black;

                PrivateWrite(time, message, boxColor, callingMethod, agentName, emailed);
            }
        }

        /// <summary>
        /// Logs messages to the table [ztthymeLogging], the text log and the RichTextBox in the Log form
        /// </summary>
        private static void PrivateWrite(string Time, string message, Color rtbColor, [CallerMemberName] string callingMethod = "", string agentName = "", bool emailed = false)
        {
            // Order is box, then text file, then database; an exception in any later step is
            // written to the text file only, so box and file already hold the message.
            try
            {
                RichTextBoxWrite(rtbColor, message);
                WriteToTextLog(Time, message, callingMethod);

                // Reopens a dropped logging connection and notes the outcome in the text file; if
                // Open throws, the catch below logs the error and no row is inserted.
                if (LoggingSqlConnection != null && LoggingSqlConnection.State != ConnectionState.Open)
                {
                    LoggingSqlConnection.Open();
                    Thread.Sleep(100);
                    if (LoggingSqlConnection.State == ConnectionState.Open)
                        WriteToTextLog(Time, "SQL Connection Opened", callingMethod);
                    else
                        WriteToTextLog(Time, "SQL Connection Failed to open, this log message will only be in text file.", callingMethod);
                }

                // Application column: with a parent form, the site root path plus this assembly's
                // version in web mode, else the form title; without a form, the process name.
                string pageName = "";
                if (_parent != null)
                {
                    pageName = isWeb
                        ? string.Format("{0} v{1}", HttpContext.Current.Server.MapPath("~"), Assembly.GetExecutingAssembly().GetName().Version)
                        : _parent?.Text ?? "";
                }
                else
                    pageName = Process.GetCurrentProcess().ProcessName;

                // PageName gets the request path ("Unknown" without a request) in web mode and
                // "NA" otherwise; the IP falls back to the machine name.
                string pageUrl = isWeb ? HttpContext.Current?.Request?.Url?.AbsolutePath ?? "Unknown" : "NA";
                string requestedByIP = isWeb ? HttpContext.Current?.Request?.ServerVariables["REMOTE_ADDR"] ?? Environment.MachineName : Environment.MachineName;

                // Without an open shared connection the message stays in the box and file only.
                if (!Evolution.DatabaseContext.IsConnectionOpen)
                    return;

                // Same script as CreateTable, for when that step did not run or did not finish
                // during Initialize.
                if (!ztthymeLoggingHasRunOnce)
                {
                    Evolution.DatabaseContext.ExecuteCommandNonQuery(@"IF NOT EXISTS (SELECT 1 FROM sys.objects WHERE name = 'ztthymeLogging')
                                      CREATE TABLE [dbo].[ztthymeLogging](
                                              [id] [bigint] IDENTITY(1,1) NOT NULL,                                 
                                              [TimeStamp] [datetime] NOT NULL,
                                              [Message] [varchar](max) NOT NULL,                                 
                                      ) ON [PRIMARY] ");

                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "Color", "[varchar](50)");
                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "Application", "[varchar](150)");
                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "PageName", "[varchar](150)");
                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "CallingMethod", "[varchar](150)");
                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "AgentName", "[varchar](150)");
                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "RequestedByIP", "[varchar](150)");
                    Evolution.DatabaseContext.AddColumnToTable("ztthymeLogging", "Emailed", "bit");

                    ztthymeLoggingHasRunOnce = true;
                }

                // The purge is checked on every write until one falls in the local 09 hour. The
                // flag is set before the nested Write, whose re-entry into the lock on the same
                // thread is allowed, so that inner PrivateWrite does not purge again.
                if (!ztthymeLoggingClearHistoryHasRunOnce && ztthymeLoggingHasRunOnce)
                {
                    if (DateTime.Now.ToString("HH") == "09")
                    {
                        ztthymeLoggingClearHistoryHasRunOnce = true;
                        Write("Clearing history from logging table [ztthymeLogging] older than 6 months...", "PrivateWrite");
                        // DATEDIFF counts month boundaries crossed, not elapsed time, so a row
                        // from the last day of a month already counts as six months old on the
                        // first day of the sixth month after it.
                        Evolution.DatabaseContext.ExecuteCommandNonQuery(@"DELETE FROM ztthymeLogging WHERE DATEDIFF(month, TimeStamp, GETDATE()) >= 6");
                    }
                }

                // TimeStamp comes from the server's GETDATE(), not the local clock used for the
                // prefix; Color is stored via Color.ToString(), e.g. "Color [Red]". The returned
                // table is not used.
                ExecuteCommandDataTable(@"INSERT INTO ztthymeLogging (Application, 
                                                        PageName,
                                                        TimeStamp,  
                                                        Color,
                                                        Message,  
                                                        CallingMethod,
                                                        AgentName,
                                                        RequestedByIP,
                                                        Emailed) 
                            VALUES                     (@Application,
                                                        @PageName,
                                                        GETDATE(), 
                                                        @Color,
                                                        @Message, 
                                                        @CallingMethod,
                                                        @AgentName,
                                                        @RequestedByIP,
                                                        @Emailed) ",
                    new SqlParameter("@Application", pageName ?? ""),
                    new SqlParameter("@PageName", pageUrl ?? ""),
                    new SqlParameter("@Color", rtbColor.ToString()),
                    new SqlParameter("@Message", message ?? ""),
                    new SqlParameter("@CallingMethod", callingMethod ?? ""),
                    new SqlParameter("@AgentName", agentName ?? ""),
                    new SqlParameter("@RequestedByIP", requestedByIP ?? ""),
                    new SqlParameter("@Emailed", emailed));
            }
            catch (Exception ex)
            {
                WriteToTextLog(Time, ex.Message, callingMethod);
            }
        }

        /// <summary>
        /// Runs the SQL on the dedicated logging connection through a SqlDataAdapter and returns
        /// the filled table, or null when no logging connection was created.
        /// </summary>
        private static DataTable ExecuteCommandDataTable(string sql, params SqlParameter[] parameters)
        {
            if (LoggingSqlConnection == null)
                return null;

            if (LoggingSqlConnection.State != ConnectionState.Open)
                LoggingSqlConnection.Open();
            var cmd = new SqlCommand(sql, LoggingSqlConnection);
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);

            var dt = new DataTable();
            var da = new SqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }

        private static void RichTextBoxWrite(Color color, string message)
        {
            try
            {
                if (_parent == null || _rtbLogWindow == null)
                    return;

                // BeginInvoke queues the update so Write returns without waiting for the UI
                // thread; the lambda reads _rtbLogWindow again when it runs.
                _parent.BeginInvoke((Action)(() =>
                {
                    var rtb = _rtbLogWindow;
                    if (rtb.IsDisposed) return;
                    rtb.SuspendLayout();
                    // Bounds the box: past 2000 lines, everything before the last 1000 lines is
                    // deleted, e.g. 2001 lines become 1000.
                    if (rtb?.Lines.Length > 2000)
                    {
                        rtb.Select(0, rtb.GetFirstCharIndexFromLine(rtb.Lines.Length - 1000));
                        rtb.SelectedText = "";
                    }

                    // Blank messages get neither time prefix nor scroll.
                    if (message.Trim() == "")
                    {
                        rtb.AppendText(message + "\n");
                        rtb.ResumeLayout(false);
                    }
                    else
                    {
                        // With the caret at the end and nothing selected, each SelectionColor
                        // applies to the text appended next: grey for the time, then the message
                        // colour.
                        rtb.SelectionStart = rtb.Text.Length;
                        rtb.SelectionLength = 0;

                        rtb.SelectionColor = Color.Gray;
                        rtb.AppendText("[" + DateTime.Now.ToString(_dateFormat) + "] ");

                        rtb.SelectionColor = color;
                        rtb.AppendText(message + "\n");
                        // Dropping the undo history keeps it from growing with every appended
                        // line.
                        rtb.ClearUndo();
                        rtb.ResumeLayout(false);
                        ScrollToBottom(rtb);
                    }
                }));
            }
            catch { }
        }

        public static void ScrollToBottom(RichTextBox MyRichTextBox)
        {
            // Reads the box's Handle, so callers run this on the UI thread, as RichTextBoxWrite
            // does.
            SendMessage(MyRichTextBox.Handle, WM_VSCROLL, (IntPtr)SB_PAGEBOTTOM, IntPtr.Zero);
        }

        public static void WriteDirectlyToLogFile(string message, [CallerMemberName] string callingMethod = "")
        {
            // Skips the lock, console, box and table and always uses HH:mm:ss; works before any
            // Initialize call.
            WriteToTextLog(DateTime.Now.ToString("HH:mm:ss"), message, callingMethod);
        }

        /// <summary>
        /// Returns the console colour with the smallest squared RGB distance to the input, stopping
        /// on an exact match; ties keep the earlier enum value. E.g. Orange (255,165,0) is 8100
        /// from Yellow and 17498 from DarkYellow, so Yellow wins.
        /// </summary>
        private static ConsoleColor ClosestConsoleColor(Color color)
        {
            ConsoleColor ret = ConsoleColor.Black;
            double delta = double.MaxValue;

            foreach (ConsoleColor cc in Enum.GetValues(typeof(ConsoleColor)))
            {
                var c = FromConsoleColor(cc);
                var t = Math.Pow(c.R - color.R, 2.0) + Math.Pow(c.G - color.G, 2.0) + Math.Pow(c.B - color.B, 2.0);
                if (t == 0.0)
                    return cc;
                if (t < delta)
                {
                    delta = t;
                    ret = cc;
                }
            }
            return ret;
        }

        /// <summary>
        /// DarkYellow has no named Color and is given as (128,128,0). System.Drawing's DarkGray
        /// (169,169,169) is lighter than its Gray (128,128,128), and matching follows those values.
        /// </summary>
        private static Color FromConsoleColor(ConsoleColor cc)
        {
            switch (cc)
            {
                case ConsoleColor.Black: return Color.Black;
                case ConsoleColor.DarkBlue: return Color.DarkBlue;
                case ConsoleColor.DarkGreen: return Color.DarkGreen;
                case ConsoleColor.DarkCyan: return Color.DarkCyan;
                case ConsoleColor.DarkRed: return Color.DarkRed;
                case ConsoleColor.DarkMagenta: return Color.DarkMagenta;
                case ConsoleColor.DarkYellow: return Color.FromArgb(128, 128, 0);
                case ConsoleColor.Gray: return Color.Gray;
                case ConsoleColor.DarkGray: return Color.DarkGray;
                case ConsoleColor.Blue: return Color.Blue;
                case ConsoleColor.Green: return Color.Green;
                case ConsoleColor.Cyan: return Color.Cyan;
                case ConsoleColor.Red: return Color.Red;
                case ConsoleColor.Magenta: return Color.Magenta;
                case ConsoleColor.Yellow: return Color.Yellow;
                case ConsoleColor.White: return Color.White;
                default: return Color.White;
            }
        }
    }
}
