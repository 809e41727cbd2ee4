/*
 * Carries one scheduled entry: a schedule ID, an exposure definition's ID and name, a position and
 * a day of week. The setters only store their values. Unlike the other row classes here, they do
 * not set m_bChanged, and this class builds no insert, update or delete command.
 */
using System;
using System.Data.SqlServerCe;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{
    public class ScheduledExpDefsRow : DBBaseRow
    {
        private Guid m_SchedID;
        private Guid m_ExpDefID;
        private String m_Name;
        private int m_Position;
        private DayOfWeek m_DayOfWeek;

        public Guid SchedID
        {
            get { return m_SchedID; }
            set { m_SchedID = value; }
        }
        public Guid ExpDefID
        {
            get { return m_ExpDefID; }
            set { m_ExpDefID = value; }
        }
        public String Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public int Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public DayOfWeek DayOfWeek
        {
            get { return m_DayOfWeek; }
            set { m_DayOfWeek = value; }
        }
    }
}
