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

            AdminManager.Instance.sqlConnection1.Open();
            SqlCeCommand sqlcomseek = new SqlCeCommand("ScaleFactors", AdminManager.Instance.sqlConnection1);
            sqlcomseek.CommandType = CommandType.TableDirect;
            // PK_ScaleFactors must exist on the table for Seek; its key is the ID passed in
            // seekargs.
            sqlcomseek.IndexName = "PK_ScaleFactors";
            Object[] seekargs = new Object[1];
            seekargs[0] = ScaleFactorID;

            SqlCeDataReader dr = sqlcomseek.ExecuteReader();
            // Unlike Baselines.FindByID, nothing here catches a seek failure, so an exception
            // leaves the shared connection open.
            dr.Seek(DbSeekOptions.FirstEqual, seekargs);

            ScaleFactorsRow row = null;
            if (!dr.IsClosed && dr.Read())
            {
                row = new ScaleFactorsRow();
                ObjectFromDataReader(row, dr);
            }

            if (!dr.IsClosed)
                dr.Close();
            AdminManager.Instance.sqlConnection1.Close();


            return row;
        }

        public static ScaleFactorsDataTable GetAll()
        {
            ScaleFactorsDataTable a = new ScaleFactorsDataTable();
            // Errors are shown to the user and swallowed, so the caller may receive a partial or
            // empty table.
            try
            {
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
                        a.AddScaleFactorsRow(row);
                    }
                }
                if (!dr.IsClosed)
                    dr.Close();
                AdminManager.Instance.sqlConnection1.Close();
            }
            catch (Exception ex)
            {
                // If this runs, the connection may still be open because Close was skipped.
                MessageBox.Show("ScaleFactors.GetAll error: " + ex.Message);
            }
            return a;
        }


        /// <summary>
        /// Ordinals: 0 ID, 1 Name, 2 CalFactor, then chambers 1 to 10 at 3 to 12. A NULL Name makes
        /// GetString throw.
        /// </summary>
        private static void ObjectFromDataReader(ScaleFactorsRow row, SqlCeDataReader dr)
        {
            
            row.ID = dr.GetGuid(0);
            row.Name = dr.GetString(1);
            row.CalFactor = dr.GetFloat(2);
            row.Chamber1 = dr.GetFloat(3);
            row.Chamber2 = dr.GetFloat(4);
            row.Chamber3 = dr.GetFloat(5);
            row.Chamber4 = dr.GetFloat(6);
            row.Chamber5 = dr.GetFloat(7);
            row.Chamber6 = dr.GetFloat(8);
            row.Chamber7 = dr.GetFloat(9);
            row.Chamber8 = dr.GetFloat(10);
            row.Chamber9 = dr.GetFloat(11);
            row.Chamber10 = dr.GetFloat(12);
            

            // Reset after loading so the row starts unchanged.
            row.m_bChanged = false;
        }



    }
}
