/*
 * Reads records from the PassFailCriteria table of a SQL Server Compact database into typed rows.
 * FindByID returns the row for one ID or null, and GetAll returns every row in a
 * PassFailCriteriaDataTable. Both use the connection held by AdminManager.Instance: they open it,
 * read through a SqlCeDataReader and close it in a finally block, so it is closed again when the
 * call ends, even after an error. Each record is copied into its row by ObjectFromDataReader.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;

namespace ObteLix.ServiceLayer
{
    public sealed class PassFailCriteria
    {
        public static PassFailCriteriaRow FindByID(Guid PassFailCriteriaID)
        {
            AdminManager.Instance.sqlConnection1.Open();
            PassFailCriteriaRow row = null;
            try
            {
                // A parameterised query rather than a TableDirect seek, so no index name is needed
                // here.
                SqlCeCommand sqlcom = new SqlCeCommand("SELECT * FROM PassFailCriteria WHERE ID=@ID;", AdminManager.Instance.sqlConnection1);
                // Binding the Guid as a parameter keeps the value out of the SQL text.
                sqlcom.Parameters.AddWithValue("@ID", PassFailCriteriaID);

                SqlCeDataReader dr = sqlcom.ExecuteReader();
                // Only the first matching row is read; any further rows with the same ID are ignored.
                if (!dr.IsClosed && dr.Read())
                {
                    row = new PassFailCriteriaRow();
                
                    ObjectFromDataReader(row, dr);
                }
                if (!dr.IsClosed)
                    dr.Close();
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            // Null when no record has this ID; query errors are not caught here and reach the
            // caller after the finally has closed the connection.
            return row;
        }

        public static PassFailCriteriaDataTable GetAll()
        {
            PassFailCriteriaDataTable table = new PassFailCriteriaDataTable();
            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand selectCmd = new SqlCeCommand("PassFailCriteria", AdminManager.Instance.sqlConnection1);
                // TableDirect opens the table by name and returns all its rows without a SELECT
                // statement.
                selectCmd.CommandType = CommandType.TableDirect;
                SqlCeDataReader dr = selectCmd.ExecuteReader();

                if (!dr.IsClosed)
                {
                    // An empty table ends the loop at once and an empty PassFailCriteriaDataTable
                    // is returned.
                    while (dr.Read())
                    {
                        PassFailCriteriaRow row = new PassFailCriteriaRow();
                        ObjectFromDataReader(row, dr);
                        table.AddPassFailCriteriaRow(row);
                    }
                }
                if (!dr.IsClosed)
                    dr.Close();
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            return table;
        }

        /// <summary>
        /// Ordinals: 0 ID, 1 Name, 2 CaxHigh, 3 CaxLow, 4 SymmPct, 5 FlatPct; these follow the
        /// table's column order.
        /// </summary>
        private static void ObjectFromDataReader(PassFailCriteriaRow row, SqlCeDataReader dr)
        {
            
            row.ID = dr.GetGuid(0);
            // GetString throws on a NULL Name, which ends the whole GetAll call with no table
            // returned.
            row.Name = dr.GetString(1);
            row.CaxHigh = dr.GetDouble(2);
            row.CaxLow = dr.GetDouble(3);
            row.SymmPct = dr.GetDouble(4);
            row.FlatPct = dr.GetDouble(5);
                        
            // Cleared after all fields are set, so the row counts as unchanged once loaded.
            row.m_bChanged = false;
        }



    }
}
