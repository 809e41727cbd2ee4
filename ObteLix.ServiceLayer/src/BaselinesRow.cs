/*
 * Holds one baseline record of ten float chamber readings keyed by a Guid, and overrides DBBaseRow
 * to supply parameterized SQL Server CE insert, update and delete commands for it. Each command
 * comes from a shared slot on AdminManager.Instance when that slot is set; otherwise it is built
 * on the shared connection and prepared. The row's fields are then bound in the exact order of the
 * statement's ? placeholders. Chamber setters raise the inherited m_bChanged flag, and
 * BaselinesRowChangeEvent pairs a row with the DataRowAction applied to it.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Util;

namespace ObteLix.ServiceLayer 
{

	/// <summary>
	/// Represents strongly named DataRow class.
	/// </summary>
	public class BaselinesRow : DBBaseRow
	{
		/// <summary>
		/// A new row gets a fresh ID from GuidGenerator. The copy constructor overwrites it, while
		/// the null-argument path keeps it.
		/// </summary>
		private Guid	m_ID	= GuidGenerator.NewGuid();
		/// <summary>
		/// Every chamber starts at 100 unless copied or set, so a row built with no data holds ten
		/// readings of 100.
		/// </summary>
		private float	m_Chamber1	= 100;
		private float	m_Chamber2	= 100;
		private float	m_Chamber3	= 100;
		private float	m_Chamber4	= 100;
		private float	m_Chamber5	= 100;
		private float	m_Chamber6	= 100;
		private float	m_Chamber7	= 100;
		private float	m_Chamber8	= 100;
		private float	m_Chamber9	= 100;
		private float	m_Chamber10	= 100;

		/// <summary>
		/// Copies the ten chamber values, the ID and the inherited m_bDBCreated and m_bChanged
		/// flags, so the copy points at the same database record and keeps its pending state.
		/// Passing null leaves a new Guid and all chambers at 100.
		/// </summary>
		public BaselinesRow(BaselinesRow row) 
		{
			if (row == null)
				// empty class instance - useful for creating row structure
				return;

			// shallow structure copy
			m_Chamber1 =row.m_Chamber1;
			m_Chamber2 =row.m_Chamber2;
			m_Chamber3 =row.m_Chamber3;
			m_Chamber4 =row.m_Chamber4;
			m_Chamber5 =row.m_Chamber5;
			m_Chamber6 =row.m_Chamber6;
			m_Chamber7 =row.m_Chamber7;
			m_Chamber8 =row.m_Chamber8;
			m_Chamber9 =row.m_Chamber9;
			m_Chamber10 =row.m_Chamber10;

			m_ID = row.m_ID;
			m_bDBCreated = row.m_bDBCreated;
			m_bChanged = row.m_bChanged;
		}
		public BaselinesRow()
		{
		}
		/// <summary>
		/// Unlike the chamber setters, setting ID leaves m_bChanged untouched.
		/// </summary>
		public Guid ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}
		/// <summary>
		/// Each chamber setter sets m_bChanged even when the new value equals the old one.
		/// </summary>
		public float Chamber1
		{
			get
			{
				return m_Chamber1;
			}
			set
			{
				m_Chamber1 = value;
				m_bChanged = true;
			}
		}
		public float Chamber2
		{
			get
			{
				return m_Chamber2;
			}
			set
			{
				m_Chamber2 = value;
				m_bChanged = true;
			}
		}
		public float Chamber3
		{
			get
			{
				return m_Chamber3;
			}
			set
			{
				m_Chamber3 = value;
				m_bChanged = true;
			}
		}
		public float Chamber4
		{
			get
			{
				return m_Chamber4;
			}
			set
			{
				m_Chamber4 = value;
				m_bChanged = true;
			}
		}
		public float Chamber5
		{
			get
			{
				return m_Chamber5;
			}
			set
			{
				m_Chamber5 = value;
				m_bChanged = true;
			}
		}
		public float Chamber6
		{
			get
			{
				return m_Chamber6;
			}
			set
			{
				m_Chamber6 = value;
				m_bChanged = true;
			}
		}
		public float Chamber7
		{
			get
			{
				return m_Chamber7;
			}
			set
			{
				m_Chamber7 = value;
				m_bChanged = true;
			}
		}
		public float Chamber8
		{
			get
			{
				return m_Chamber8;
			}
			set
			{
				m_Chamber8 = value;
				m_bChanged = true;
			}
		}
		public float Chamber9
		{
			get
			{
				return m_Chamber9;
			}
			set
			{
				m_Chamber9 = value;
				m_bChanged = true;
			}
		}
		public float Chamber10
		{
			get
			{
				return m_Chamber10;
			}
			set
			{
				m_Chamber10 = value;
				m_bChanged = true;
			}
		}

		/// <summary>
		/// The ? markers are positional, so the parameters added below must follow this column
		/// order: ID first, then Chamber1 to Chamber10.
		/// </summary>
		private static string sqlInsert = "INSERT INTO Baselines(ID, Chamber1, Chamber2, Chamber3, Chamber4, Chamber5, Chamber6, Chamber7, Chamber8, Chamber9, Chamber10) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
		public override SqlCeCommand GetInsertCommand()
		{
			// Uses the shared command held by AdminManager.Instance when it is set. Otherwise it
			// builds one for this call on the shared connection and prepares it.
			SqlCeCommand tmpCommand = AdminManager.Instance.sqlInsertBaseline;
			if (tmpCommand == null) 
			{
			tmpCommand = new SqlCeCommand();
			tmpCommand.CommandText = sqlInsert;
			tmpCommand.Connection = AdminManager.Instance.sqlConnection1;
			tmpCommand.Parameters.Add(new SqlCeParameter("@ID", System.Data.SqlDbType.UniqueIdentifier, 16, "ID"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber1", System.Data.SqlDbType.Real, 4, "Chamber1"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber2", System.Data.SqlDbType.Real, 4, "Chamber2"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber3", System.Data.SqlDbType.Real, 4, "Chamber3"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber4", System.Data.SqlDbType.Real, 4, "Chamber4"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber5", System.Data.SqlDbType.Real, 4, "Chamber5"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber6", System.Data.SqlDbType.Real, 4, "Chamber6"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber7", System.Data.SqlDbType.Real, 4, "Chamber7"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber8", System.Data.SqlDbType.Real, 4, "Chamber8"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber9", System.Data.SqlDbType.Real, 4, "Chamber9"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber10", System.Data.SqlDbType.Real, 4, "Chamber10"));
			tmpCommand.Prepare();   
			}

			// Values are rebound by index on every call, so index 0 is the ID and indexes 1 to 10
			// are Chamber1 to Chamber10, matching the order in which the parameters were added.
			tmpCommand.Parameters[0].Value = m_ID;
			tmpCommand.Parameters[1].Value = m_Chamber1;
			tmpCommand.Parameters[2].Value = m_Chamber2;
			tmpCommand.Parameters[3].Value = m_Chamber3;
			tmpCommand.Parameters[4].Value = m_Chamber4;
			tmpCommand.Parameters[5].Value = m_Chamber5;
			tmpCommand.Parameters[6].Value = m_Chamber6;
			tmpCommand.Parameters[7].Value = m_Chamber7;
			tmpCommand.Parameters[8].Value = m_Chamber8;
			tmpCommand.Parameters[9].Value = m_Chamber9;
			tmpCommand.Parameters[10].Value = m_Chamber10;
		
			return tmpCommand;	
		}
		/// <summary>
		/// Unlike the insert, the ID comes last because it fills the WHERE clause. Dirty = DEFAULT
		/// resets that column to its default on every update.
		/// </summary>
		private static string sqlUpdate = "UPDATE Baselines SET Chamber1 = ?, Chamber2 = ?, Chamber3 = ?, Chamber4 = ?, Chamber5 = ?, Chamber6 = ?, Chamber7 = ?, Chamber8 = ?, Chamber9 = ?, Chamber10 = ?, Dirty = DEFAULT WHERE (ID = ?)";
		public override SqlCeCommand GetUpdateCommand()
		{
			SqlCeCommand tmpCommand = AdminManager.Instance.sqlUpdateBaseline;
			if (tmpCommand == null) 
			{
			tmpCommand = new SqlCeCommand();
			tmpCommand.CommandText = sqlUpdate;
			tmpCommand.Connection = AdminManager.Instance.sqlConnection1;
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber1", System.Data.SqlDbType.Real, 4, "Chamber1"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber2", System.Data.SqlDbType.Real, 4, "Chamber2"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber3", System.Data.SqlDbType.Real, 4, "Chamber3"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber4", System.Data.SqlDbType.Real, 4, "Chamber4"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber5", System.Data.SqlDbType.Real, 4, "Chamber5"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber6", System.Data.SqlDbType.Real, 4, "Chamber6"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber7", System.Data.SqlDbType.Real, 4, "Chamber7"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber8", System.Data.SqlDbType.Real, 4, "Chamber8"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber9", System.Data.SqlDbType.Real, 4, "Chamber9"));
			tmpCommand.Parameters.Add(new SqlCeParameter("@Chamber10", System.Data.SqlDbType.Real, 4, "Chamber10"));
			// This eleventh parameter, at index 10, fills the single ? in the WHERE clause.
			tmpCommand.Parameters.Add(new SqlCeParameter("@Original_ID", System.Data.SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID", System.Data.DataRowVersion.Original, null));
			tmpCommand.Prepare();   
			}

			tmpCommand.Parameters[0].Value = m_Chamber1;
			tmpCommand.Parameters[1].Value = m_Chamber2;
			tmpCommand.Parameters[2].Value = m_Chamber3;
			tmpCommand.Parameters[3].Value = m_Chamber4;
			tmpCommand.Parameters[4].Value = m_Chamber5;
			tmpCommand.Parameters[5].Value = m_Chamber6;
			tmpCommand.Parameters[6].Value = m_Chamber7;
			tmpCommand.Parameters[7].Value = m_Chamber8;
			tmpCommand.Parameters[8].Value = m_Chamber9;
			tmpCommand.Parameters[9].Value = m_Chamber10;
			// The ID is bound last, at index 10, so only the record whose ID equals m_ID receives
			// the new chamber values. If no record has that ID, no row is changed.
			tmpCommand.Parameters[10].Value = m_ID;

			return tmpCommand;	
		}
		
		/// <summary>
		/// Removes the record whose ID equals this row's ID.
		/// </summary>
		private static string sqlDelete = "DELETE Baselines WHERE (ID = ?)";
		public override SqlCeCommand GetDeleteCommand()
		{
			SqlCeCommand tmpCommand = AdminManager.Instance.sqlDeleteBaseline;
			if (tmpCommand == null) 
			{
				tmpCommand = new SqlCeCommand();
				tmpCommand.CommandText = sqlDelete;
				tmpCommand.Connection = AdminManager.Instance.sqlConnection1;
				tmpCommand.Parameters.Add(new SqlCeParameter("@Original_ID", System.Data.SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID", System.Data.DataRowVersion.Original, null));
				tmpCommand.Prepare();   
			}

			// Only the ID is bound; chamber values play no part in the delete.
			tmpCommand.Parameters[0].Value = m_ID;
		
			return tmpCommand;	
		}
	}

	#region BaselinesRowChangeEvent
	/// <summary>
	/// Row event argument class
	/// </summary>
	internal class BaselinesRowChangeEvent : EventArgs 
	{
		/// <summary>
		/// Both fields are set only by the constructor and are exposed read-only.
		/// </summary>
		private BaselinesRow eventRow;
		private DataRowAction eventAction;

		public BaselinesRowChangeEvent (BaselinesRow row, DataRowAction action) 
		{
			this.eventRow = row;
			this.eventAction = action;
		}

		public BaselinesRow Row 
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

	#endregion Class BaselinesRowChangeEvent
}
