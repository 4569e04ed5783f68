/*
 * Tests DataAccess against a new sample database folder for each test. The tests cover loading a
 * table into a kept DataTable, then editing, saving and reloading it, and reading lists, scalars
 * and the schema. They also switch between a connection per call, a static connection and a
 * connection passed in. The extern alias lets the test build the OleDbConnection type of the
 * aliased assembly, which is the type setConnection accepts.
 */
extern alias formula;
using System;
using System.Collections;
using System.Data;
using System.IO;
using Formula;
using Xunit;

namespace Formula.Tests
{
    public class DataAccessTests
    {
        /// <summary>
        /// Creates a sample database in a new folder and points a DataAccess at its Main.mdb; dir
        /// goes back to the caller so a test can reuse the same files.
        /// </summary>
        static DataAccess OpenMain(out string dir)
        {
            dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DataAccess data = new DataAccess();
            data.setDbPath(dir + "\\Main.mdb");
            return data;
        }

        [Fact]
        public void TablesAreEditedSavedAndReloaded()
        {
            string dir;
            DataAccess data = OpenMain(out dir);
            // riferimentoTabella returns the table loaded under the name "Cans", so edits made to
            // it are the ones salvaDati writes.
            data.caricaTabella("SELECT * FROM Cans", "Cans");
            DataTable cans = data.riferimentoTabella("Cans");
            Assert.Equal(2, cans.Rows.Count);
            cans.Rows[0]["Description"] = "Litre";
            DataRow added = cans.NewRow();
            // Every bool column of the new row gets a value before the row is added.
            foreach (DataColumn column in cans.Columns)
                if (column.DataType == typeof(bool))
                    added[column] = false;
            added["ID"] = 3;
            added["Code"] = "10L";
            cans.Rows.Add(added);
            // Two rows, plus one added, minus this one deleted, leaves 2 rows to be stored.
            cans.Rows[1].Delete();
            data.salvaDati();
            data.ricaricaDati();

            // After ricaricaDati the same cans object shows the reloaded rows, so the edit and the
            // added row both reached the file.
            Assert.Equal(new object[] { "Litre", "10L" }, new object[] { cans.Rows[0]["Description"], cans.Rows[1]["Code"] });
            Assert.Equal(2, data.restituisciTabella("SELECT * FROM Cans").Rows.Count);
            // A name that was never loaded gives null rather than an exception.
            Assert.Null(data.riferimentoTabella("Other"));
        }

        [Fact]
        public void ListsScalarsAndSchema()
        {
            string dir;
            DataAccess data = OpenMain(out dir);
            // A query that fails leaves the connection closed for the next one.
            Assert.ThrowsAny<Exception>(() => data.restituisciDataReader("SELECT * FROM Missing"));
            // Only the first field of each row is listed, in ID order.
            ArrayList codes = data.caricaListaPrimoCampo("SELECT Code FROM Bases ORDER BY ID");
            Assert.Equal(new object[] { "BW", "BD" }, codes.ToArray());
            // Each row comes back as an object[] in select order, so index 1 is Code.
            ArrayList rows = data.caricaListaTuttiCampi("SELECT ID, Code FROM Cans ORDER BY ID");
            Assert.Equal("5L", ((object[])rows[1])[1]);
            Assert.Equal(2, Convert.ToInt32(data.eseguiScalare("SELECT MAX(ID) FROM Components")));
            DataTable schema = data.restituisciSchemaDb();
            // Select() with no filter returns every schema row; column 2 holds the table names.
            Assert.Contains("Config", new ArrayList(Array.ConvertAll(schema.Select(), r => r[2])).ToArray());
        }

        [Fact]
        public void StaticConnectionServesEveryCallUntilClosed()
        {
            string dir;
            DataAccess data = OpenMain(out dir);
            // From here until CloseStaticConnection, every call uses one open connection.
            data.OpenStaticConnection();
            data.eseguiNonQuery("UPDATE Cans SET Description = 'Small' WHERE ID = 1");
            WithNullDataReader reader = data.restituisciDataReader("SELECT Description FROM Cans WHERE ID = 1");
            Assert.True(reader.Read());
            Assert.Equal("Small", reader.GetString(0));
            reader.Close();
            // Closing a reader leaves the static connection open for the next call.
            Assert.Equal(2L, Convert.ToInt64(data.eseguiScalare("SELECT COUNT(*) FROM Cans")));
            data.CloseStaticConnection();
            // After the static connection closes, a per-call connection still reads the update, so
            // it was written to the file.
            Assert.Equal("Small", data.eseguiScalare("SELECT Description FROM Cans WHERE ID = 1"));

            // A connection handed in serves the calls after it.
            string other = Sample.NewFolder();
            Sample.Create(other, 2);
            // Calls after this one go to the second folder's database.
            data.setConnection(new formula::System.Data.OleDb.OleDbConnection { ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + other + "\\Main.mdb" });
            data.eseguiNonQuery("UPDATE Cans SET Description = 'Tiny' WHERE ID = 1");
            Assert.Equal("Tiny", data.eseguiScalare("SELECT Description FROM Cans WHERE ID = 1"));
            data.setDbPath(dir + "\\Main.mdb");
            // setDbPath switches back; "Small" shows the update to "Tiny" went only to the other
            // file.
            Assert.Equal("Small", data.eseguiScalare("SELECT Description FROM Cans WHERE ID = 1"));
        }
    }
}
