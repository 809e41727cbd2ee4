/*
 * Represents one day's entry in an exposure definition's schedule and builds the SQL Server
 * Compact commands that insert, update or delete it in the Schedule table by ID. Setting Position
 * writes through at once: -1 deletes the record and any non-negative value saves it.
 * ScheduleDataTable writes m_Position directly to avoid that write-through. Insert and update give
 * the row a new ID from GuidGenerator when it has none, and each command call copies the current
 * fields into its positional parameters.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{
    public class ScheduleRow : DBBaseRow
    {
        private Guid m_ID;
        private DayOfWeek m_DayOfWeek;
        private Guid m_ExpDefID;
        /// <summary>
        /// This field is internal so ScheduleDataTable can set a slot's position without running
        /// the Position setter. A value of -1 marks a day with no stored record.
        /// </summary>
        internal int m_Position;

        public Guid ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public DayOfWeek DayOfWeek
        {
            get { return m_DayOfWeek; }
            set { m_DayOfWeek = value; m_bChanged = true; }
        }
        public Guid ExpDefID
        {
            get { return m_ExpDefID; }
            set { m_ExpDefID = value; m_bChanged = true; }
        }
        public int Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                // When the value is unchanged the setter returns early, so assigning the same
                // position again makes no database call.
                if ( value == m_Position )
                    return;
                m_Position = value;
                m_bChanged = true;
                // For example, setting 2 on a placeholder saves it, and setting -1 afterwards
                // deletes it. A value below -1 only updates m_Position and m_bChanged.
                if ( value == -1 )
                    Delete();
                if ( value > -1 )
                    Save();
            }
        }

        public ExposureDefsRow ExposureDefsRow
        {
            get
            {
                return null;
            }
        }

        #region SqlCeCommand creation overrides

        public override System.Data.SqlServerCe.SqlCeCommand GetInsertCommand()
        {
            // Uses the AdminManager command when one is set; otherwise a new one is built and
            // prepared here. The parameter order must follow the order of the ? placeholders.
            SqlCeCommand sqlC = AdminManager.Instance.sqlInsertSchedule;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                sqlC.CommandText =
                    "INSERT INTO Schedule(ID, DayOfWeek, ExpDefID, Position) VALUES (?, ?, ?, ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@DayOfWeek", SqlDbType.Int, 4, "DayOfWeek"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@ExpDefID", SqlDbType.UniqueIdentifier, 16, "ExpDefID"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Position", SqlDbType.Int, 4, "Position"));
                sqlC.Prepare();
            }
            // A placeholder slot has no ID yet, so an ID is created just before the insert and
            // kept on the row for later updates and deletes.
            if ( m_ID == Guid.Empty )
            {
                m_ID = GuidGenerator.NewGuid();
            }
            sqlC.Parameters[0].Value = m_ID;
            // The day goes in as its numeric value, which ScheduleDataTable uses as the slot index
            // when it reads the record back.
            sqlC.Parameters[1].Value = m_DayOfWeek;
            sqlC.Parameters[2].Value = m_ExpDefID;
            sqlC.Parameters[3].Value = m_Position;

            return sqlC;
        }

        public override System.Data.SqlServerCe.SqlCeCommand GetUpdateCommand()
        {
            SqlCeCommand sqlC = AdminManager.Instance.sqlUpdateSchedule;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                // ID is bound last for the WHERE clause, and Dirty is reset to its column default
                // on each update.
                sqlC.CommandText =
                    "UPDATE Schedule SET DayOfWeek = ?, ExpDefID = ?, Position = ?, Dirty = DEFAULT WHERE (ID = ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@DayOfWeek", SqlDbType.Int, 4, "DayOfWeek"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@ExpDefID", SqlDbType.UniqueIdentifier, 16, "ExpDefID"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Position", SqlDbType.Int, 4, "Position"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID",
                    DataRowVersion.Original, null));
                sqlC.Prepare();
            }
            // Same ID rule as in the insert command.
            if ( m_ID == Guid.Empty )
            {
                m_ID = GuidGenerator.NewGuid();
            }
            sqlC.Parameters[0].Value = m_DayOfWeek;
            sqlC.Parameters[1].Value = m_ExpDefID;
            sqlC.Parameters[2].Value = m_Position;
            sqlC.Parameters[3].Value = m_ID;

            return sqlC;
        }

        public override System.Data.SqlServerCe.SqlCeCommand GetDeleteCommand()
        {
            SqlCeCommand sqlC = AdminManager.Instance.sqlDeleteSchedule;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                sqlC.CommandText =
                    "DELETE Schedule WHERE (ID = ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID", DataRowVersion.Original, null));
                sqlC.Prepare();
            }
            // The delete matches on ID only.
            sqlC.Parameters[0].Value = m_ID;

            return sqlC;
        }
        #endregion
    }
}
