/*
 * Carries a ScheduledExpDefsRow and the DataRowAction applied to it as event data. Both are set
 * once in the constructor and then exposed through read-only properties for event handlers.
 */
using System;
using System.Data;

namespace ObteLix.ServiceLayer
{
    internal class ScheduledExpDefsRowChangeEvent : EventArgs
    {
        private ScheduledExpDefsRow eventRow;
        private DataRowAction eventAction;

        public ScheduledExpDefsRowChangeEvent(ScheduledExpDefsRow row, DataRowAction action)
        {
            this.eventRow = row;
            this.eventAction = action;
        }

        public ScheduledExpDefsRow Row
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
