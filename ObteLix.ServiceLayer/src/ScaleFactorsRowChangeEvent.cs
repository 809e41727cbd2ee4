/*
 * Carries a ScaleFactorsRow and the DataRowAction applied to it as event data. Both are set once
 * in the constructor and only read afterwards through the properties.
 */
using System;
using System.Data;

namespace ObteLix.ServiceLayer
{
    internal class ScaleFactorsRowChangeEvent : EventArgs
    {
        private ScaleFactorsRow eventRow;
        private DataRowAction eventAction;

        public ScaleFactorsRowChangeEvent(ScaleFactorsRow row, DataRowAction action)
        {
            this.eventRow = row;
            this.eventAction = action;
        }

        public ScaleFactorsRow Row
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
