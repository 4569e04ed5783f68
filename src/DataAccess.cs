/*
 * Wraps one OleDb connection, command, data adapter and data set to run SQL against an Access
 * database, or against Excel workbooks or dBASE files once a set...Path method rewrites the
 * connection string. Query methods return a DataTable, lists of row values, a scalar or a live
 * reader. caricaTabella keeps tables in the shared DataSet, so salvaDati and ricaricaDati can
 * write back or refill the first one through the adapter's last select command. Each call normally
 * opens and closes the connection itself. Between OpenStaticConnection and CloseStaticConnection
 * the flag bIsStaticOpened keeps it open, and those open and close steps are skipped.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;
using System.Collections;


// classe per accedere al database access
namespace Formula
{
   public  class DataAccess
    {
        private OleDbConnection myConnection;
        private OleDbCommand myCommand;
        private OleDbDataAdapter myDataAdapter;
        private OleDbCommandBuilder myCommandBuilder;
        private DataSet myDataSet;
        /// <summary>
        /// One reader wrapper shared by the reader methods: each call rebinds its myOleDB, so the
        /// object returned by restituisciDataReader is the same one the next list query reuses, and
        /// it should be finished before that query runs.
        /// </summary>
        private WithNullDataReader myDataReader = new WithNullDataReader();

        /// <summary>
        /// True only between a successful OpenStaticConnection and CloseStaticConnection; while
        /// set, methods neither open nor close myConnection, and setDbPath leaves the connection
        /// string as it is.
        /// </summary>
        private bool bIsStaticOpened;
       
        public DataAccess()
        {
            myConnection = new OleDbConnection();
            myCommand = new OleDbCommand();
            myDataAdapter = new OleDbDataAdapter();
            myCommandBuilder = new OleDbCommandBuilder();
            myDataSet = new DataSet();

            // The connection string is prefix + database path + suffix from the global settings;
            // setDbPath later rebuilds it with only the middle part replaced.
            myConnection.ConnectionString = globalVariables.Settings.stConnPrefix +
                                              globalVariables.Settings.stConnDbPath + globalVariables.Settings.stConnSuffix;
            myCommand.Connection = myConnection;

        }

        /// <summary>
        /// Only myCommand is rebound here, because restituisciTabella builds the adapter's command
        /// from myConnection on each call. bIsStaticOpened is not changed, so the new connection is
        /// treated as statically open or not, just as the old one was.
        /// </summary>
        public void setConnection(OleDbConnection pConnection)
        {
            myConnection = pConnection;
            myCommand.Connection = myConnection;
        }

        public void setDbAccess2007(string pDbPath)
        {
            // Uses the ACE 12.0 provider, which also reads .accdb files; unlike setDbPath it does
            // not check bIsStaticOpened.
            myConnection.ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;" +
              "Data Source=" + pDbPath + ";"
              + "Persist Security Info=False";
        }

        /// <summary>
        /// Only the database path changes; the prefix and suffix come from the global settings.
        /// An open static connection keeps its database until CloseStaticConnection.
        /// </summary>
        public void setDbPath(string pDbPath)
        {
            // Assigning ConnectionString on an open OleDbConnection throws, and this check avoids
            // that.
            if (!bIsStaticOpened)
                myConnection.ConnectionString = globalVariables.Settings.stConnPrefix + pDbPath + globalVariables.Settings.stConnSuffix;
        }

        public void setXLSPath(string pXLSPath) {
            setXLSPath(pXLSPath, true, false);
        }
        public void setXLSPathWrite(string pXLSPath) {
            setXLSPath(pXLSPath, true, true);
        }

        public void setXLSPath(string pXLSPath, bool pHeader,bool pWrite)
        {
            string _header;
            // HDR=YES makes the first sheet row supply the column names, and ReadOnly=False is
            // added only for writing.
            if (pHeader)
                _header = ";HDR=YES";
            else
                _header = ";HDR=NO";
            string _write;
            if (pWrite)
                _write = ";ReadOnly=False";
            else
                _write = "";

            // The write branch leaves out IMEX=1 and returns at once.
            if (pWrite)
            {
                myConnection.ConnectionString = 
                "Provider=Microsoft.Jet.OLEDB.4.0;" +
                "    Data Source=" + pXLSPath +
                ";Extended Properties=    \"Excel 8.0" + _header + _write + ";\"";
                return;
            }
            myConnection.ConnectionString =
              "Provider=Microsoft.Jet.OLEDB.4.0;" +
                  "    Data Source=" + pXLSPath +
                  ";Extended Properties=    \"Excel 8.0" + _header + _write + ";IMEX=1\"";
            myConnection.ConnectionString =
            "Provider=Microsoft.ACE.OLEDB.12.0;" +
                  "    Data Source=" + pXLSPath +
                  ";Extended Properties=    \"Excel 12.0" + _header + _write + ";\"";

        }

      public void setXLSXPath(string pXLSXPath) {
          setXLSXPath(pXLSXPath, true, false);
      }
      public void setXLSXPathWrite(string pXLSXPath) {
          setXLSXPath(pXLSXPath, true, true);
      }

      public void setXLSXPath(string pXLSXPath, bool pHeader, bool pWrite)
      {
          string _header;
          if (pHeader)
              _header = ";HDR=YES";
          else
              _header = ";HDR=NO";
          string _write;
          if (pWrite)
              _write = ";ReadOnly=False";
          else
              _write = "";

          // Same flags as setXLSPath, always with the ACE 12.0 provider and Excel 12.0 format;
          // only the read branch appends IMEX=1.
          if (pWrite)
          {
              myConnection.ConnectionString =
              "Provider=Microsoft.ACE.OLEDB.12.0;" +
                    "    Data Source=" + pXLSXPath +
                    ";Extended Properties=    \"Excel 12.0" + _header + _write + ";\"";
              return;
          }
          myConnection.ConnectionString =
            "Provider=Microsoft.ACE.OLEDB.12.0;" +
                "    Data Source=" + pXLSXPath +
                ";Extended Properties=    \"Excel 12.0" + _header + _write + ";IMEX=1\"";

      }
        public void setDBFPath(string pDBFPath)
        {
            // Targets dBASE tables through the VFPOLEDB provider in DBF source mode, with the
            // header and IMEX flags fixed.
            myConnection.ConnectionString =
          "Provider=VFPOLEDB.1;" +
                 "SourceType=DBF;" +
              "    Data Source=" + pDBFPath +
              ";Extended Properties=    \"dBASE 5.0;HDR=YES;IMEX=1\"";
        }


       public DataTable restituisciTabella(string stSql)
        {
            DataTable myDataTable = new DataTable();
            try
            {
                // The adapter keeps this SelectCommand after the call, and salvaDati and
                // ricaricaDati later use it for Tables[0]. A query with no rows still gives a
                // table with its columns.
                myDataAdapter.SelectCommand =  new OleDbCommand(stSql, myConnection);
                    myDataAdapter.Fill(myDataTable);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!bIsStaticOpened)
                    myConnection.Close();
            }
            
            return myDataTable;
        }

       public void caricaTabella(string stSql)
       {
           // Only the first table added to myDataSet is the one salvaDati and ricaricaDati work
           // on.
           myDataSet.Tables.Add(restituisciTabella(stSql));
       }

       public void caricaTabella(string stSql,string tableName)
       {
           DataTable table = restituisciTabella(stSql);
           table.TableName = tableName;
           // Adding a name already present in myDataSet makes Tables.Add throw.
           myDataSet.Tables.Add(table);
       }
      
       public DataTable riferimentoTabella(string tableName)
       {
           // Returns null instead of throwing when no table of that name was loaded.
           if (myDataSet.Tables[tableName] != null)
               return myDataSet.Tables[tableName];
           return null;
       }


       public ArrayList caricaListaTuttiCampi(string stSql)
       {
           ArrayList myList = new ArrayList ();
            try
            {
		    	if (!bIsStaticOpened)
                     myConnection.Open();
                try
                {
                    myCommand.CommandText = stSql;
                    myDataReader.myOleDB = myCommand.ExecuteReader();

                     object[] values ;
                    // FieldCount is read once. For example, SELECT a, b over 3 rows yields a list
                    // of 3 arrays, each holding 2 values.
                    int iCamp = myDataReader.FieldCount;
                    while( myDataReader.Read())
                    {
                        // A fresh array per row is required; reusing one would leave every list
                        // entry pointing at the same array, which would hold the last row.
                        values =new object[iCamp];
                        myDataReader.GetValues(values);
                        myList.Add(values);
                    }
                    myDataReader.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (!bIsStaticOpened)
                        myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return myList;
        }

        public ArrayList caricaListaPrimoCampo(string stSql)
        {
            ArrayList myList = new ArrayList ();
            try
            {
		    	if (!bIsStaticOpened)
                    myConnection.Open();
                
                try
                {
                    myCommand.CommandText = stSql;
                    myDataReader.myOleDB = myCommand.ExecuteReader();


                    // Keeps column 0 of each row, so SELECT id, name over 4 rows gives a list of 4
                    // ids.
                    while (myDataReader.Read())
                        myList.Add(myDataReader.GetValue(0));

                     
                    myDataReader.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if(!bIsStaticOpened)
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return myList;
        }



        public object eseguiScalare(string stSql)
        {
            object  myObj= new object();
            try
            {
		    	if (!bIsStaticOpened)
                    myConnection.Open();
                try
                {
                    myCommand.CommandText = stSql;
                    // ExecuteScalar returns the first column of the first row, or null when the
                    // query returns no rows.
                    myObj = myCommand.ExecuteScalar();
                }
                catch (Exception )
                {
                     
                }
                finally
                {
                    if(!bIsStaticOpened)
                    myConnection.Close();
                }
            }
            catch (Exception )
            {
            }

            return myObj;
        }

        public void eseguiNonQuery(string stSql)
        {
            try
            {
		    	if (!bIsStaticOpened)
                    myConnection.Open();
                try
                {
                    myCommand.CommandText = stSql;
                    // The shared myCommand also carries any parameters added by the overload
                    // below.
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (!bIsStaticOpened)
                        myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Runs stSql with its "?" placeholders bound, in order, to pValues.
        /// </summary>
        public void eseguiNonQuery(string stSql, params object[] pValues)
        {
            // OleDb binds parameters by position, so the "?" name only fills the slot, and the
            // values must follow the placeholder order in stSql.
            foreach (object value in pValues)
                myCommand.Parameters.AddWithValue("?", value);
            try
            {
                eseguiNonQuery(stSql);
            }
            finally
            {
                // Clearing in finally keeps these values off the shared myCommand, which the other
                // methods reuse, even when the statement fails.
                myCommand.Parameters.Clear();
            }
        }

        public WithNullDataReader restituisciDataReader(string stSql)
        {
            try
            {
		    	if (!bIsStaticOpened)
                    myConnection.Open();
                myCommand.CommandText = stSql;
                // With CloseConnection, closing the returned reader also closes the connection
                // opened above; in static mode a plain reader leaves the connection open.
                if (!bIsStaticOpened)
                    myDataReader.myOleDB = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                else
                    myDataReader.myOleDB = myCommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                // No reader exists to close the connection opened above.
                if (!bIsStaticOpened)
                    myConnection.Close();
                throw ex;
            }
            return myDataReader;
        }

       public DataTable restituisciSchemaDb()
        {
            DataTable myDataTable;

            try
            {
		    	if (!bIsStaticOpened)
                myConnection.Open();
                // The restrictions are catalog, schema, table name and type. Only the type is
                // fixed, to "TABLE", so views and system tables are left out.
                myDataTable = myConnection.GetOleDbSchemaTable(
               OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!bIsStaticOpened)
                myConnection.Close();
            }
            return myDataTable;
        }
      
        public void salvaDati()
        {
            try
            {
                // The builder attaches itself to the adapter and generates INSERT, UPDATE and
                // DELETE from its last SelectCommand. The brackets quote Access names that contain
                // spaces or reserved words.
                OleDbCommandBuilder objCommandBuilder = new OleDbCommandBuilder(myDataAdapter);
                objCommandBuilder.QuotePrefix = "[";
                objCommandBuilder.QuoteSuffix = "]";
                // Only the first table of the data set is written, so it must come from the query
                // last run through restituisciTabella; with no table loaded, Tables[0] throws.
                DataTable myDataTable = myDataSet.Tables[0];

                myDataAdapter.Update(myDataTable);
           }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!bIsStaticOpened)
                    myConnection.Close();
            }
        }
       
        public void ricaricaDati()
        {
            try
            {
                // Clearing first keeps Fill from adding the rows a second time when the table has
                // no primary key; the refill reuses the adapter's last select command.
                myDataSet.Tables[0].Clear();
                myDataAdapter.Fill(myDataSet.Tables[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!bIsStaticOpened)
                    myConnection.Close();
            }
        }

        public void OpenStaticConnection()
        {
            try
            {
            myConnection.Open();
            // The flag is set only after Open succeeds, and calling this on a connection that is
            // already open makes Open throw.
            bIsStaticOpened =true;
            }
            catch (Exception ex )
            {
                throw ex;
            }
        }
        
        public void CloseStaticConnection()
        {
            try
            {
                // Close on an already closed connection does nothing, so the flag is cleared
                // either way.
                myConnection.Close();
                bIsStaticOpened = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
