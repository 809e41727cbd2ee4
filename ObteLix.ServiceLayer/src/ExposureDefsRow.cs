/*
 * Holds in-memory records for exposure definitions and machines, and writes them to a SQL Server
 * Compact database through parameterized insert, update and delete commands. Each row class keeps
 * its values in private fields. Every property setter marks the row changed through the inherited
 * m_bChanged flag, and the Get*Command overrides copy those fields into positional parameters.
 * ExposureDefsRow refers to machine, scale factor, pass/fail criteria and baseline rows by Guid
 * and resolves each one lazily on first read, substituting a new row when the lookup finds
 * nothing. The CollectionBase tables search, delete and save their rows by ID, and an exposure row
 * can also append itself as comma-separated text to a file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Collections;
using System.Security;

using System.Data.SqlServerCe;
using System.Data.SqlClient;

using ObteLix.Detector;

namespace ObteLix.ServiceLayer
{

	/// <summary>
	/// Stores one exposure definition. Text settings such as Energy or GantryAngle are kept as
	/// strings and written unchanged to NVarChar(50) columns, while the trigger and ChambersUsed
	/// enums are written to Int columns.
	/// </summary>
	public class ExposureDefsRow : DBBaseRow, IComparable
	{
		/// <summary>
		/// Every new row gets a fresh Guid when it is constructed, so it has a key before its first
		/// insert. Assigning ID replaces the key and marks the row changed.
		/// </summary>
		private System.Guid m_ID = ObteLix.Util.GuidGenerator.NewGuid();
		private string m_Name;
		private System.Guid m_MachineID;
		private string m_Energy;
		private string m_FieldSize;
		private string m_MURate;
		private string m_MUDose;
		private bool m_TrayMount;
		private string m_GantryAngle;
		private string m_CollimatorAngle;
		private string m_SSD;
		private string m_SID;
		private string m_Buildup;
		/// <summary>
		/// Holds the frame rate in detector ticks, not seconds, and the insert and update commands
		/// store this raw tick count. Because the field is internal, other code in the assembly can
		/// read or set ticks directly without marking the row changed.
		/// </summary>
		internal int m_FrameRate;
		private MeasurementTriggers m_StartTrig;
		private MeasurementTriggers m_StopTrig;
		private double m_DoseThreshold;
		private double m_TimeLimit;
		private ChamberCombinations m_ChambersUsed;
		private bool m_ApplyADCF;
		private bool m_AutoTempPress;
		/// <summary>
		/// These are the persisted foreign keys. The cached row objects below only serve reads, and
		/// the commands always write these IDs.
		/// </summary>
		private System.Guid m_ScaleFactorID;
		private System.Guid m_PassFailCriteriaID;
        private System.Guid m_BaselineID;

		/// <summary>
		/// Lazily filled caches for the referenced rows; null means the row has not been looked up
		/// yet.
		/// </summary>
		private MachinesRow m_MachineRow;
		private ScaleFactorsRow m_ScaleFactorRow;
		private PassFailCriteriaRow m_PassFailCriteriaRow;
		private ScheduleDataTable m_Schedule;
        private BaselinesRow m_BaselinesRow;
		
		/// <summary>
		/// Starts the text fields as empty strings so that ToString, SaveToFile and the commands
		/// see values rather than null. Buildup is not set here and stays null until it is
		/// assigned.
		/// </summary>
		public ExposureDefsRow()
		{
			m_Name = "";
			m_Energy = "";
			m_FieldSize = "";
			m_MUDose = "";
			m_MURate = "";
			m_GantryAngle = "";
			m_CollimatorAngle = "";
			m_SSD = "";
			m_SID = "";
		}

		/// <summary>
		/// Returns the name, so a row appears as its name wherever it is turned into text.
		/// </summary>
		public override string ToString()
		{
			return m_Name;
		}


		public System.Guid ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
				// Each setter in this class raises the changed flag even when the new value equals
				// the old one.
				m_bChanged = true;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				m_bChanged = true;
			}
		}

		public System.Guid MachineID
		{
			get
			{
				return m_MachineID;
			}
			set
			{
				m_MachineID = value;
				m_bChanged = true;
			}
		}

		public string Energy
		{
			get
			{
				return m_Energy;
			}
			set
			{
				m_Energy = value;
				m_bChanged = true;
			}
		}

		public string FieldSize
		{
			get
			{
				return m_FieldSize;
			}
			set
			{
				m_FieldSize = value;
				m_bChanged = true;
			}
		}

		public string MURate
		{
			get
			{
				return m_MURate;
			}
			set
			{
				m_MURate = value;
				m_bChanged = true;
			}
		}

		public string MUDose
		{
			get
			{
				return m_MUDose;
			}
			set
			{
				m_MUDose = value;
				m_bChanged = true;
			}
		}

		public bool TrayMount
		{
			get
			{
				return m_TrayMount;
			}
			set
			{
				m_TrayMount = value;
				m_bChanged = true;
			}
		}

		public string GantryAngle
		{
			get
			{
				return m_GantryAngle;
			}
			set
			{
				m_GantryAngle = value;
				m_bChanged = true;
			}
		}

		public string CollimatorAngle
		{
			get
			{
				return m_CollimatorAngle;
			}
			set
			{
				m_CollimatorAngle = value;
				m_bChanged = true;
			}
		}

		public string SSD
		{
			get
			{
				return m_SSD;
			}
			set
			{
				m_SSD = value;
				m_bChanged = true;
			}
		}

		public string SID
		{
			get
			{
				return m_SID;
			}
			set
			{
				m_SID = value;
				m_bChanged = true;
			}
		}

		public string Buildup
		{
			get
			{
				return m_Buildup;
			}
			set
			{
				m_Buildup = value;
				m_bChanged = true;
			}
		}

		public double FrameRate
		{
			get
			{
				// Converts the stored int tick count back to seconds through the detector helper.
				return DetectorBase.TicksToSecs((long) m_FrameRate);
			}
			set
			{
				// Narrows the converted tick count to int with a plain cast. In an unchecked
				// context, a count outside the int range is not rejected and is stored as a
				// different value.
				m_FrameRate = (int) DetectorBase.SecsToTicks(value);
				m_bChanged = true;
			}
		}

		public MeasurementTriggers StartTrig
		{
			get
			{
				return m_StartTrig;
			}
			set
			{
				m_StartTrig = value;
				m_bChanged = true;
			}
		}

		public MeasurementTriggers StopTrig
		{
			get
			{
				return m_StopTrig;
			}
			set
			{
				m_StopTrig = value;
				m_bChanged = true;
			}
		}

		public double DoseThreshold
		{
			get
			{
				return m_DoseThreshold;
			}
			set
			{
				m_DoseThreshold = value;
				m_bChanged = true;
			}
		}

		public double TimeLimit
		{
			get
			{
				return m_TimeLimit;
			}
			set
			{
				m_TimeLimit = value;
				m_bChanged = true;
			}
		}

		public ChamberCombinations ChambersUsed
		{
			get
			{
				return m_ChambersUsed;
			}
			set
			{
				m_ChambersUsed = value;
				m_bChanged = true;
			}
		}

		public bool ApplyADCF
		{
			get
			{
				return m_ApplyADCF;
			}
			set
			{
				m_ApplyADCF = value;
				m_bChanged = true;
			}
		}

		public bool AutoTempPress
		{
			get
			{
				return m_AutoTempPress;
			}
			set
			{
				m_AutoTempPress = value;
				m_bChanged = true;
			}
		}

		public System.Guid ScaleFactorID
		{
			get
			{
				return m_ScaleFactorID;
			}
			set
			{
				m_ScaleFactorID = value;
				// Dropping the cached row makes the next ScaleFactorsRow read look up the new ID
				// instead of returning the row for the old one.
				m_ScaleFactorRow = null;
				m_bChanged = true;
			}
		}

		public System.Guid PassFailCriteriaID
		{
			get
			{
				return m_PassFailCriteriaID;
			}
			set
			{
				m_PassFailCriteriaID = value;
				// Clears the cache for the same reason as ScaleFactorID, so PassFailCriteriaRow
				// follows the new ID.
				m_PassFailCriteriaRow = null;
				m_bChanged = true;
			}
		}

        public Guid BaselineID
        {
            get
            {
                return m_BaselineID;
            }
            // Clearing the cached row makes the next BaselinesRow read look up the new ID.
            set
            {
                m_BaselineID = value;
                m_BaselinesRow = null;
                m_bChanged = true;
            }
        }

		public MachinesRow MachinesRow
		{
			get
			{
				// Looks the machine up once and caches the result. If the lookup returns null, a
				// new blank MachinesRow is cached and m_MachineID is replaced by that row's
				// generated ID, without marking this row changed. For example, an exposure whose
				// MachineID matches no machine gets a fresh ID here, and that new ID is what a
				// later update writes once some setter marks the row changed.
				if (m_MachineRow == null)
				{
					m_MachineRow = Machines.FindByID(m_MachineID);
					if (m_MachineRow == null)
					{
						m_MachineRow = new MachinesRow();
						m_MachineID = m_MachineRow.ID;
					}
				}
				return m_MachineRow;
			}
			set
			{
				// Replaces only the cached object and leaves m_MachineID as it was, so the stored
				// key follows MachineID, not this setter.
				m_MachineRow = value;
			}
		}

		public PassFailCriteriaRow PassFailCriteriaRow
		{
			get
			{
				// Uses the same lazy lookup as MachinesRow: a miss caches a new criteria row and
				// adopts its ID.
				if (m_PassFailCriteriaRow == null)
				{
					m_PassFailCriteriaRow = PassFailCriteria.FindByID(m_PassFailCriteriaID);
					if (m_PassFailCriteriaRow == null)
					{
						m_PassFailCriteriaRow = new PassFailCriteriaRow();
						m_PassFailCriteriaID = m_PassFailCriteriaRow.ID;
					}
				}
				return m_PassFailCriteriaRow;
			}
			set
			{
				// As with the machine setter, only the cache changes, and PassFailCriteriaID keeps
				// its old value.
				m_PassFailCriteriaRow = value;
			}
		}

		public ScaleFactorsRow ScaleFactorsRow
		{
			get
			{
				if (m_ScaleFactorRow == null)
				{
					// A miss substitutes a new ScaleFactorsRow and adopts its ID, so later saves
					// write that ID.
					m_ScaleFactorRow = ScaleFactors.FindByID(m_ScaleFactorID);
					if (m_ScaleFactorRow == null)
					{
						m_ScaleFactorRow = new ScaleFactorsRow();
						m_ScaleFactorID = m_ScaleFactorRow.ID;
					}
				}
				return m_ScaleFactorRow;
			}
			set
			{
				m_ScaleFactorRow = value;
				// Unlike the machine and criteria setters, a non-null row also updates the stored
				// ID. Assigning null leaves the ID unchanged, so the next read looks it up again.
				if (m_ScaleFactorRow != null)
				{
					m_ScaleFactorID = m_ScaleFactorRow.ID;
				}
			}
		}

		public ScheduleDataTable Schedule
		{
			get
			{
				// Built on first read from the row's current ID. If ID changes afterwards, the
				// cached table is not rebuilt.
				if (m_Schedule == null)
				{
					m_Schedule = new ScheduleDataTable(this.ID);
				}
				return m_Schedule;
			}
			set
			{
				m_Schedule = value;
			}
		}

    	public BaselinesRow BaselinesRow
		{
			get
			{
				if (m_BaselinesRow == null)
				{
					m_BaselinesRow = Baselines.FindByID(m_BaselineID);
					if (m_BaselinesRow == null)
					{
						m_BaselinesRow = new BaselinesRow();
					}
					// Sits outside the miss branch, so the ID is resynced from the cached row
					// after every fresh lookup, whether the row was found or newly created.
					m_BaselineID = m_BaselinesRow.ID;
				}
				return m_BaselinesRow;
			}
			set
			{
				// Null clears the cache but keeps the ID, so the next read looks up the same
				// baseline again.
				m_BaselinesRow = value;
				if (m_BaselinesRow != null)
				{
					m_BaselineID = m_BaselinesRow.ID;
				}
			}
		}

		public override SqlCeCommand GetInsertCommand()
		{
			// Takes the prepared command from the shared AdminManager when it has one, and
			// otherwise builds and prepares its own. The command built here is not stored back in
			// that field, so while the field stays null every call builds and prepares a new one.
			SqlCeCommand cmd = AdminManager.Instance.sqlInsertExposureDefs;
			if (cmd == null)
			{
				cmd = new SqlCeCommand();
				// SQL CE binds the ? markers by position, in the order the parameters are added.
				// Each Add below must therefore follow the column list, and the index assignments
				// after this block depend on that order.
				cmd.CommandText = "INSERT INTO ExposureDefs(ID, Name, MachineID, Energy, FieldSize, MURate, MUDose, TrayMount, GantryAngle, CollimatorAngle, SSD, SID, Buildup, FrameRate, StartTrig, StopTrig, DoseThreshold, TimeLimit, ChambersUsed, ApplyADCF, AutoTempPress, ScaleFactorID, PassFailCriteriaID, BaselineID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
				cmd.Connection = AdminManager.Instance.sqlConnection1;
				cmd.Parameters.Add(new SqlCeParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID"));
				cmd.Parameters.Add(new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
				cmd.Parameters.Add(new SqlCeParameter("@MachineID", SqlDbType.UniqueIdentifier, 16, "MachineID"));
				cmd.Parameters.Add(new SqlCeParameter("@Energy", SqlDbType.NVarChar, 50, "Energy"));
				cmd.Parameters.Add(new SqlCeParameter("@FieldSize", SqlDbType.NVarChar, 50, "FieldSize"));
				cmd.Parameters.Add(new SqlCeParameter("@MURate", SqlDbType.NVarChar, 50, "MURate"));
				cmd.Parameters.Add(new SqlCeParameter("@MUDose", SqlDbType.NVarChar, 50, "MUDose"));
				cmd.Parameters.Add(new SqlCeParameter("@TrayMount", SqlDbType.Bit, 1, "TrayMount"));
				cmd.Parameters.Add(new SqlCeParameter("@GantryAngle", SqlDbType.NVarChar, 50, "GantryAngle"));
				cmd.Parameters.Add(new SqlCeParameter("@CollimatorAngle", SqlDbType.NVarChar, 50, "CollimatorAngle"));
				cmd.Parameters.Add(new SqlCeParameter("@SSD", SqlDbType.NVarChar, 50, "SSD"));
				cmd.Parameters.Add(new SqlCeParameter("@SID", SqlDbType.NVarChar, 50, "SID"));
				cmd.Parameters.Add(new SqlCeParameter("@Buildup", SqlDbType.NVarChar, 50, "Buildup"));
				cmd.Parameters.Add(new SqlCeParameter("@FrameRate", SqlDbType.Int, 4, "FrameRate"));
				cmd.Parameters.Add(new SqlCeParameter("@StartTrig", SqlDbType.Int, 10, "StartTrig"));
				cmd.Parameters.Add(new SqlCeParameter("@StopTrig", SqlDbType.Int, 10, "StopTrig"));
				cmd.Parameters.Add(new SqlCeParameter("@DoseThreshold", SqlDbType.Float, 10, "DoseThreshold"));
				cmd.Parameters.Add(new SqlCeParameter("@TimeLimit", SqlDbType.Float, 10, "TimeLimit"));
				cmd.Parameters.Add(new SqlCeParameter("@ChambersUsed", SqlDbType.Int, 4, "ChambersUsed"));
				cmd.Parameters.Add(new SqlCeParameter("@ApplyADCF", SqlDbType.Bit, 1, "ApplyADCF"));
				cmd.Parameters.Add(new SqlCeParameter("@AutoTempPress", SqlDbType.Bit, 1, "AutoTempPress"));
				cmd.Parameters.Add(new SqlCeParameter("@ScaleFactorID", SqlDbType.UniqueIdentifier, 16, "ScaleFactorID"));
				cmd.Parameters.Add(new SqlCeParameter("@PassFailCriteriaID", SqlDbType.UniqueIdentifier, 16, "PassFailCriteriaID"));
				cmd.Parameters.Add(new SqlCeParameter("@BaselineID", SqlDbType.UniqueIdentifier, 16, "BaselineID"));
                cmd.Prepare();
			}
			// Values come from the fields, not the properties, so FrameRate is written as ticks
			// and the enums as their underlying ints. Each index matches the Add order above.
			cmd.Parameters[0].Value = m_ID;
			cmd.Parameters[1].Value = m_Name;
			cmd.Parameters[2].Value = m_MachineID;
			cmd.Parameters[3].Value = m_Energy;
			cmd.Parameters[4].Value = m_FieldSize;
			cmd.Parameters[5].Value = m_MURate;
			cmd.Parameters[6].Value = m_MUDose;
			cmd.Parameters[7].Value = m_TrayMount;
			cmd.Parameters[8].Value = m_GantryAngle;
			cmd.Parameters[9].Value = m_CollimatorAngle;
			cmd.Parameters[10].Value = m_SSD;
			cmd.Parameters[11].Value = m_SID;
			cmd.Parameters[12].Value = m_Buildup;
			cmd.Parameters[13].Value = m_FrameRate;
			cmd.Parameters[14].Value = m_StartTrig;
			cmd.Parameters[15].Value = m_StopTrig;
			cmd.Parameters[16].Value = m_DoseThreshold;
			cmd.Parameters[17].Value = m_TimeLimit;
			cmd.Parameters[18].Value = m_ChambersUsed;
			cmd.Parameters[19].Value = m_ApplyADCF;
			cmd.Parameters[20].Value = m_AutoTempPress;
			cmd.Parameters[21].Value = m_ScaleFactorID;
			cmd.Parameters[22].Value = m_PassFailCriteriaID;
			cmd.Parameters[23].Value = m_BaselineID;
			return cmd;
		}

		public override SqlCeCommand GetUpdateCommand()
		{
			// Uses the same shared-command pattern as the insert command.
			SqlCeCommand cmd = AdminManager.Instance.sqlUpdateExposureDefs;
			if (cmd == null)
			{
				cmd = new SqlCeCommand();
				// ID is bound last because its marker sits in the WHERE clause after all the SET
				// markers. Dirty = DEFAULT resets that column to its default on every update.
				cmd.CommandText = "UPDATE ExposureDefs SET Name = ?, MachineID = ?, Energy = ?, FieldSize = ?, MURate = ?, MUDose = ?, TrayMount = ?, GantryAngle = ?, CollimatorAngle = ?, SSD = ?, SID = ?, Buildup = ?, FrameRate = ?, StartTrig = ?, StopTrig = ?, DoseThreshold = ?, TimeLimit = ?, ChambersUsed = ?, ApplyADCF = ?, AutoTempPress = ?, ScaleFactorID = ?, PassFailCriteriaID = ?, BaselineID = ?, Dirty = DEFAULT WHERE (ID = ?)";
				cmd.Connection = AdminManager.Instance.sqlConnection1;
				cmd.Parameters.Add(new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
				cmd.Parameters.Add(new SqlCeParameter("@MachineID", SqlDbType.UniqueIdentifier, 16, "MachineID"));
				cmd.Parameters.Add(new SqlCeParameter("@Energy", SqlDbType.NVarChar, 50, "Energy"));
				cmd.Parameters.Add(new SqlCeParameter("@FieldSize", SqlDbType.NVarChar, 50, "FieldSize"));
				cmd.Parameters.Add(new SqlCeParameter("@MURate", SqlDbType.NVarChar, 50, "MURate"));
				cmd.Parameters.Add(new SqlCeParameter("@MUDose", SqlDbType.NVarChar, 50, "MUDose"));
				cmd.Parameters.Add(new SqlCeParameter("@TrayMount", SqlDbType.Bit, 1, "TrayMount"));
				cmd.Parameters.Add(new SqlCeParameter("@GantryAngle", SqlDbType.NVarChar, 50, "GantryAngle"));
				cmd.Parameters.Add(new SqlCeParameter("@CollimatorAngle", SqlDbType.NVarChar, 50, "CollimatorAngle"));
				cmd.Parameters.Add(new SqlCeParameter("@SSD", SqlDbType.NVarChar, 50, "SSD"));
				cmd.Parameters.Add(new SqlCeParameter("@SID", SqlDbType.NVarChar, 50, "SID"));
				cmd.Parameters.Add(new SqlCeParameter("@Buildup", SqlDbType.NVarChar, 50, "Buildup"));
				cmd.Parameters.Add(new SqlCeParameter("@FrameRate", SqlDbType.Int, 4, "FrameRate"));
				cmd.Parameters.Add(new SqlCeParameter("@StartTrig", SqlDbType.Int, 10, "StartTrig"));
				cmd.Parameters.Add(new SqlCeParameter("@StopTrig", SqlDbType.Int, 10, "StopTrig"));
				cmd.Parameters.Add(new SqlCeParameter("@DoseThreshold", SqlDbType.Float, 10, "DoseThreshold"));
				cmd.Parameters.Add(new SqlCeParameter("@TimeLimit", SqlDbType.Float, 10, "TimeLimit"));
				cmd.Parameters.Add(new SqlCeParameter("@ChambersUsed", SqlDbType.Int, 4, "ChambersUsed"));
				cmd.Parameters.Add(new SqlCeParameter("@ApplyADCF", SqlDbType.Bit, 1, "ApplyADCF"));
				cmd.Parameters.Add(new SqlCeParameter("@AutoTempPress", SqlDbType.Bit, 1, "AutoTempPress"));
				cmd.Parameters.Add(new SqlCeParameter("@ScaleFactorID", SqlDbType.UniqueIdentifier, 16, "ScaleFactorID"));
				cmd.Parameters.Add(new SqlCeParameter("@PassFailCriteriaID", SqlDbType.UniqueIdentifier, 16, "PassFailCriteriaID"));
				cmd.Parameters.Add(new SqlCeParameter("@BaselineID", SqlDbType.UniqueIdentifier, 16, "BaselineID"));
				cmd.Parameters.Add(new SqlCeParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID"));
                cmd.Prepare();
			}
			cmd.Parameters[0].Value = this.m_Name;
			cmd.Parameters[1].Value = this.m_MachineID;
			cmd.Parameters[2].Value = this.m_Energy;
			cmd.Parameters[3].Value = this.m_FieldSize;
			cmd.Parameters[4].Value = this.m_MURate;
			cmd.Parameters[5].Value = this.m_MUDose;
			cmd.Parameters[6].Value = this.m_TrayMount;
			cmd.Parameters[7].Value = this.m_GantryAngle;
			cmd.Parameters[8].Value = this.m_CollimatorAngle;
			cmd.Parameters[9].Value = this.m_SSD;
			cmd.Parameters[10].Value = this.m_SID;
			cmd.Parameters[11].Value = this.m_Buildup;
			cmd.Parameters[12].Value = this.m_FrameRate;
			cmd.Parameters[13].Value = this.m_StartTrig;
			cmd.Parameters[14].Value = this.m_StopTrig;
			cmd.Parameters[15].Value = this.m_DoseThreshold;
			cmd.Parameters[16].Value = this.m_TimeLimit;
			cmd.Parameters[17].Value = this.m_ChambersUsed;
			cmd.Parameters[18].Value = this.m_ApplyADCF;
			cmd.Parameters[19].Value = this.m_AutoTempPress;
			cmd.Parameters[20].Value = this.m_ScaleFactorID;
			cmd.Parameters[21].Value = this.m_PassFailCriteriaID;
        	cmd.Parameters[22].Value = this.m_BaselineID;
            // The last parameter selects which stored row is updated. If m_ID matches no stored
            // row, the update changes nothing.
            cmd.Parameters[23].Value = this.m_ID;
			return cmd;
		}

		public override SqlCeCommand GetDeleteCommand()
		{
			SqlCeCommand cmd = AdminManager.Instance.sqlDeleteExposureDefs;
			if (cmd == null)
			{
				cmd = new SqlCeCommand();
				// Deletes by ID alone, so the stored row is removed whatever its other values are.
				cmd.CommandText = "DELETE ExposureDefs WHERE (ID = ?)";
				cmd.Connection = AdminManager.Instance.sqlConnection1;
				cmd.Parameters.Add(new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, (byte)0, (byte)0, "ID", DataRowVersion.Original, null));
                cmd.Prepare();
			}
			cmd.Parameters[0].Value = this.m_ID;
			return cmd;
		}

		public ScheduleRow[] GetScheduleRows()
		{
			return null;
		}

		/// <summary>
		/// Appends one comma-separated line with Name, machine name, Energy, MUDose, MURate,
		/// FieldSize, SID, SSD, Buildup, CollimatorAngle and GantryAngle, in the same order as the
		/// SaveHeaderToFile columns. Values are not quoted, so a comma inside a value shifts every
		/// later column, and a trailing comma follows the last value.
		/// </summary>
		public string SaveToFile(string FileName)
		{
			string line = string.Empty;
			string tab = ",";
			line += this.Name + tab;
			// Reading MachinesRow can create a blank machine and change MachineID when no machine
			// matches; the line then shows that machine's empty name.
			line += this.MachinesRow.Name + tab;
			line += this.Energy + tab;
			line += this.MUDose + tab;
			line += this.MURate + tab;
			line += this.FieldSize + tab;
			line += this.SID + tab;
			line += this.SSD + tab;
			line += this.Buildup + tab;
			line += this.CollimatorAngle + tab;
			line += this.GantryAngle + tab;
			line += "\r\n";
			try
			{
				// FileMode.Append creates the file if it is missing and writes at its end. Only an
				// IOException becomes a returned message; other exceptions, such as
				// UnauthorizedAccessException, reach the caller.
				StreamWriter sw = new StreamWriter(new FileStream(FileName, FileMode.Append ));
				sw.Write(line);
				sw.Close();
			}
			catch(IOException err)
			{
				return err.Message;
			}

			// An empty string signals success, so callers check for empty to tell success from
			// failure.
			return string.Empty;
		}

		/// <summary>
		/// Appends the header line. Call it once before the SaveToFile calls for the rows, since
		/// both methods only append and neither checks what the file already holds.
		/// </summary>
		public string SaveHeaderToFile(string FileName)
		{
			string line = string.Empty;
			line += "Name,";
			line += "Machine,";
			line += "Energy,";
			// Some names here are separated by a comma plus a space, so those header cells begin
			// with a space.
			line += "MUDose, MURate, Field size,";
			line += "SID, SSD, Buildup,";
			line += "Collimator Angle, Gantry Angle";
			line += "\r\n";
			try
			{
				StreamWriter sw = new StreamWriter(new FileStream(FileName, FileMode.Append ));
				sw.Write(line);
				sw.Close();
			}
			catch(IOException err)
			{
				return err.Message;
			}
			return string.Empty;
		}

        /// <summary>
        /// Declared with new rather than override, so the baseline is saved only when Save is
        /// called through an ExposureDefsRow reference. A call through a DBBaseRow reference runs
        /// only the base save.
        /// </summary>
        public new void Save()
        {
            base.Save();
            // Only a baseline that has been read or assigned is saved; one that was never loaded
            // is left untouched.
            if (m_BaselinesRow != null)
            {
                //save the related baseline row
                m_BaselinesRow.Save();
            }
        }

		
		/// <summary>
		/// Orders rows by name using the culture-sensitive string comparison. The cast throws
		/// InvalidCastException when obj is not an ExposureDefsRow.
		/// </summary>
		public int CompareTo(object obj)
		{
            return m_Name.CompareTo(((ExposureDefsRow)obj).Name);
		}
	}
	/// <summary>
	/// Immutable event data that pairs a changed exposure row with the DataRowAction taken on it.
	/// </summary>
	class ExposureDefsRowChangeEvent : EventArgs
	{
	  private ExposureDefsRow eventRow;
	  private DataRowAction eventAction;

	  public ExposureDefsRowChangeEvent(ExposureDefsRow row, DataRowAction action) 
	  {
		 this.eventRow = row;
		 this.eventAction = action;
	  }

	  public ExposureDefsRow Row
	  {
		 get { return this.eventRow; }
	  }
  
	  public DataRowAction Action
	  {
		 get { return this.eventAction; }
	  }
	}

	/// <summary>
	/// Keeps machine rows in memory, and every lookup is a linear scan over the list.
	/// </summary>
	public class MachinesDataTable : CollectionBase
	{
		/// <summary>
		/// Returns the first row whose ID matches, or null when none does.
		/// </summary>
		public MachinesRow FindByID(System.Guid ID)
		{
			foreach (MachinesRow row in this.List)
			{
				if (row.ID == ID)
				{
					return row;
				}
			}
			return null;
		}

		public void AddMachinesRow(MachinesRow row)
		{
			List.Add(row);
		}

		public MachinesRow AddMachinesRow(string Name, CalculationMethods CalculationMethod)
		{
			System.Guid myGuid = ObteLix.Util.GuidGenerator.NewGuid();

			return new MachinesRow();
		}

		/// <summary>
		/// Creates a row with a fresh ID but does not add it to the list; pass it to AddMachinesRow
		/// to keep it. Assigning the ID also marks the new row changed.
		/// </summary>
		public MachinesRow NewMachinesRow()
		{
			MachinesRow tempRow = new MachinesRow();
			tempRow.ID = ObteLix.Util.GuidGenerator.NewGuid();
			return tempRow;
		}

		/// <summary>
		/// Deletes the stored machine and then drops it from the list. The break is needed because
		/// removing an item inside foreach would make the next iteration throw. An ID with no match
		/// does nothing, and an exception from row.Delete leaves the row in the list.
		/// </summary>
		public void Delete(System.Guid ID)
		{
			foreach (MachinesRow row in this.List)
			{
				if (row.ID == ID)
				{
					row.Delete();
					List.Remove(row);
					break;
				}
			}
		}

		/// <summary>
		/// Saves the rows in list order. An exception from one row stops the loop and leaves the
		/// later rows unsaved.
		/// </summary>
		public void Save()
		{
			foreach (DBBaseRow row in this.List)
			{
				row.Save();
			}
		}


	}

	/// <summary>
	/// A machine record holding a name and a CalculationMethods value.
	/// </summary>
	public class MachinesRow : DBBaseRow
	{
		private System.Guid m_ID = ObteLix.Util.GuidGenerator.NewGuid();
		private string m_Name;
		private CalculationMethods m_CalculationMethod;

		public MachinesRow()
		{
			m_Name = "";
		}

		public override string ToString()
		{
			return m_Name;
		}

		public System.Guid ID
		{
			get
			{
				// An empty ID is replaced by a new one on read, so this getter never returns
				// Guid.Empty. Setting Guid.Empty therefore produces a fresh ID at the next read,
				// without marking the row changed.
				if (m_ID == System.Guid.Empty)
				{
					m_ID = ObteLix.Util.GuidGenerator.NewGuid();
				}
				return m_ID;
			}
			set
			{
				m_ID = value;
				m_bChanged = true;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				m_bChanged = true;
			}
		}

		public CalculationMethods CalculationMethod
		{
			get
			{
				return m_CalculationMethod;
			}
			set
			{
				m_CalculationMethod = value;
				m_bChanged = true;
			}
		}

		public ExposureDefsRow[] GetExposureDefsRows()
		{
			return null;
		}

		public override SqlCeCommand GetInsertCommand()
		{
			SqlCeCommand cmd = AdminManager.Instance.sqlInsertMachines;
			if (cmd == null)
			{
				cmd = new SqlCeCommand();
				// These are positional ? markers again, so parameters must be added in column
				// order.
				cmd.CommandText = "INSERT INTO Machines(ID, Name, CalculationMethod) VALUES (?, ?, ?)";
				cmd.Connection = AdminManager.Instance.sqlConnection1;
				cmd.Parameters.Add(new SqlCeParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID"));
				cmd.Parameters.Add(new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
				cmd.Parameters.Add(new SqlCeParameter("@CalculationMethod", SqlDbType.Int, 4, "CalculationMethod"));
                cmd.Prepare();
			}
			cmd.Parameters[0].Value = m_ID;
			cmd.Parameters[1].Value = m_Name;
			cmd.Parameters[2].Value = m_CalculationMethod;
			return cmd;
		}

		public override SqlCeCommand GetUpdateCommand()
		{
			SqlCeCommand cmd = AdminManager.Instance.sqlUpdateMachines;		
			if (cmd == null)
			{
				cmd = new SqlCeCommand();
				cmd.CommandText = "UPDATE Machines SET Name = ?, CalculationMethod = ?, Dirty = DEFAULT WHERE (ID = ?)";
				cmd.Connection = AdminManager.Instance.sqlConnection1;
				cmd.Parameters.Add(new SqlCeParameter("@Name", SqlDbType.NVarChar, 50, "Name"));
				cmd.Parameters.Add(new SqlCeParameter("@CalculationMethod", SqlDbType.Int, 4, "CalculationMethod"));
				// The key parameter comes last to match the WHERE marker, and its value is set
				// directly from m_ID below.
				cmd.Parameters.Add(new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, (byte)0, (byte)0, "ID", DataRowVersion.Original, null));
                cmd.Prepare();
			}
			cmd.Parameters[0].Value = m_Name;
			cmd.Parameters[1].Value = m_CalculationMethod;
			cmd.Parameters[2].Value = m_ID;
			return cmd;
		}

		public override SqlCeCommand GetDeleteCommand()
		{
			SqlCeCommand cmd = AdminManager.Instance.sqlDeleteMachines;
			if (cmd == null)
			{
				cmd = new SqlCeCommand();
				cmd.CommandText = "DELETE Machines WHERE (ID = ?)";
				cmd.Connection = AdminManager.Instance.sqlConnection1;
				cmd.Parameters.Add(new SqlCeParameter("@Original_ID", SqlDbType.UniqueIdentifier, 16, false, (byte)0, (byte)0, "ID", DataRowVersion.Original, null));
                cmd.Prepare();
			}
			cmd.Parameters[0].Value = m_ID;
			return cmd;
		}
	}

	class MachinesRowChangeEvent : EventArgs
	{
	  private MachinesRow eventRow;
	  private DataRowAction eventAction;

	  public MachinesRowChangeEvent(MachinesRow row, DataRowAction action) 
	  {
		 this.eventRow = row;
		 this.eventAction = action;
	  }

	  public MachinesRow Row
	  {
		 get { return this.eventRow; }
	  }
  
	  public DataRowAction Action
	  {
		 get { return this.eventAction; }
	  }
	}
	
	/// <summary>
	/// Keeps pass/fail criteria rows in memory, using the same linear ID lookup as the machine
	/// table.
	/// </summary>
	public class PassFailCriteriaDataTable : CollectionBase
	{

		public PassFailCriteriaRow FindByID(System.Guid ID)
		{
			foreach (PassFailCriteriaRow row in this.List)
			{
				if (row.ID == ID)
				{
					return row;
				}
			}
			return null;
		}

		public void AddPassFailCriteriaRow(PassFailCriteriaRow row)
		{
			List.Add(row);
		}

		public PassFailCriteriaRow AddPassFailCriteriaRow(string Name, 
															double CaxHigh,
															double CaxLow,
															double SymmPct,
															double FlatPct,
															double Chamber1Pct,
															double Chamber2Pct,
															double Chamber3Pct,
															double Chamber4Pct,
															double Chamber5Pct,
															double Chamber6Pct,
															double Chamber7Pct,
															double Chamber8Pct,
															double Chamber9Pct,
															double Chamber10Pct
															)
		{
			System.Guid myGuid = ObteLix.Util.GuidGenerator.NewGuid();
			return null;
		}

		/// <summary>
		/// Marked obsolete as a warning, not an error, so existing callers still build. Like
		/// NewMachinesRow, it does not add the row to the list.
		/// </summary>
		[Obsolete("Find a way to use add.",false)]
		public PassFailCriteriaRow NewPassFailCriteriaRow()
		{
			PassFailCriteriaRow tempRow = new PassFailCriteriaRow();
			tempRow.ID = ObteLix.Util.GuidGenerator.NewGuid();
			return tempRow;
		}

		public void Delete(System.Guid ID)
		{
			foreach (PassFailCriteriaRow row in this.List)
			{
				if (row.ID == ID)
				{
					// Any exception from the database delete is reported to the user as the
					// criteria still being in use. The method then returns and the row stays in
					// the list.
					try
					{
						row.Delete();
					}
					catch
					{
						MessageBox.Show("The pass fail criteria cannot be deleted.  It is used by other exposure definitions.","Attention");
						return;
					}
					// The row is removed only after a successful delete, and the break keeps
					// foreach from continuing over a modified list.
					List.Remove(row);
					break;
				}
			}
		}

		/// <summary>
		/// Saves each row in turn, as the machine table does; an exception from one row stops the
		/// loop.
		/// </summary>
		public void Save()
		{
			foreach (DBBaseRow row in this.List)
			{
				row.Save();
			}
		}

	}
}
