/*
 * Carries a PassFailCriteriaRow and the DataRowAction applied to it as event data. Both are fixed
 * in the constructor and exposed only through read-only properties, so handlers cannot replace
 * them.
 */
using System;
using System.Data;

namespace ObteLix.ServiceLayer
{
    internal class PassFailCriteriaRowChangeEvent : EventArgs
    {
        private PassFailCriteriaRow eventRow;
        private DataRowAction eventAction;

        public PassFailCriteriaRowChangeEvent(PassFailCriteriaRow row, DataRowAction action)
        {
            this.eventRow = row;
            this.eventAction = action;
        }

        public PassFailCriteriaRow Row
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
