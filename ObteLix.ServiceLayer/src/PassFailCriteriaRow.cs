/*
 * Holds one pass/fail criteria record in memory and builds the SQL Server Compact commands that
 * insert, update or delete it by its ID. Each command comes from the AdminManager singleton when
 * one is set there; otherwise a new command is created and prepared on AdminManager's shared
 * connection sqlConnection1. Either way, the row's current field values are copied into the
 * parameters before the command is returned, so the command matches the row's state at the time of
 * that call. Every setter except ID sets the inherited m_bChanged flag.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{
    public class PassFailCriteriaRow : DBBaseRow
    {
        private string m_Name;
        private double m_CaxHigh;
        private double m_CaxLow;
        private double m_SymmPct;
        private double m_FlatPct;
        /// <summary>
        /// A new row gets a fresh ID from GuidGenerator as soon as it is constructed, so it already
        /// has a key for the insert command.
        /// </summary>
        private Guid m_ID = GuidGenerator.NewGuid();

        public PassFailCriteriaRow()
            : base()
        {
            // Name starts empty rather than null, so ToString and the @Name parameter get a string
            // on a new row.
            m_Name = "";
        }

        #region Properties

        public Guid ID
        {
            get { return m_ID; }
            // Unlike the other setters, this one leaves m_bChanged untouched.
            set { m_ID = value; }
        }
        public String Name
        {
            get { return m_Name; }
            set { m_Name = value; m_bChanged = true; }
        }
        public double CaxHigh
        {
            get { return m_CaxHigh; }
            set { m_CaxHigh = value; m_bChanged = true; }
        }
        public double CaxLow
        {
            get { return m_CaxLow; }
            set { m_CaxLow = value; m_bChanged = true; }
        }
        public double SymmPct
        {
            get { return m_SymmPct; }
            set { m_SymmPct = value; m_bChanged = true; }
        }
        public double FlatPct
        {
            get { return m_FlatPct; }
            set { m_FlatPct = value; m_bChanged = true; }
        }

        #endregion

        #region SqlCeCommand creation overrides

        public override System.Data.SqlServerCe.SqlCeCommand GetInsertCommand()
        {
            // The command held on AdminManager is used when it is set; otherwise a new one is
            // built and prepared here.
            SqlCeCommand sqlC = AdminManager.Instance.sqlInsertPassFailCriteria;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                // SQL Server Compact binds ? placeholders by position, so the parameters must be
                // added in the same order as the column list.
                sqlC.CommandText =
                    "INSERT INTO PassFailCriteria(ID, Name, CaxHigh, CaxLow, SymmPct, FlatPct) VALUES (?, ?, ?, ?, ?, ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@CaxHigh", SqlDbType.Float, 8, "CaxHigh"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@CaxLow", SqlDbType.Float, 8, "CaxLow"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@SymmPct", SqlDbType.Float, 8, "SymmPct"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@FlatPct", SqlDbType.Float, 8, "FlatPct"));
                sqlC.Prepare();
            }
            // Values are assigned on every call, whether the command was cached or just built, and
            // by index: 0 is ID and 5 is FlatPct, matching the Add order above.
            sqlC.Parameters[0].Value = m_ID;
            sqlC.Parameters[1].Value = m_Name;
            sqlC.Parameters[2].Value = m_CaxHigh;
            sqlC.Parameters[3].Value = m_CaxLow;
            sqlC.Parameters[4].Value = m_SymmPct;
            sqlC.Parameters[5].Value = m_FlatPct;

            return sqlC;
        }

        public override System.Data.SqlServerCe.SqlCeCommand GetUpdateCommand()
        {
            SqlCeCommand sqlC = AdminManager.Instance.sqlUpdatePassFailCriteria;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                // ID is bound last because the WHERE clause follows the SET list. Dirty is reset
                // to its column default on every update, with no parameter needed.
                sqlC.CommandText =
                    "UPDATE PassFailCriteria SET Name = ?, CaxHigh = ?, CaxLow = ?, SymmPct = ?, FlatPct = ?, Dirty = DEFAULT WHERE (ID = ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@CaxHigh", SqlDbType.Float, 8, "CaxHigh"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@CaxLow", SqlDbType.Float, 8, "CaxLow"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@SymmPct", SqlDbType.Float, 8, "SymmPct"));
                sqlC.Parameters.Add(
                    new SqlCeParameter("@FlatPct", SqlDbType.Float, 8, "FlatPct"));
                // The source column and DataRowVersion.Original arguments only matter when a data
                // adapter fills the value; here Value is assigned directly below.
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID",
                    DataRowVersion.Original, null));
                sqlC.Prepare();
            }
            sqlC.Parameters[0].Value = m_Name;
            sqlC.Parameters[1].Value = m_CaxHigh;
            sqlC.Parameters[2].Value = m_CaxLow;
            sqlC.Parameters[3].Value = m_SymmPct;
            sqlC.Parameters[4].Value = m_FlatPct;
            // Index 5 is the WHERE key, so a row whose ID matches no stored record updates
            // nothing.
            sqlC.Parameters[5].Value = m_ID;

            return sqlC;
        }

        public override System.Data.SqlServerCe.SqlCeCommand GetDeleteCommand()
        {
            SqlCeCommand sqlC = AdminManager.Instance.sqlDeletePassFailCriteria;
            if ( sqlC == null )
            {
                sqlC = new SqlCeCommand();
                // The delete matches on ID alone; the other fields are not compared.
                sqlC.CommandText =
                    "DELETE PassFailCriteria WHERE (ID = ?)";
                sqlC.Connection = AdminManager.Instance.sqlConnection1;
                sqlC.Parameters.Add(
                    new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID", DataRowVersion.Original, null));
                sqlC.Prepare();
            }
            sqlC.Parameters[0].Value = m_ID;

            return sqlC;
        }

        #endregion

        /// <summary>
        /// List controls and string formatting show the row by its name.
        /// </summary>
        public override string ToString()
        {
            return m_Name;
        }
    }
}
