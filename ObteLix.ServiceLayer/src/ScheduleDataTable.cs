/*
 * Loads the weekly schedule of one exposure definition as seven ScheduleRow slots, one per
 * DayOfWeek, where each slot's index equals the day's numeric value. Each slot starts as a
 * placeholder with Position -1. Rows stored in the Schedule table for that definition then
 * overwrite their day's slot with the stored ID and position. The day indexer and Delete both
 * depend on this fixed order.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.Common;
using System.Collections;
using ObteLix.Util;
using System.Windows.Forms;

namespace ObteLix.ServiceLayer
{

    public class ScheduleDataTable: CollectionBase
    {
        public ScheduleDataTable(Guid ExpDefID)
        {
            int watch = Environment.TickCount;
            int startAt;
            int day;
            ScheduleRow newRow;

            startAt = Environment.TickCount;
            InnerList.Capacity = 7;
            // Slot n holds day n, so slot 0 is Sunday and slot 6 is Saturday.
            for ( day = 0; day < 7; day++ )
            {
                newRow = new ScheduleRow();
                newRow.ExpDefID = ExpDefID;
                // m_Position is set directly so the Position setter, which deletes or saves, does
                // not run. m_bChanged is cleared afterwards because the DayOfWeek and ExpDefID
                // setters set it.
                newRow.m_Position = -1;
                newRow.DayOfWeek = ( DayOfWeek )day;
                newRow.m_bChanged = false;
                List.Add( newRow );
            }

            watch = Environment.TickCount;
            // The shared connection is opened here and closed in finally, so it is closed again
            // after the read whether the read succeeds or fails with a SqlCeException.
            AdminManager.Instance.sqlConnection1.Open();

            SqlCeCommand sqlCFindSchedule = new SqlCeCommand();
            sqlCFindSchedule.Connection = AdminManager.Instance.sqlConnection1;
            // TableDirect reads the Schedule table through the named index, and SetRange with
            // Match keeps only rows whose index key equals ExpDefID.
            sqlCFindSchedule.IndexName = "FK_Schedule_ExposureDefs";
            sqlCFindSchedule.CommandType = CommandType.TableDirect;
            sqlCFindSchedule.CommandText = "Schedule";
            sqlCFindSchedule.SetRange(DbRangeOptions.Match, new object[] { ExpDefID }, null);
            try
            {

                startAt = Environment.TickCount;
                SqlCeDataReader readerSchedule = sqlCFindSchedule.ExecuteReader();
                watch = Environment.TickCount;

                if ( !readerSchedule.IsClosed )
                {
                    while ( readerSchedule.Read() )
                    {
                        // Columns are read by ordinal: 0 as ID, 1 as day and 3 as position, so the
                        // table's column order must match. The stored day picks the slot. For
                        // example, a record with day 3 and position 2 fills List[3], Wednesday,
                        // with Position 2 and its ID.
                        int storedDay = readerSchedule.GetInt32(1);
                        Guid ID = readerSchedule.GetGuid(0);
                        int pos = readerSchedule.GetInt32(3);
                        ScheduleRow dayRow = ( ScheduleRow )List[storedDay];
                        dayRow.m_Position = pos;
                        dayRow.ID = ID;
                        dayRow.m_bChanged = false;
                        // Rows found in the database get the created flag; the placeholders do
                        // not.
                        dayRow.m_bDBCreated = true;
                    }
                }
                watch = Environment.TickCount;

                if ( !readerSchedule.IsClosed )
                    readerSchedule.Close();

            }
            catch ( System.Data.SqlServerCe.SqlCeException ex )
            {
                // On a database error the message is shown, and any slots not yet filled stay
                // placeholders.
                MessageBox.Show( "ScheduleDataTable Constructor: " + ex.Message );
            }
            finally
            {
                AdminManager.Instance.sqlConnection1.Close();
            }
        }

        internal int IndexOf(ScheduleRow row)
        {
            return List.IndexOf(row);
        }

        public ScheduleRow FindByID(Guid ID)
        {
            // Returns the first slot with that ID, or null when none matches.
            foreach ( ScheduleRow row in List )
            {
                if ( row.ID == ID )
                {
                    return row;
                }
            }
            return null;
        }

        public ScheduleRow this[DayOfWeek Day]
        {
            get
            {
                // Casts the day to its slot index, so DayOfWeek.Friday reads slot 5.
                return (ScheduleRow)List[(int)Day];
            }
        }

        /// <summary>
        /// The row leaves the database, and its slot stays as a placeholder with Position -1, so
        /// all seven days keep their places.
        /// </summary>
        public void Delete(Guid ID)
        {
            foreach ( ScheduleRow row in List )
            {
                if ( row.ID == ID )
                {
                    row.Delete();
                    // Setting m_Position directly, not through Position, keeps the setter from
                    // deleting the row a second time.
                    row.m_Position = -1;
                    break;
                }
            }
        }
    }
}
