/*
 * Reads machine records through AdminManager's shared connection and fills ID, Name and
 * CalculationMethod from the first three columns. FindByID uses a parameterised SELECT. GetAll
 * walks the whole table with TableDirect. Both close the connection in finally and clear each
 * row's change flag, so a later Save won't write it back.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Detector;

namespace ObteLix.ServiceLayer
{
    /// <summary>
    /// Machines static data manipulation class.
    /// </summary>
    public sealed class Machines 
    {

        /// <summary>
        /// Find the MachinesRow with this ID
        /// </summary>
        /// <param name="MachineID">Unique machine ID</param>
        /// <returns></returns>
        public static MachinesRow FindByID(System.Guid MachineID) 
        {
            AdminManager.Instance.sqlConnection1.Open();
            MachinesRow row = null;
            try
            {
                // SELECT * relies on ID, Name and CalculationMethod being the first three columns.
                // The parameter keeps the ID out of the SQL text.
                SqlCeCommand cmd = new SqlCeCommand("SELECT * FROM Machines WHERE ID=@ID;", AdminManager.Instance.sqlConnection1);
                cmd.Parameters.Add("@ID", SqlDbType.UniqueIdentifier).Value = MachineID;

                SqlCeDataReader dr = cmd.ExecuteReader();
                // Only the first matching row is read. No match leaves row null, and null is
                // returned.
                if( !dr.IsClosed && dr.Read() )
                {
                    row = new MachinesRow();
                    row.ID = dr.GetGuid(0);
                    row.Name = dr.GetString(1);
                    // The stored integer is cast straight to the enum. C# accepts values with no
                    // matching member without error.
                    row.CalculationMethod = (CalculationMethods)dr.GetInt32(2);
                    row.m_bChanged = false;
                } 
            
                if( !dr.IsClosed) { dr.Close(); }
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            return row;
        }

        /// <summary>
        /// Get a MachinesRowCollection with all the Machines records
        /// in the Database.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// This operation can be expensive on the CE platform.
        /// </remarks>
        public static MachinesDataTable GetAll()
        {
            MachinesDataTable table = new MachinesDataTable();
            DateTime start = System.DateTime.Now;

            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("Machines", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;            
                SqlCeDataReader dr = cmd.ExecuteReader();

                if (!dr.IsClosed)
                {
                    while (dr.Read())
                    {
                        MachinesRow row = new MachinesRow();
                        row.ID = dr.GetGuid(0);
                        row.Name = dr.GetString(1);
                        row.CalculationMethod = (CalculationMethods)dr.GetInt32(2);
                        table.AddMachinesRow(row);
                        // The flag is cleared after the row is added to the table, so every loaded
                        // machine is treated as unchanged.
                        row.m_bChanged = false;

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
       
    }
}
