/*
 * Carries a ScheduleRow and the DataRowAction applied to it as event data. Both values are fixed
 * when the object is constructed and exposed only for reading.
 */
using System;
using System.Data;

namespace ObteLix.ServiceLayer
{
    internal class ScheduleRowChangeEvent : EventArgs
    {
        private ScheduleRow eventRow;
        private DataRowAction eventAction;

        public ScheduleRowChangeEvent(ScheduleRow row, DataRowAction action)
        {
            this.eventRow = row;
            this.eventAction = action;
        }

        public ScheduleRow Row
        {
            get
            {
                return this.eventRow;
            }
        }

        public DataRowAction Action
        {
            get
            {
                return this.eventAction;
            }
        }
    }
}
