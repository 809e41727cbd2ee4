/*
 * Reads exposure records through AdminManager's shared connection. Every method opens the
 * connection, then closes it in finally. FindByID seeks one key on the primary index. The Get
 * overloads scan a key range: one by exposure definition, one by definition and calendar day.
 * Count runs a SQL aggregate. Every row read is mapped by column position in ObjectFromDataReader,
 * which also marks the row unchanged so a later Save won't rewrite it.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;
using ObteLix.Detector;

namespace ObteLix.ServiceLayer
{
    /// <summary>
    /// A holder for static queries only; its methods keep no state between calls.
    /// </summary>
    public sealed class Exposures 
    {
        /// <summary>
        /// Find an exposure by primary key in the database.
        /// </summary>
        /// <param name="ExposureID"></param>
        /// <returns></returns>
        public static ExposuresRow FindByID(System.Guid ExposureID) 
        {
            // The open happens before the try, so if it fails there is no connection left open to
            // close.
            AdminManager.Instance.sqlConnection1.Open();
            ExposuresRow row = null;
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("Exposures", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                // TableDirect with a named index lets Seek jump straight to a key instead of
                // running SQL.
                cmd.IndexName = "PK_Exposures";
                object[] parameters = new object[] { ExposureID };
                SqlCeDataReader dr = cmd.ExecuteReader();
                // Seek returns false when no row has this ID. The method then returns null.
                bool found = dr.Seek(DbSeekOptions.FirstEqual, parameters);

                // Seek only positions the reader; Read is still needed to make the found row
                // current.
                if (found && !dr.IsClosed && dr.Read()) 
                {
                    row = new ExposuresRow();
                    ObjectFromDataReader(row, dr);
                }

                if (!dr.IsClosed) { dr.Close(); }
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
            return row;
        }

        /// <summary>
        /// Retrieve all the exposures from the database.
        /// </summary>
        /// <remarks>
        /// Obsolete.  Dont use!  Its too expensive!
        /// </remarks>
        public static ExposuresDataTable GetAll()
        {
            // When the table has no rows, this empty table is returned.
            ExposuresDataTable table = new ExposuresDataTable();

            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("Exposures", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                // With no index or range set, the reader walks every row in the table, so the cost
                // grows with the table.
                SqlCeDataReader dr = cmd.ExecuteReader();

                if (!dr.IsClosed)
                {

                    while (dr.Read()) 
                    {
                        ExposuresRow row = new ExposuresRow();
                        ObjectFromDataReader(row, dr);
                        table.AddExposuresRow(row); 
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
        /// Get all the Exposures for this ExposureDef 
        /// </summary>
        /// <param name="ExposureDefID"></param>
        /// <returns></returns>
        public static ExposuresDataTable Get(System.Guid ExposureDefID )
        {
            ExposuresDataTable table = new ExposuresDataTable();

            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("Exposures", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                // The Match range limits the reader to rows whose ExpDefID equals the given ID. An
                // unknown ID gives an empty table.
                cmd.IndexName = "FK_Exposures_ExposureDefs";
                object[] parameters = new object[] { ExposureDefID };
                cmd.SetRange(DbRangeOptions.Match, parameters, null);
            
            
                ExposuresRow row = null;
            
                SqlCeDataReader dr = cmd.ExecuteReader();
            
                if (!dr.IsClosed)
                {
                    while (dr.Read())
                    {
                        row = new ExposuresRow();
                        ObjectFromDataReader(row, dr);
                        table.AddExposuresRow(row);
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
        /// Get all the exposures for the specified ExposureDef and on
        /// the same day.  Note: any minutes seconds or hours are ignored.
        /// </summary>
        /// <param name="ExposureDefID"></param>
        /// <param name="Day"></param>
        /// <returns></returns>
        public static ExposuresDataTable Get(System.Guid ExposureDefID, DateTime Day)
        {
            ExposuresDataTable table = new ExposuresDataTable();

            AdminManager.Instance.sqlConnection1.Open();
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("Exposures", AdminManager.Instance.sqlConnection1);
                cmd.CommandType = CommandType.TableDirect;
                // This index exists only after UpgradeDatabase's version 0 step has created it.
                cmd.IndexName = "idx_ExposureDefs_DateStamp";
                object[] start, end;
                // Day.Date drops the time of day. For example, 14:30 on a date becomes 00:00 of
                // that date.
                start = new object[] { ExposureDefID, Day.Date };
                // The end key is the last tick of the day, and InclusiveEnd keeps it. For example,
                // Day 2:30 PM gives a range from 00:00:00 to 23:59:59.9999999 of that date.
                end = new object[] { ExposureDefID, Day.Date.AddDays(1).AddTicks(-1)};
                // Both keys carry the same ExposureDefID, so the range covers only that
                // definition's rows for that one day.
                cmd.SetRange(DbRangeOptions.InclusiveEnd, start, end);
                SqlCeDataReader dr = cmd.ExecuteReader();

                if (!dr.IsClosed)
                {
                    while( dr.Read() )
                    {
                        ExposuresRow row = new ExposuresRow();
                        ObjectFromDataReader(row, dr);
                        table.AddExposuresRow(row);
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
        /// Count the number of exposures for this exposure def.
        /// </summary>
        /// <param name="ExposureDefID"></param>
        /// <returns></returns>
        public static int Count(System.Guid ExposureDefID)
        {
            int count = 0;
            AdminManager.Instance.sqlConnection1.Open();            
            try
            {
                // A SQL aggregate is used here because TableDirect can only return rows.
                SqlCeCommand cmd = new SqlCeCommand("SELECT COUNT(ID) FROM Exposures WHERE ExpDefID=@ExpDefID;", AdminManager.Instance.sqlConnection1);
                cmd.Parameters.Add("@ExpDefID", SqlDbType.UniqueIdentifier).Value = ExposureDefID;
                SqlCeDataReader dr = cmd.ExecuteReader();
            
                // COUNT always returns one row. A definition with no exposures therefore gives 0,
                // which is also the default above.
                if( !dr.IsClosed && dr.Read() )
                {
                    count = dr.GetInt32(0);
                }

                if (!dr.IsClosed) { dr.Close(); }
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }

            return count;  
        }

        /// <summary>
        /// Create a new ExposuresRow from an open DbReader
        /// </summary>
        /// <remarks>
        /// Some database data types are encoded in string form.  Because conversions
        /// can't be done in the database, we do that here.
        /// </remarks>
        /// <param name="row"></param>
        /// <param name="dr"></param>
        private static void ObjectFromDataReader(ExposuresRow row, SqlCeDataReader dr)
        {
            // Columns are read by position, so positions 0 to 28 must match the table layout. A
            // column inserted before them would shift every later field.
            row.ID = dr.GetGuid(0);
            row.ExpDefID = dr.GetGuid(1);            
            row.DateStamp = dr.GetDateTime(2);   
            row.Temperature = dr.GetDouble(3);
            row.Pressure = dr.GetDouble(4);
            row.Chamber1 = dr.GetDouble(5);
            row.Chamber2 = dr.GetDouble(6);
            row.Chamber3 = dr.GetDouble(7);
            row.Chamber4 = dr.GetDouble(8);
            row.Chamber5 = dr.GetDouble(9);
            row.Chamber6 = dr.GetDouble(10);
            row.Chamber7 = dr.GetDouble(11);
            row.Chamber8 = dr.GetDouble(12);
            row.Chamber9 = dr.GetDouble(13);
            row.Chamber10 = dr.GetDouble(14);
            row.CaxHigh = dr.GetDouble(15);
            row.CaxLow = dr.GetDouble(16);
            row.SymmPct = dr.GetDouble(17);
            row.FlatPct = dr.GetDouble(18);
            row.CaxPass = dr.GetBoolean(19);
            row.SymmXPass = dr.GetBoolean(20);
            row.SymmYPass = dr.GetBoolean(21);
            row.FlatXPass = dr.GetBoolean(22);
            row.FlatYPass = dr.GetBoolean(23);
            row.SymmetryX = dr.GetDouble(24);
            row.SymmetryY = dr.GetDouble(25);
            row.FlatnessX = dr.GetDouble(26);
            row.FlatnessY = dr.GetDouble(27);
            row.BaselineID = dr.GetGuid(28);

            // Clearing the flag means Save does nothing for a freshly loaded row unless it is
            // marked changed again.
            row.m_bChanged = false;
        }


    }
}
