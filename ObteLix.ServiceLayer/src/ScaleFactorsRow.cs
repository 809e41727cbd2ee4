/*
 * Holds one named set of scale factors: a calibration factor plus ten chamber factors, with a
 * lazily created Guid key. Every property setter raises the inherited m_bChanged flag. The indexer
 * and GetScaleFactorsArray read the ten chamber values by zero-based position. Three overrides
 * return the insert, update and delete commands kept on AdminManager.Instance. When that slot is
 * null they build and prepare a new command on sqlConnection1. On every call they bind this
 * record's current field values by parameter index.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{
    /// <summary>
    /// Record holding a calibration factor and ten per-chamber scale factors, kept in the
    /// ScaleFactors table.
    /// </summary>
    public class ScaleFactorsRow : DBBaseRow
    {
        /// <summary>
        /// Guid.Empty here means no key has been assigned yet; the ID getter replaces it on first
        /// read.
        /// </summary>
        private Guid m_ID;
        private String m_Name;
        /// <summary>
        /// Every factor starts at 1.0 until it is set or loaded.
        /// </summary>
        private double m_CalFactor = 1.0;
        /// <summary>
        /// Chamber1 to Chamber10 correspond to indexer positions 0 to 9 and to the ScaleFactors
        /// columns of the same names.
        /// </summary>
        private double m_Chamber1 = 1.0;
        private double m_Chamber2 = 1.0;
        private double m_Chamber3 = 1.0;
        private double m_Chamber4 = 1.0;
        private double m_Chamber5 = 1.0;
        private double m_Chamber6 = 1.0;
        private double m_Chamber7 = 1.0;
        private double m_Chamber8 = 1.0;
        private double m_Chamber9 = 1.0;
        private double m_Chamber10 = 1.0;

        /// <summary>
        /// m_ID is left empty here, so a new record gets its key only when ID is first read or set.
        /// </summary>
        public ScaleFactorsRow()
            : base()
        {
            // Starting with an empty string means ToString and the Name parameter get a string,
            // not null, for a record whose name was never set.
            m_Name = "";
        }

        #region Properties

        /// <summary>
        /// Reading ID on a record without one creates an identifier and keeps it, so the first read
        /// fixes the key. The commands below read m_ID directly, so they use whatever value is held
        /// at that moment.
        /// </summary>
        public Guid ID
        {
            get
            {
                // After the first read m_ID is no longer Guid.Empty, so later reads return the
                // same key; the read itself does not set m_bChanged.
                if (m_ID == Guid.Empty)
                {
                    m_ID = GuidGenerator.NewGuid();
                }
                return m_ID;
            }
            // Assigning Guid.Empty clears the key, and the next read of ID then creates a
            // different one.
            set { m_ID = value; m_bChanged = true; }
        }
        public String Name
        {
            get { return m_Name; }
            // The flag is raised on any assignment, even when the value is unchanged, so writing
            // the same name still marks the record as changed.
            set { m_Name = value; m_bChanged = true; }
        }
        public double CalFactor
        {
            get { return m_CalFactor; }
            // Like every setter here, this only stores the value and flags the change; nothing
            // limits the range, so zero or negative factors are stored as given.
            set { m_CalFactor = value; m_bChanged = true; }
        }
        public double Chamber1
        {
            get { return m_Chamber1; }
            set { m_Chamber1 = value; m_bChanged = true; }
        }
        public double Chamber2
        {
            get { return m_Chamber2; }
            set { m_Chamber2 = value; m_bChanged = true; }
        }
        public double Chamber3
        {
            get { return m_Chamber3; }
            set { m_Chamber3 = value; m_bChanged = true; }
        }
        public double Chamber4
        {
            get { return m_Chamber4; }
            set { m_Chamber4 = value; m_bChanged = true; }
        }
        public double Chamber5
        {
            get { return m_Chamber5; }
            set { m_Chamber5 = value; m_bChanged = true; }
        }
        public double Chamber6
        {
            get { return m_Chamber6; }
            set { m_Chamber6 = value; m_bChanged = true; }
        }
        public double Chamber7
        {
            get { return m_Chamber7; }
            set { m_Chamber7 = value; m_bChanged = true; }
        }
        public double Chamber8
        {
            get { return m_Chamber8; }
            set { m_Chamber8 = value; m_bChanged = true; }
        }
        public double Chamber9
        {
            get { return m_Chamber9; }
            set { m_Chamber9 = value; m_bChanged = true; }
        }
        public double Chamber10
        {
            get { return m_Chamber10; }
            set { m_Chamber10 = value; m_bChanged = true; }
        }

        /// <summary>
        /// Copies Chamber1..Chamber10 into a zero-based array: element 0 is Chamber1 and element 9
        /// is Chamber10. CalFactor is not included.
        /// </summary>
        public Double[] GetScaleFactorsArray()
        {
            Double[] ScaleFactors = new Double[10];
            // Reading through the indexer keeps the position-to-chamber mapping in one place: the
            // loop asks for positions 0 to 9, and 0 yields m_Chamber1.
            for ( int i = 0; i < 10; i++ )
            {
                ScaleFactors[i] = this[i];
            }
            return ScaleFactors;
        }

        /// <summary>
        /// Zero-based index: 0 maps to Chamber1 and 9 to Chamber10. Indexes above 9 throw; negative
        /// indexes reach the default branch and return 0.
        /// </summary>
        public double this[int Index]
        {
            get
            {
                // Only the upper bound is checked. For example, Index 10 throws here, while Index
                // -1 passes and falls to the default case.
                if ( Index > 9 )
                {
                    throw new Exception("Scale Factor Index Out of range");
                }
                switch ( Index )
                {
                    case 0: return m_Chamber1;
                    case 1: return m_Chamber2;
                    case 2: return m_Chamber3;
                    case 3: return m_Chamber4;
                    case 4: return m_Chamber5;
                    case 5: return m_Chamber6;
                    case 6: return m_Chamber7;
                    case 7: return m_Chamber8;
                    case 8: return m_Chamber9;
                    case 9: return m_Chamber10;
                    // Only negative indexes can reach this branch, because anything above 9 has
                    // already thrown and 0 to 9 each have a case.
                    default: return 0;
                }
            }
        }

        #endregion

        #region SqlCeCommand creation overrides

        public override System.Data.SqlServerCe.SqlCeCommand GetInsertCommand()
        {
            // The command comes from AdminManager.Instance; a null slot means it has to be built
            // here with its text, connection and parameters.
            SqlCeCommand sqlC = AdminManager.Instance.sqlInsertScaleFactors;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                // There are 13 placeholders in this order: ID, Name, CalFactor, then Chamber1 to
                // Chamber10. Parameter indexes 0 to 12 below follow the same order.
                sqlC.CommandText =
                    "INSERT INTO ScaleFactors(ID, Name, CalFactor, Chamber1, Chamber2, Chamber3, Chamber4, Chamber5,"
                    + " Chamber6, Chamber7, Chamber8, Chamber9, Chamber10) "
                    + "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                // All three commands use the same sqlConnection1, so opening and closing that
                // connection is left to the caller.
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                // Each parameter gives a name, a SQL type, a size and a source column: 16 bytes
                // for the Guid, up to 50 characters for Name, and 8 bytes for each Float.
                sqlC.Parameters.Add(
                    new SqlCeParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@CalFactor", SqlDbType.Float, 8, "CalFactor"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber1", SqlDbType.Float, 8, "Chamber1"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber2", SqlDbType.Float, 8, "Chamber2"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber3", SqlDbType.Float, 8, "Chamber3"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber4", SqlDbType.Float, 8, "Chamber4"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber5", SqlDbType.Float, 8, "Chamber5"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber6", SqlDbType.Float, 8, "Chamber6"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber7", SqlDbType.Float, 8, "Chamber7"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber8", SqlDbType.Float, 8, "Chamber8"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber9", SqlDbType.Float, 8, "Chamber9"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber10", SqlDbType.Float, 8, "Chamber10"));
                // Prepare runs only after all 13 parameters exist, so their types and sizes are
                // fixed before the first execution.
                sqlC.Prepare();
            }
            // All 13 values are assigned on every call because the command object may be shared
            // between records.
            sqlC.Parameters[0].Value = m_ID;
            sqlC.Parameters[1].Value = m_Name;
            sqlC.Parameters[2].Value = m_CalFactor;
            sqlC.Parameters[3].Value = m_Chamber1;
            sqlC.Parameters[4].Value = m_Chamber2;
            sqlC.Parameters[5].Value = m_Chamber3;
            sqlC.Parameters[6].Value = m_Chamber4;
            sqlC.Parameters[7].Value = m_Chamber5;
            sqlC.Parameters[8].Value = m_Chamber6;
            sqlC.Parameters[9].Value = m_Chamber7;
            sqlC.Parameters[10].Value = m_Chamber8;
            sqlC.Parameters[11].Value = m_Chamber9;
            sqlC.Parameters[12].Value = m_Chamber10;

            // The same command object is returned with this record's values bound; running it is
            // left to the caller.
            return sqlC;
        }

        public override System.Data.SqlServerCe.SqlCeCommand GetUpdateCommand()
        {
            // The update command follows the same pattern of taking it from AdminManager or
            // building it, but with a different parameter order.
            SqlCeCommand sqlC = AdminManager.Instance.sqlUpdateScaleFactors;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                // The SET values take indexes 0 to 11 (Name, CalFactor, Chamber1 to Chamber10).
                // The identifier for WHERE is index 12, and Dirty is reset to its default.
                sqlC.CommandText =
                    "UPDATE ScaleFactors SET Name = ?, CalFactor = ?, Chamber1 = ?, Chamber2 = ?, Chamber3 = ?, "
                    + "Chamber4 = ?, Chamber5 = ?, Chamber6 = ?, Chamber7 = ?, Chamber8 = ?, Chamber9 = ?, "
                    + "Chamber10 = ?, Dirty = DEFAULT WHERE (ID = ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@CalFactor", SqlDbType.Float, 8, "CalFactor"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber1", SqlDbType.Float, 8, "Chamber1"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber2", SqlDbType.Float, 8, "Chamber2"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber3", SqlDbType.Float, 8, "Chamber3"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber4", SqlDbType.Float, 8, "Chamber4"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber5", SqlDbType.Float, 8, "Chamber5"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber6", SqlDbType.Float, 8, "Chamber6"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber7", SqlDbType.Float, 8, "Chamber7"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber8", SqlDbType.Float, 8, "Chamber8"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber9", SqlDbType.Float, 8, "Chamber9"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Chamber10", SqlDbType.Float, 8, "Chamber10"));
                // The key parameter is added last so that it sits at index 12, matching the final
                // placeholder in the WHERE clause.
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID",
                    DataRowVersion.Original, null));
                sqlC.Prepare();
            }
            // Values are bound by position, so indexes 0 to 11 must follow the SET order in the
            // command text exactly.
            sqlC.Parameters[0].Value = m_Name;
            sqlC.Parameters[1].Value = m_CalFactor;
            sqlC.Parameters[2].Value = m_Chamber1;
            sqlC.Parameters[3].Value = m_Chamber2;
            sqlC.Parameters[4].Value = m_Chamber3;
            sqlC.Parameters[5].Value = m_Chamber4;
            sqlC.Parameters[6].Value = m_Chamber5;
            sqlC.Parameters[7].Value = m_Chamber6;
            sqlC.Parameters[8].Value = m_Chamber7;
            sqlC.Parameters[9].Value = m_Chamber8;
            sqlC.Parameters[10].Value = m_Chamber9;
            sqlC.Parameters[11].Value = m_Chamber10;
            // The WHERE value is taken from m_ID as it is now, so if ID was reassigned after
            // loading, the update targets the new key. A never-read key is Guid.Empty here.
            sqlC.Parameters[12].Value = m_ID;

            return sqlC;
        }

        /// <summary>
        /// Deletes the row whose ID equals this record's current m_ID.
        /// </summary>
        public override System.Data.SqlServerCe.SqlCeCommand GetDeleteCommand()
        {
            // A single parameter at index 0 carries the key for the WHERE clause.
            SqlCeCommand sqlC = AdminManager.Instance.sqlDeleteScaleFactors;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                sqlC.CommandText =
                    "DELETE ScaleFactors WHERE (ID = ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID", DataRowVersion.Original, null));
                sqlC.Prepare();
            }
            // The key is bound from the field without going through the ID getter, so no key is
            // created here for a record that never had one.
            sqlC.Parameters[0].Value = m_ID;

            return sqlC;
        }

        #endregion

        /// <summary>
        /// Lists show the record by its name.
        /// </summary>
        public override string ToString()
        {
            // The result follows Name exactly: empty for a new record, and null if Name was set to
            // null.
            return m_Name;
        }
    }
}
