/*
 * Loads baseline records from a SQL Server Compact table through the shared connection held by
 * AdminManager.Instance, either one record looked up by its key or every record in the table. Both
 * public methods open that connection on entry and close it before returning, so each expects it
 * to be closed when called. Both fill their rows through the same private helper, which maps
 * columns by position.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;

namespace ObteLix.ServiceLayer
{
    public sealed class Baselines
    {
        public static BaselinesRow FindByID(Guid BaselineID)
        {
            AdminManager.Instance.sqlConnection1.Open();
            BaselinesRow row = null;

            SqlCeCommand sqlcomseek = new SqlCeCommand();
            sqlcomseek.Connection = AdminManager.Instance.sqlConnection1;
            // Seek only works in TableDirect mode with a named index; here the single seek value
            // is matched against the primary key index.
            sqlcomseek.IndexName = "PK_Baselines";
            sqlcomseek.CommandType = CommandType.TableDirect;
            sqlcomseek.CommandText = "Baselines";
            Object[] seekargs = new Object[1];
            seekargs[0] = BaselineID;

            SqlCeDataReader dr = sqlcomseek.ExecuteReader();
            try
            {
                // FirstEqual positions the reader on the first row whose key equals BaselineID and
                // returns whether one exists; Read then makes that row current.
                bool found = dr.Seek(DbSeekOptions.FirstEqual, seekargs);

                // No match leaves found false, so row stays null and the caller gets null rather
                // than an exception.
                if (found && !dr.IsClosed && dr.Read())
                {
                    row = new BaselinesRow();
                    ObjectFromDataReader(row, dr);
                }
            }
            catch (SqlCeException)
            {
            }
            finally
            {
                // The finally block closes the reader and the shared connection on every path,
                // including when a SqlCeException was caught above.
                if (dr != null && !dr.IsClosed)
                    dr.Close();
                AdminManager.Instance.sqlConnection1.Close();
            }

            return row;
        }

        public static BaselinesDataTable GetAll()
        {
            BaselinesDataTable table = new BaselinesDataTable();
            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand selectCmd = new SqlCeCommand("Baselines", AdminManager.Instance.sqlConnection1);
                selectCmd.CommandType = CommandType.TableDirect;
                // TableDirect with no index reads the whole table, so each row becomes one
                // BaselinesRow; an empty table yields an empty collection.
                SqlCeDataReader dr = selectCmd.ExecuteReader();

                if (!dr.IsClosed)
                {
                    while (dr.Read())
                    {
                        BaselinesRow row = new BaselinesRow();
                        ObjectFromDataReader(row, dr);
                        table.AddBaselinesRow(row);
                    }
                }
                if (!dr.IsClosed)
                    dr.Close();
            }
            finally
            {
                // Closing in finally releases the shared connection even if reading a row throws.
                AdminManager.Instance.sqlConnection1.Close();
            }
            return table;
        }

                private static void ObjectFromDataReader(BaselinesRow row, SqlCeDataReader dr)
        {
            
            // Columns are read by ordinal: 0 is the Guid key and 1 to 10 are the ten chamber
            // floats, so the table's column order must match this layout.
            row.ID = dr.GetGuid(0);
            row.Chamber1 = dr.GetFloat(1);
            row.Chamber2 = dr.GetFloat(2);
            row.Chamber3 = dr.GetFloat(3);
            row.Chamber4 = dr.GetFloat(4);
            row.Chamber5 = dr.GetFloat(5);
            row.Chamber6 = dr.GetFloat(6);
            row.Chamber7 = dr.GetFloat(7);
            row.Chamber8 = dr.GetFloat(8);
            row.Chamber9 = dr.GetFloat(9);
            row.Chamber10 = dr.GetFloat(10);
            
            // Clearing m_bChanged marks a freshly loaded row as unchanged from its stored values.
            row.m_bChanged = false;
        }


    }
}
