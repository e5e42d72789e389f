/*
 * Keeps custom fields consistent between the _rtblUserDict dictionary and the physical tables.
 * CreateUDF and CreateUDFUserHist look a field up by name, then update or insert its dictionary
 * row. They add nullable columns with guarded ALTER TABLE statements, including PostST and PostGL
 * for field names carrying a transaction marker, and set iModuleOptions and the branch id. They
 * refresh every view only when the dictionary row was new. LoadPO_UDFs reads the purchase-order
 * field entries for InvNum and fetches one document's values. It fills a six-column grid through
 * the row builders, each of which places the matching editor cell at index 2 so the grid's only
 * editable value column shows the right control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using RenmeRix.Evolution;
using System.Data.SqlClient;

namespace RenmeRix.Evolution
{
    public static class UDF
    {
        /// <summary>
        /// Registers or updates a field as a user-history entry (bIsUserHist 1). If exactly one
        /// dictionary row exists for FieldName, it updates the description, the force flag and
        /// optionally the page, and stops when TableName already has the column. Otherwise it
        /// inserts a dictionary row keyed by table and field. This method never alters TableName
        /// itself; it adds columns only to PostST and PostGL, and only for transaction-marker
        /// names.
        /// </summary>
        public static void CreateUDFUserHist(string TableName, string FieldName, string FieldDescription, string LookupOptions, bool ForceValue, string FieldType, int FieldSize, SqlConnection sqlConnection, string PageName = null)
        {
            string sql = "";
            // Matches on field name alone, across all tables; dtC is kept and checked again at the
            // end to decide whether views are refreshed.
            sql = "SELECT cFieldDescription FROM _rtblUserDict WHERE cFieldName = '" + FieldName + "'";
            DataTable dtC = DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);
            // Zero or several matching rows skip the update and go straight to the create path.
            if (dtC.Rows.Count == 1)
            {
                //UPDATE THE FIELD DESCRIPTION
                sql = @"UPDATE _rtblUserDict 
                         SET cFieldDescription = '" + FieldDescription + @"', 
                             bForceValue = '" + (ForceValue ? "1" : "0") + @"' ";

                // A null PageName leaves the stored page as it is.
                if (PageName != null)
                {
                    sql += ", cPageName = '" + PageName + "' ";
                }

                sql += "WHERE cFieldName = '" + FieldName + "' ";

                DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);

                //CHECK IF THE FIELD EXISTS AS WELL
                sql = @"SELECT 1
                         FROM sys.tables T INNER JOIN sys.columns C
                         						  ON T.object_id = C.object_id
                         WHERE T.name = '" + TableName + @"'
                           AND C.name = '" + FieldName + @"' ";

                DataTable dtD = DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                // Dictionary row and column both present means there is nothing to create. If the
                // column is missing, control falls through to the create path, whose IF NOT EXISTS
                // prevents a second dictionary row for the same table and field.
                if (dtD.Rows.Count == 1) { return; }
            }

            try
            {
                //1. CREATE THE UDF DESCRIPTION IN DICTIONARY
                int intFieldType = 0;
                // Maps the caller's type name to both the SQL column type and the iFieldType code.
                // Example: "double" gives float and UDFValueTypes.Double, and "string" with
                // FieldSize 50 gives varchar(50) and code 0. "int" keeps the text int, already a
                // valid SQL type. Any other name passes through unchanged as the SQL type with
                // code 0.
                switch (FieldType)
                {
                    case "string":
                        FieldType = string.Format("varchar({0})", FieldSize);
                        break;
                    case "int":
                        intFieldType = (int)UDFValueTypes.Int;
                        break;
                    case "double":
                        FieldType = "float";
                        intFieldType = (int)UDFValueTypes.Double;
                        break;
                    case "date":
                        FieldType = "datetime";
                        intFieldType = (int)UDFValueTypes.Date;
                        break;
                    case "bool":
                        FieldType = "bit";
                        intFieldType = (int)UDFValueTypes.Boolean;
                        break;
                    case "lookup":
                        FieldType = "varchar(MAX)";
                        intFieldType = (int)UDFValueTypes.Lookup;
                        break;
                }

                // The {0} and {5} placeholders are filled by the string.Format below, so the
                // existence test and the insert refer to the same table and field.
                sql = @"IF NOT EXISTS (SELECT 1 FROM _rtblUserDict T WHERE T.cTableName = '{5}' AND T.cFieldName = '{0}') ";
                if (PageName == null)
                {
                    sql += @"INSERT INTO _rtblUserDict (cFieldName, cFieldDescription, iFieldType, iFieldSize, iFieldIndex, cTableName, cLookupOptions, bForceValue, cDefaultValue, iPageIndex, cPageName, iFieldDecimals, bIsUserHist) 
                             VALUES                    ('{0}'     , '{1}'            , {2}       , {3}       , {4}        , '{5}'     , '{6}'         , {7}        , '{8}'        , {9}       , '{10}', {11}              , {12}) ";
                    // Fixed values written: iFieldIndex 1, empty default, iPageIndex 0, page SCM,
                    // two decimals and bIsUserHist 1.
                    sql = string.Format(sql, FieldName, FieldDescription, intFieldType, FieldSize, 1, TableName, LookupOptions, (ForceValue ? 1 : 0), "", 0, "SCM", 2, 1);
                }
                else
                {
                    sql += @"INSERT INTO _rtblUserDict (cFieldName, cFieldDescription, iFieldType, iFieldSize, iFieldIndex, cTableName, cLookupOptions, bForceValue, cDefaultValue, iPageIndex,  cPageName  , iFieldDecimals, bIsUserHist) 
                              VALUES                    ('{0}'     , '{1}'            , {2}       , {3}       , {4}        , '{5}'     , '{6}'         , {7}        , '{8}'        , {9}        , '{10}' , {11}             , {12}) ";
                    // Same insert as above, but with the caller's page name in place of SCM.
                    sql = string.Format(sql, FieldName, FieldDescription, intFieldType, FieldSize, 1, TableName, LookupOptions, (ForceValue ? 1 : 0), "", 0, PageName, 2, 1);
                }

                DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                //2. CREATE THE UDF FIELD IN THE TABLE
                if ((FieldName.Contains("IDSOrdTx")) || (FieldName.Contains("IDInvTx")) ||
                    (FieldName.Contains("IDCrnTx")) || (FieldName.Contains("IDPOrdTx")))
                {
                    // Fields whose names contain IDSOrdTx, IDInvTx, IDCrnTx or IDPOrdTx also get a
                    // nullable column in PostST and PostGL. The IF NOT EXISTS guard makes a rerun
                    // skip each ALTER.
                    sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}')                            
                            ALTER TABLE {0} ADD {1} {2} NULL ";
                    sql = string.Format(sql, "PostST", FieldName, FieldType);

                    DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                    sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}')                            
                            ALTER TABLE {0} ADD {1} {2} NULL ";
                    sql = string.Format(sql, "PostGL", FieldName, FieldType);

                    DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);
                }

                //UPDATE THE iModuleOptions Field
                if ((FieldName.Contains("IDSOrdTx")) || (FieldName.Contains("IDInvTx")) ||
                    (FieldName.Contains("IDCrnTx")) || (FieldName.Contains("IDPOrdTx")))
                {
                    // Marker fields get 3 first, and the IDPOrdTx update below then overwrites it
                    // with 2, so the order of these updates decides the final value. For example,
                    // a name containing IDPOrdTx ends at 2.
                    sql = @"UPDATE _rtblUserDict
                                SET iModuleOptions = 3
                                WHERE cFieldName IN ('" + FieldName + @"') ";
                    DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                }
                if ((FieldName.Contains("IDPOrdTx")))
                {
                    sql = @"UPDATE _rtblUserDict
                                SET iModuleOptions = 2
                                WHERE cFieldName IN ('" + FieldName + @"') ";
                    DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                }
                // Names containing IDPOrd but not IDPOrdTx get 0; names matching none of the
                // markers keep whatever iModuleOptions the insert left.
                if ((FieldName.Contains("IDPOrd")) && (!FieldName.Contains("IDPOrdTx")))
                {
                    sql = @"UPDATE _rtblUserDict
                                SET iModuleOptions = 0                                    
                                WHERE cFieldName IN ('" + FieldName + @"') ";
                    DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                }

                //Set iBranchID to single instance mode.
                sql = @"UPDATE _rtblUserDict
                            SET _rtblUserDict_iBranchID = 0
                            WHERE cFieldName IN ('" + FieldName + @"') ";
                // Applies to every dictionary row with this field name, whatever its table.
                DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);

                // Views are refreshed only when the field was absent from the dictionary at the
                // start. A missing column on an existing entry is added without a refresh.
                if (dtC.Rows.Count == 0)
                {
                    //3. REFRESH ALL VIEWS TO THE NEW SCHEMA    
                    sql = @"DECLARE C CURSOR FOR
                        SELECT name FROM dbo.sysobjects WHERE Type = 'v' and Uid = 1
                        OPEN C
                        DECLARE @ViewName varchar(500)
                        FETCH NEXT FROM C INTO @ViewName
                        WHILE @@fetch_status = 0
                        BEGIN
                        	BEGIN TRY
                        		EXEC sp_refreshView @viewName
                        		PRINT 'Successfully refreshed: ' + @viewName
                        	END TRY
                        	BEGIN CATCH
                        		PRINT 'Failed to refresh: ' + @viewName
                        	END CATCH
                        	FETCH NEXT FROM C INTO @viewName
                        END
                        CLOSE C
                        DEALLOCATE C ";
                    // Walks every view with Uid 1 and runs sp_refreshview on each so their column
                    // metadata picks up the new column. The per-view TRY/CATCH keeps one failing
                    // view from stopping the rest, and failures are only PRINTed.
                    DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);

                    Log.Write("Successfully created UDF and refreshed views [" + FieldName + "] on table [" + TableName + "]", Color.Green, "CreateUDFUserHist", "", false);
                    Log.Write("Done.", Color.Green, "CreateUDFUserHist", "", false);
                }
                else
                {
                    Log.Write("Successfully updated UDF [" + FieldName + "] on table [" + TableName + "]", Color.Green, "CreateUDFUserHist", "", false);
                }

            }
            catch (Exception ex)
            {
                // Failures inside the try are only logged, so the caller gets no exception. Errors
                // from the lookup and update before the try still propagate.
                Log.Write("Failed to create UDF [" + FieldName + "] on table [" + TableName + "]\r\nError:" + ex.Message, Color.Red, "CreateUDFUserHist", "", false);
            }
        }

        /// <summary>
        /// Registers a field in _rtblUserDict and adds it to TableName. When exactly one dictionary
        /// row exists and the column is already there, it refreshes description, force flag and
        /// page. For marker fields it also ensures the PostST/PostGL columns and sets
        /// iModuleOptions 3 (2 for IDPOrdTx), then returns. Otherwise it runs the full create path. logDetails only
        /// adds progress messages.
        /// </summary>
        public static void CreateUDF(string TableName, string FieldName, string FieldDescription, string LookupOptions, bool ForceValue, string FieldType, int FieldSize, SqlConnection sqlConnection, string PageName = null, bool logDetails = false)
        {
            if (logDetails) { Log.Write("Creating/Updating UDF [" + FieldName + "] on table [" + TableName + "]...", "CreateUDF", ""); }

            int intFieldType = 0;
            // Mapping runs before the lookup here because the early-return path also needs the SQL
            // type for PostST and PostGL. It is the same mapping as in CreateUDFUserHist.
            switch (FieldType)
            {
                case "string":
                    FieldType = string.Format("varchar({0})", FieldSize);
                    break;
                case "int":
                    intFieldType = (int)UDFValueTypes.Int;
                    break;
                case "double":
                    FieldType = "float";
                    intFieldType = (int)UDFValueTypes.Double;
                    break;
                case "date":
                    FieldType = "datetime";
                    intFieldType = (int)UDFValueTypes.Date;
                    break;
                case "bool":
                    FieldType = "bit";
                    intFieldType = (int)UDFValueTypes.Boolean;
                    break;
                case "lookup":
                    FieldType = "varchar(MAX)";
                    intFieldType = (int)UDFValueTypes.Lookup;
                    break;
            }

            string sql = "";
            // Lookup is by name only, so a field with the same name on another table counts as
            // existing.
            sql = "SELECT cFieldDescription FROM _rtblUserDict WHERE cFieldName = '" + FieldName + "'";
            DataTable dtC = DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);
            // Zero or several rows fall through to the create path.
            if (dtC.Rows.Count == 1)
            {
                //UPDATE THE FIELD DESCRIPTION
                if (logDetails) { Log.Write("Updating cFieldDescription and bForceValue...", "CreateUDF", ""); }
                sql = @"UPDATE _rtblUserDict 
                         SET cFieldDescription = '" + FieldDescription + @"', 
                             bForceValue = '" + (ForceValue ? "1" : "0") + @"' ";

                if (PageName != null)
                {
                    sql += ", cPageName = '" + PageName + "' ";
                }

                sql += "WHERE cFieldName = '" + FieldName + "' ";

                DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);

                //CHECK IF THE FIELD EXISTS AS WELL
                sql = @"SELECT 1
                         FROM sys.tables T INNER JOIN sys.columns C
                         						  ON T.object_id = C.object_id
                         WHERE T.name = '" + TableName + @"'
                           AND C.name = '" + FieldName + @"' ";
                DataTable dtD = DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);
                // On this early-return path iModuleOptions is set to 3, or 2 for IDPOrdTx as the
                // create path leaves it. The IDPOrd value 0 and the branch id reset are applied
                // only when the create path runs.
                if (dtD.Rows.Count == 1)
                {
                    if ((FieldName.Contains("IDSOrdTx")) || (FieldName.Contains("IDInvTx")) ||
                        (FieldName.Contains("IDCrnTx")) || (FieldName.Contains("IDPOrdTx")))
                    {
                        if (logDetails) { Log.Write("Adding column [" + FieldName + "] to PostST if it does not exist...", "CreateUDF", ""); }
                        sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}')                            
                            ALTER TABLE {0} ADD {1} {2} NULL ";
                        sql = string.Format(sql, "PostST", FieldName, FieldType);
                        DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                        if (logDetails) { Log.Write("Adding column [" + FieldName + "] to PostGL if it does not exist...", "CreateUDF", ""); }
                        sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}')                            
                            ALTER TABLE {0} ADD {1} {2} NULL ";
                        sql = string.Format(sql, "PostGL", FieldName, FieldType);
                        DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);
                    }


                    //UPDATE THE iModuleOptions Field
                    try
                    {
                        if ((FieldName.Contains("IDSOrdTx")) || (FieldName.Contains("IDInvTx")) ||
                            (FieldName.Contains("IDCrnTx")) || (FieldName.Contains("IDPOrdTx")))
                        {
                            if (logDetails) { Log.Write("Updating iModuleOptions in _rtblUserDict", "CreateUDF", ""); }
                            sql = @"UPDATE _rtblUserDict
                                     SET iModuleOptions = " + (FieldName.Contains("IDPOrdTx") ? 2 : 3) + @"
                                     WHERE cFieldName IN ('" + FieldName + @"') ";
                            DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                        }
                    }
                    catch { }
                    // Returning here also skips the view refresh, since both the dictionary row
                    // and the column were already present.
                    return;
                }
            }
            if (logDetails) { Log.Write("Creating...", "CreateUDF", ""); }
            try
            {
                //1. CREATE THE UDF DESCRIPTION IN DICTIONARY
                sql = @"IF NOT EXISTS (SELECT 1 FROM _rtblUserDict WHERE cFieldName = '{0}') ";
                // The existence test checks the field name alone. A name already registered for
                // another table therefore gets no new dictionary row, but still gets its column on
                // TableName below.
                if (PageName == null)
                {
                    sql += @"INSERT INTO _rtblUserDict (cFieldName, cFieldDescription, iFieldType, iFieldSize, iFieldIndex, cTableName, cLookupOptions, bForceValue, cDefaultValue, iPageIndex, cPageName, iFieldDecimals) 
                             VALUES                    ('{0}'     , '{1}'            , {2}       , {3}       , {4}        , '{5}'     , '{6}'         , {7}        , '{8}'        , {9}       , 'SCM', {10}) ";
                    // cPageName is SCM when no page is given; this insert does not set
                    // bIsUserHist.
                    sql = string.Format(sql, FieldName, FieldDescription, intFieldType, FieldSize, 1, TableName, LookupOptions, (ForceValue ? 1 : 0), "", 0, 2);
                }
                else
                {
                    sql += @"INSERT INTO _rtblUserDict (cFieldName, cFieldDescription, iFieldType, iFieldSize, iFieldIndex, cTableName, cLookupOptions, bForceValue, cDefaultValue, iPageIndex,  cPageName  , iFieldDecimals) 
                              VALUES                    ('{0}'  , '{1}'          , {2}    , {3}    , {4}     , '{5}'  , '{6}'        , {7}     , '{8}'      , {9}       , '" + PageName + @"', {10})";
                    // PageName is concatenated into the format text rather than passed as an
                    // argument, which is why the argument list stops at index 10.
                    sql = string.Format(sql, FieldName, FieldDescription, intFieldType, FieldSize, 1, TableName, LookupOptions, (ForceValue ? 1 : 0), "", 0, 2);
                }
                DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                //2. CREATE THE UDF FIELD IN THE TABLE
               sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}') 
                        ALTER TABLE {0} ADD {1} {2} NULL";
                // Adds the nullable column to the caller's table, guarded so an existing column is
                // left alone.
                sql = string.Format(sql, TableName, FieldName, FieldType);
                DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                if ((FieldName.Contains("IDSOrdTx")) || (FieldName.Contains("IDInvTx")) ||
                    (FieldName.Contains("IDCrnTx")) || (FieldName.Contains("IDPOrdTx")))
                {
                    sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}')                            
                            ALTER TABLE {0} ADD {1} {2} NULL ";
                    sql = string.Format(sql, "PostST", FieldName, FieldType);
                    DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);

                    sql = @"IF NOT EXISTS(SELECT 1 FROM sys.tables T INNER JOIN sys.columns C ON T.object_id = C.object_id WHERE T.name = '{0}' AND C.name = '{1}')                            
                            ALTER TABLE {0} ADD {1} {2} NULL ";
                    sql = string.Format(sql, "PostGL", FieldName, FieldType);
                    DatabaseContext.ExecuteCommandDataTable(sql, sqlConnection);
                }

                //UPDATE THE iModuleOptions Field
                try
                {
                    // Each dictionary update sits in its own empty catch so a failure does not
                    // stop the later ones. As in CreateUDFUserHist, 3 is written before 2, so an
                    // IDPOrdTx field ends at 2.
                    if ((FieldName.Contains("IDSOrdTx")) || (FieldName.Contains("IDInvTx")) ||
                        (FieldName.Contains("IDCrnTx")) || (FieldName.Contains("IDPOrdTx")))
                    {
                        sql = @"UPDATE _rtblUserDict
                                 SET iModuleOptions = 3
                                 WHERE cFieldName IN ('" + FieldName + @"') ";
                        DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                    }
                }
                catch { }
                try
                {
                    if ((FieldName.Contains("IDPOrdTx")))
                    {
                        sql = @"UPDATE _rtblUserDict
                                 SET iModuleOptions = 2
                                 WHERE cFieldName IN ('" + FieldName + @"') ";
                        DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                    }
                }
                catch { }
                try
                {
                    // Example: a name such as ucIDPOrdNote contains IDPOrd but not IDPOrdTx, so it
                    // gets 0.
                    if ((FieldName.Contains("IDPOrd")) && (!FieldName.Contains("IDPOrdTx")))
                    {
                        sql = @"UPDATE _rtblUserDict
                                 SET iModuleOptions = 0                                    
                                 WHERE cFieldName IN ('" + FieldName + @"') ";
                        DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                    }
                }
                catch { }

                //Set iBranchID to single instance mode.
                try
                {
                    sql = @"UPDATE _rtblUserDict
                                SET _rtblUserDict_iBranchID = 0
                                WHERE cFieldName IN ('" + FieldName + @"') ";
                    DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);
                }
                catch { }

                // Same rule as CreateUDFUserHist: refresh views only when the name was new to the
                // dictionary.
                if (dtC.Rows.Count == 0)
                {
                    //3. REFRESH ALL VIEWS TO THE NEW SCHEMA    
                    sql = @"DECLARE C CURSOR FOR
                        SELECT name FROM dbo.sysobjects WHERE Type = 'v' and Uid = 1
                        OPEN C
                        DECLARE @ViewName varchar(500)
                        FETCH NEXT FROM C INTO @ViewName
                        WHILE @@fetch_status = 0
                        BEGIN
                        	BEGIN TRY
                        		EXEC sp_refreshView @viewName
                        		PRINT 'Successfully refreshed: ' + @viewName
                        	END TRY
                        	BEGIN CATCH
                        		PRINT 'Failed to refresh: ' + @viewName
                        	END CATCH
                        	FETCH NEXT FROM C INTO @viewName
                        END
                        CLOSE C
                        DEALLOCATE C ";
                    DatabaseContext.ExecuteCommandNonQuery(sql, sqlConnection);

                    Log.Write("Successfully created UDF and refreshed views [" + FieldName + "] on table [" + TableName + "]", Color.Green, "CreateUDF", "", false);
                    Log.Write("Done.", Color.Green, "CreateUDF", "", false);
                }
                else
                {
                    // Reached when the dictionary row existed but the column was missing, or when
                    // several rows matched the name.
                    Log.Write("Successfully updated UDF [" + FieldName + "] on table [" + TableName + "]", Color.Green, "CreateUDF", "", false);
                }

            }
            catch (Exception ex)
            {
                Log.Write("Failed to create UDF [" + FieldName + "] on table [" + TableName + "]\r\nError:" + ex.Message, Color.Red, "CreateUDF", "", false);
            }
        }

        #region CreateGrid
        
        /// <summary>
        /// Six plain text cells, one per grid column; they are identical, so the add order does not
        /// matter. LoadPO_UDFs uses this row for text, int and double fields and writes column 2
        /// afterwards.
        /// </summary>
        private static DataGridViewRow GetTextRow()
        {
            DataGridViewRow row = new DataGridViewRow();

            DataGridViewTextBoxCell descriptionCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell valueCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell tableCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell orderNumCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell typeCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell();
            
            //Add cells to row
            row.Cells.Add(nameCell);
            row.Cells.Add(descriptionCell);
            row.Cells.Add(valueCell);
            row.Cells.Add(tableCell);
            row.Cells.Add(orderNumCell);
            row.Cells.Add(typeCell);
            return row;
        }

        /// <summary>
        /// Places the checkbox at index 2, the editable value column, already holding value. The
        /// other five text cells back the description and hidden columns.
        /// </summary>
        private static DataGridViewRow GetCheckBoxRow(bool value)
        {
            DataGridViewRow row = new DataGridViewRow();

            DataGridViewTextBoxCell descriptionCell = new DataGridViewTextBoxCell();

            DataGridViewCheckBoxCell checkBoxCell = new DataGridViewCheckBoxCell();
            checkBoxCell.Value = value;

            DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell tableCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell orderNumCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell typeCell = new DataGridViewTextBoxCell();

            //Add cells to row
            row.Cells.Add(nameCell);
            row.Cells.Add(descriptionCell);
            row.Cells.Add(checkBoxCell);
            row.Cells.Add(tableCell);
            row.Cells.Add(orderNumCell);
            row.Cells.Add(typeCell);
            return row;
        }

        /// <summary>
        /// Places a CalendarCell at index 2. value is parsed with the current culture, and text
        /// that does not parse, such as an empty string from a NULL, leaves the cell without a
        /// value instead of throwing.
        /// </summary>
        private static DataGridViewRow GetDateRow(string value)
        {
            DataGridViewRow row = new DataGridViewRow();

            DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell();

            CalendarCell dateCell = new CalendarCell();
            try
            {
                dateCell.Value = DateTime.Parse(value);
            }
            catch { }

            DataGridViewTextBoxCell descriptionCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell tableCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell orderNumCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell typeCell = new DataGridViewTextBoxCell();

            //Add cells to row
            row.Cells.Add(nameCell);
            row.Cells.Add(descriptionCell);
            row.Cells.Add(dateCell);
            row.Cells.Add(tableCell);
            row.Cells.Add(orderNumCell);
            row.Cells.Add(typeCell);
            return row;
        }

        /// <summary>
        /// Places a combo box at index 2 filled from values. The preselection is assigned only
        /// after the items are loaded and the cell is in the row.
        /// </summary>
        private static DataGridViewRow GetComboBoxRow(string[] values, string defaultValueToSelect)
        {

            DataGridViewRow row = new DataGridViewRow();

            DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell();

            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell();

            #region Add combobox values

            comboBoxCell.Items.AddRange(values);

            #endregion

            DataGridViewTextBoxCell tableCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell descriptionCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell orderNumCell = new DataGridViewTextBoxCell();
            DataGridViewTextBoxCell typeCell = new DataGridViewTextBoxCell();

            //Add cells to row
            row.Cells.Add(nameCell);
            row.Cells.Add(descriptionCell);
            row.Cells.Add(comboBoxCell);
            row.Cells.Add(tableCell);        
            row.Cells.Add(orderNumCell);
            row.Cells.Add(typeCell);

            comboBoxCell.Value = defaultValueToSelect;

            return row;
        }

        /// <summary>
        /// Fills gridUDFs with the purchase-order custom fields stored on InvNum for the row whose
        /// AutoIndex is documentId. Column 0 holds the field name, 1 the description and 2 the
        /// editable value; hidden columns 3 to 5 hold the table name, OrderNum and the type code.
        /// The grid is reset to zero rows first and stays empty when no such fields are defined.
        /// Uses DatabaseContext's default connection.
        /// </summary>
        public static void LoadPO_UDFs(DataGridView gridUDFs, int documentId)
        {
            //Setup UDF Grid
            gridUDFs.EditMode = DataGridViewEditMode.EditOnEnter;
            gridUDFs.AllowUserToAddRows = false;
            // Six columns match the six cells every row builder creates. Only the description and
            // value columns are shown, and only the value column is editable.
            gridUDFs.ColumnCount = 6;
            gridUDFs.Columns[0].ReadOnly = true;
            gridUDFs.Columns[1].ReadOnly = true;
            gridUDFs.RowCount = 0;
            gridUDFs.Columns[0].Visible = false;
            gridUDFs.Columns[3].Visible = false;
            gridUDFs.Columns[4].Visible = false;
            gridUDFs.Columns[5].Visible = false;
            // Each visible column gets half the grid width as measured now; later resizes do not
            // change it.
            gridUDFs.Columns[1].Width = gridUDFs.Width / 2;
            gridUDFs.Columns[1].HeaderText = "UDF";
            gridUDFs.Columns[2].Width = gridUDFs.Width / 2;
            gridUDFs.Columns[2].HeaderText = "Value";
            gridUDFs.ScrollBars = ScrollBars.Vertical;  

            //Add UDF's
                //// GET ALL UDFs

                string tableName = "InvNum";
                string IDPOrd = "IDPOrd";                
                string OrderNum = "OrderNum";
                string sqlSelect = "";

                // Builds the six prefixes uc, ui, uf, ud, ub and ul each joined to IDPOrd, quoted
                // for the IN list, for example 'ucIDPOrd'.
                string inString = "'" + "uc" + IDPOrd + "', '" + "ui" + IDPOrd + "', '" + "uf" + IDPOrd + "', '" + "ud" + IDPOrd + "', '" + "ub" + IDPOrd + "', '" + "ul" + IDPOrd + "'";

                // length is 8, the length of one prefix. ucIDPOrdRef gives LEFT(..., 8) = ucIDPOrd
                // and is picked up. A name starting ucIDPOrdTx also matches, because only the
                // first 8 characters are compared.
                int length = IDPOrd.Length + 2;
                string SQL = "SELECT cFieldName, cFieldDescription FROM _rtblUserDict WHERE cTableName = '" + tableName + "' AND LEFT(cFieldName, " + length + ") IN (" + inString + ")  ";
                DataTable dt = DatabaseContext.ExecuteCommandDataTable(SQL);
                ////Build SQL Select String
                
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Joins the names in dt order, so ucIDPOrdA then uiIDPOrdB becomes
                        // "ucIDPOrdA, uiIDPOrdB". That order is what ties dr2 column i to dt row i
                        // below.
                        sqlSelect = sqlSelect == string.Empty ? sqlSelect + dr["cFieldName"] : sqlSelect + ", " + dr["cFieldName"];
                    }
                }
                else
                {
                    return;
                }
                if (sqlSelect == "")
                {
                    return;
                }
                try
                {
                    // TOP 1 reads a single document row, with documentId inserted as a number.
                    SQL = "SELECT TOP 1 " + sqlSelect + " FROM " + tableName + " WHERE AutoIndex = " + documentId;
                    DataRow dr2 = DatabaseContext.ExecuteCommandSingleRow(SQL);
                    // Grid row i, dt row i and dr2 column i stay aligned only because each type
                    // branch adds exactly one row. A type code outside 0 to 5 leaves the grid one
                    // row short, so later cell writes fail into the message box.
                    for (int i = 0; i < dr2.ItemArray.Length; i++)
                    {
                        SQL = "SELECT iFieldType FROM _rtblUserDict WHERE cFieldName = '" + dt.Rows[i][0] + "'";
                        // This query is outside the per-field try. If the scalar comes back null,
                        // ToString throws NullReferenceException, and the outer catch empties the
                        // grid. Other exceptions here leave the method.
                        int fieldType = int.Parse(DatabaseContext.ExecuteCommandScalar(SQL).ToString());

                        try
                        {
                            // Each branch adds the row first and then writes column 2 at index i.
                            // A NULL column makes the cast throw, and the inner empty catch leaves
                            // the cell blank.
                            if (fieldType == 0) // TEXT
                            {
                                gridUDFs.Rows.Add(GetTextRow());
                                try
                                {
                                    gridUDFs[2, i].Value = (string)dr2[i];
                                }
                                catch { }
                            }
                            if (fieldType == (int)UDFValueTypes.Int) // INT
                            {
                                gridUDFs.Rows.Add(GetTextRow());
                                try
                                {
                                    // int and double values are shown as text, the double
                                    // formatted with the current culture.
                                    gridUDFs[2, i].Value = ((int)dr2[i]).ToString() ?? "";
                                }
                                catch { }
                            }
                            if (fieldType == (int)UDFValueTypes.Double) // DOUBLE
                            {
                                gridUDFs.Rows.Add(GetTextRow());
                                try
                                {
                                    gridUDFs[2, i].Value = ((double)dr2[i]).ToString() ?? "";
                                }
                                catch { }
                            }
                            if (fieldType == (int)UDFValueTypes.Date) // DATE
                            {
                                // The calendar cell first receives the parsed date, then is
                                // overwritten with a yyyy/MM/dd string; NULL or unparseable values
                                // end as an empty string.
                                gridUDFs.Rows.Add(GetDateRow(dr2[i].ToString()));
                                try
                                {
                                    DateTime dt2 = DateTime.Parse(dr2[i].ToString());
                                    gridUDFs[2, i].Value = dt2.ToString("yyyy/MM/dd");
                                }
                                catch
                                {
                                    gridUDFs[2, i].Value = "";
                                }
                            }
                            if (fieldType == (int)UDFValueTypes.Boolean) // BOOL
                            {
                                // A NULL bit value shows as an unticked box, so the row is still
                                // added and later rows stay aligned.
                                gridUDFs.Rows.Add(GetCheckBoxRow(dr2[i] is bool ticked && ticked));
                            }
                            if (fieldType == (int)UDFValueTypes.Lookup) // LOOKUP
                            {
                                SQL = "SELECT cLookupOptions FROM _rtblUserDict WHERE cFieldName = '" + dt.Rows[i][0] + "' ";
                                // cLookupOptions holds semicolon-separated choices, so
                                // "Open;Closed" gives two combo items, with the stored value
                                // preselected.
                                string comboValues = DatabaseContext.ExecuteCommandScalar(SQL).ToString();

                                gridUDFs.Rows.Add(GetComboBoxRow(comboValues.Split(';'), dr2[i].ToString()));
                                try
                                {
                                    gridUDFs[2, i].Value = (string)dr2[i];
                                }
                                catch { }
                            }
                            // Hidden columns keep the table name, the OrderNum column name, the
                            // field name and the type code with each row.
                            gridUDFs[3, i].Value = tableName;
                            gridUDFs[4, i].Value = OrderNum;
                            gridUDFs[0, i].Value = dt.Rows[i][0].ToString();
                            gridUDFs[5, i].Value = fieldType;                    
                            SQL = "SELECT cFieldDescription FROM _rtblUserDict WHERE cFieldName = '" + dt.Rows[i][0] + "'";
                            gridUDFs[1, i].Value = DatabaseContext.ExecuteCommandScalar(SQL).ToString();

                        }
                        catch (Exception f)
                        {
                            // Per-field errors are shown to the user, and the loop continues with
                            // the next field.
                            MessageBox.Show(f.Message);
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    gridUDFs.RowCount = 0;                   
                }
                gridUDFs.Refresh();
        }
        #endregion
    }
}
