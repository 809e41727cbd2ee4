using System;
using System.Text;
using System.Data.SqlServerCe;
using System.Data;

using ObteLix.Detector;

namespace ObteLix.ServiceLayer
{
    /// <summary>
    /// Exposure Def static data manipulation class.
    /// </summary>
    public sealed class ExposureDefs 
    {

        /// <summary>
        /// Find a DataRow in the database by its primary key.
        /// </summary>
        /// <param name="ExposureDefID">The desired ExposureDef ID</param>
        /// <returns>Return null if the ExposureDef could not be found!</returns>
        public static ExposureDefsRow  FindByID(System.Guid ExposureDefID)
        {
            AdminManager.Instance.sqlConnection1.Open();
            ExposureDefsRow row = null;
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("ExposureDefs", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                // The PK_ExposureDefs index is required for Seek on a TableDirect command; Seek then
                // positions the reader on the first matching key.
                cmd.IndexName = "PK_ExposureDefs";

                object[] parameters = new object[] { ExposureDefID };
                SqlCeDataReader dr = cmd.ExecuteReader();

                bool found = dr.Seek(DbSeekOptions.FirstEqual, parameters);

                // The row is read only when the Seek found the ID; otherwise null is returned.
                if (found && !dr.IsClosed && dr.Read())
                {
                    
                    row = new ExposureDefsRow();
                    ObjectFromDataReader(row, dr);
                }

                if (!dr.IsClosed) { dr.Close(); }
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            return row ;
            
        }

        /// <summary>
        /// Retrieve all the ExposureDefs from the database.
        /// </summary>
        /// <remarks>
        /// Obsolete.  Dont use!  Its too expensive!
        /// </remarks>
        public static ExposureDefsDataTable GetAll()
        {
            ExposureDefsDataTable table = new ExposureDefsDataTable();

            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("ExposureDefs", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                SqlCeDataReader dr = cmd.ExecuteReader();

                if (!dr.IsClosed)
                {

                    while (dr.Read()) 
                    {
                        ExposureDefsRow row = new ExposureDefsRow();
                        ObjectFromDataReader(row, dr);
                        table.AddExposureDefsRow(row); 
                    }
                }

                if (!dr.IsClosed) { dr.Close(); }
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            return table;
        }

        /// <summary>
        /// Get all the Exposure definitions for this machine
        /// </summary>
        /// <param name="MachineID"></param>
        /// <returns></returns>
        public static ExposureDefsDataTable Get(System.Guid MachineID)
        {
            ExposureDefsDataTable table = new ExposureDefsDataTable();

            try
            {
                int start = System.Environment.TickCount;

                AdminManager.Instance.sqlConnection1.Open();
                SqlCeCommand cmd = new SqlCeCommand( "ExposureDefs", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                cmd.IndexName = "FK_ExposureDefs_Machines";
                // Match restricts the reader to rows whose machine key equals MachineID; an
                // unknown ID gives an empty table.
                cmd.SetRange(DbRangeOptions.Match, new object[]{ MachineID }, null );
                


                SqlCeDataReader dr = cmd.ExecuteReader();
                
                if (!dr.IsClosed)
                {
                    while (dr.Read())
                    {
                        ExposureDefsRow row = new ExposureDefsRow();
                        ObjectFromDataReader(row, dr);
                        table.AddExposureDefsRow(row);
                    }
                }

                if (!dr.IsClosed) { dr.Close(); }
                
                
                // The connection is closed here and again in the finally block, so any failure
                // still closes it.
                AdminManager.Instance.sqlConnection1.Close();
            }
            catch (System.Exception ex)
            {
                // Errors are shown to the user and a partly filled or empty table is returned.
                System.Windows.Forms.MessageBox.Show("ExposureDefsDataTable::Get() " + ex.Message);
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }

            return table;

        }

        /// <summary>
        /// Create a new ExposureDefsRow from an open DbReader
        /// </summary>
        /// <remarks>
        /// Some database data types are encoded in string form.  Because conversions
        /// can't be done in the database, we do that here.
        /// </remarks>
        /// <param name="row"></param>
        /// <param name="dr"></param>
        private static void ObjectFromDataReader(ExposureDefsRow row, SqlCeDataReader dr)
        {
            // Column ordinals must match the physical column order of the ExposureDefs table; the
            // Dirty column added by the upgrade comes after ordinal 23 and is not read.
            row.ID = dr.GetGuid(0);
            row.Name = dr.GetString(1);
            row.MachineID = dr.GetGuid(2);
            row.Energy = dr.GetString(3);
            row.FieldSize = dr.GetString(4);
            row.MURate = dr.GetString(5);
            row.MUDose = dr.GetString(6);
            row.TrayMount = dr.GetBoolean(7);
            row.GantryAngle = dr.GetString(8);
            row.CollimatorAngle = dr.GetString(9);
            row.SSD = dr.GetString(10);
            row.SID = dr.GetString(11);
            row.Buildup = dr.GetString(12);
            // The backing field is set directly, bypassing any logic in the property setter.
            row.m_FrameRate = dr.GetInt32(13);
            row.StartTrig = (MeasurementTriggers)dr.GetInt32(14);
            row.StopTrig = (MeasurementTriggers)dr.GetInt32(15);
            row.DoseThreshold = dr.GetDouble(16);
            row.TimeLimit = dr.GetDouble(17);
            row.ChambersUsed = (ChamberCombinations)dr.GetInt32(18);
            row.ApplyADCF = dr.GetBoolean(19);
            row.AutoTempPress=dr.GetBoolean(20);
            row.ScaleFactorID =  dr.GetGuid(21);
            row.PassFailCriteriaID =  dr.GetGuid(22);
            row.BaselineID = dr.GetGuid(23);
            
            // Related rows are left null, so the objects are not loaded here.
            row.ScaleFactorsRow = null;
            row.PassFailCriteriaRow = null;
            row.BaselinesRow = null;

            // The flag is cleared last because the property setters above may set it.
            row.m_bChanged = false;
        }

    }

}
