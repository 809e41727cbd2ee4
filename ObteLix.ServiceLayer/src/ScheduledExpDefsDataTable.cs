/*
 * Holds ScheduledExpDefsRow objects in a CollectionBase list. FindByID matches on SchedID, not
 * ExpDefID, and returns the first match or null.
 */
using System;

namespace ObteLix.ServiceLayer
{
    public class ScheduledExpDefsDataTable : System.Collections.CollectionBase
    {
        public void AddScheduledExpDefsRow(Guid ID, Guid ExpDefID, String Name, int Position, DayOfWeek DayOfWeek)
        {
        }

        public ScheduledExpDefsRow FindByID(Guid ID)
        {
            foreach ( ScheduledExpDefsRow row in List )
            {
                if ( row.SchedID == ID )
                {
                    return row;
                }
            }
            return null;
        }
    }
}
