/*
 * Loads ScaleFactors records, each with an ID, a Name, a CalFactor and ten chamber values, from a
 * SQL Server Compact database. FindByID seeks the primary-key index directly and returns one row
 * or null, while GetAll scans the whole table into a ScaleFactorsDataTable. Both use the
 * connection held by AdminManager.Instance, open it themselves and close it in finally, and both
 * copy each record with ObjectFromDataReader. They handle failure differently: FindByID lets
 * database errors reach the caller, while GetAll shows them in a message box and still returns its
 * table.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;

namespace ObteLix.ServiceLayer
{
    public sealed class ScaleFactors
    {
        public static ScaleFactorsRow FindByID(Guid ScaleFactorID)
        {
            // Not found if it's all zeros
            if (ScaleFactorID == Guid.Empty)
                return null;

            // The connection is opened only after the early return, so that path needs no cleanup.
            AdminManager.Instance.sqlConnection1.Open();
            ScaleFactorsRow row = null;
            try
            {
                SqlCeCommand sqlcomseek = new SqlCeCommand("ScaleFactors", AdminManager.Instance.sqlConnection1);
                sqlcomseek.CommandType = CommandType.TableDirect;
                // PK_ScaleFactors must exist on the table for Seek; its key is the ID passed in
                // seekargs.
                sqlcomseek.IndexName = "PK_ScaleFactors";
                Object[] seekargs = new Object[1];
                seekargs[0] = ScaleFactorID;

                SqlCeDataReader dr = sqlcomseek.ExecuteReader();
                // Seek returns false when no index key equals the ID, which leaves row null.
                bool found = dr.Seek(DbSeekOptions.FirstEqual, seekargs);

                if (found && !dr.IsClosed && dr.Read())
                {
                    row = new ScaleFactorsRow();
                    ObjectFromDataReader(row, dr);
                }

                if (!dr.IsClosed)
                    dr.Close();
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }


            return row;
        }

        public static ScaleFactorsDataTable GetAll()
        {
            ScaleFactorsDataTable table = new ScaleFactorsDataTable();
            // Errors are shown to the user and swallowed, so the caller may receive a partial or
            // empty table.
            try
            {
                // Open is inside the try, so a failure to open is also caught and shown here
                // instead of reaching the caller.
                AdminManager.Instance.sqlConnection1.Open();
                SqlCeCommand selectCmd = new SqlCeCommand("ScaleFactors", AdminManager.Instance.sqlConnection1);
                selectCmd.CommandType = CommandType.TableDirect;
                SqlCeDataReader dr = selectCmd.ExecuteReader();

                if (!dr.IsClosed)
                {
                    while (dr.Read())
                    {
                        ScaleFactorsRow row = new ScaleFactorsRow();
                        ObjectFromDataReader(row, dr);
                        table.AddScaleFactorsRow(row);
                    }
                }
                if (!dr.IsClosed)
                    dr.Close();
            }
            catch (Exception ex)
            {
                // Only the message is shown; execution then falls through to return whatever rows
                // were added before the error.
                MessageBox.Show("ScaleFactors.GetAll error: " + ex.Message);
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            return table;
        }


        /// <summary>
        /// Ordinals: 0 ID, 1 Name, 2 CalFactor, then chambers 1 to 10 at 3 to 12. A NULL Name makes
        /// GetString throw.
        /// </summary>
        private static void ObjectFromDataReader(ScaleFactorsRow row, SqlCeDataReader dr)
        {
            
            row.ID = dr.GetGuid(0);
            row.Name = dr.GetString(1);
            // Every column from here on is read with GetDouble, so each must hold a
            // double-precision value or the read throws.
            row.CalFactor = dr.GetDouble(2);
            row.Chamber1 = dr.GetDouble(3);
            row.Chamber2 = dr.GetDouble(4);
            row.Chamber3 = dr.GetDouble(5);
            row.Chamber4 = dr.GetDouble(6);
            row.Chamber5 = dr.GetDouble(7);
            row.Chamber6 = dr.GetDouble(8);
            row.Chamber7 = dr.GetDouble(9);
            row.Chamber8 = dr.GetDouble(10);
            row.Chamber9 = dr.GetDouble(11);
            row.Chamber10 = dr.GetDouble(12);
            

            // Reset after loading so the row starts unchanged.
            row.m_bChanged = false;
        }



    }
}
