/*
 * Keeps one shared SQL Server CE connection that every data class in the service layer opens and
 * closes around each query. The connection must be closed between calls. The constructor runs the
 * schema upgrade the first time Instance is touched, so the layout is current before any other
 * query runs. The Get methods hand each request to a static table class, which reads the rows over
 * this same connection. The Save methods are obsolete: they do nothing, except SaveExposures,
 * which throws.
 */
using System;

using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;

using ObteLix.Util;
using ObteLix.DataSource;

namespace ObteLix.ServiceLayer
{
    /// <summary>
    /// Singleton class to manage the Machine Database
    /// </summary>
    public sealed class AdminManager
    {
        #region Member variables
        
        /// <summary>
        /// The one connection used by ExposureDefs, Exposures, Machines and DBBaseRow. Each of them
        /// opens it before its work and closes it afterwards, so it must be closed whenever one of
        /// those calls begins.
        /// </summary>
        public SqlCeConnection sqlConnection1;
        // ExposureDef commands
        public SqlCeCommand sqlInsertExposureDefs;
        public SqlCeCommand sqlUpdateExposureDefs;
        internal SqlCeCommand sqlDeleteExposureDefs;

        // Machines commands        
        public SqlCeCommand sqlInsertMachines;
        public SqlCeCommand sqlUpdateMachines;
        internal SqlCeCommand sqlDeleteMachines;

        // PassFailCriteria commands            
        public SqlCeCommand sqlInsertPassFailCriteria;
        public SqlCeCommand sqlUpdatePassFailCriteria;
        internal SqlCeCommand sqlDeletePassFailCriteria;

        // ScaleFactors commands            
        public SqlCeCommand sqlInsertScaleFactors;
        public SqlCeCommand sqlUpdateScaleFactors;
        internal SqlCeCommand sqlDeleteScaleFactors;

        // Schedule commands            
        public SqlCeCommand sqlInsertSchedule;
        public SqlCeCommand sqlUpdateSchedule;
        internal SqlCeCommand sqlDeleteSchedule;

        // Exposures commands            
        public SqlCeCommand sqlInsertExposures;
        public SqlCeCommand sqlUpdateExposures;
        internal SqlCeCommand sqlDeleteExposures;

        // Frames commands            
        public SqlCeCommand sqlInsertFrames;
        public SqlCeCommand sqlUpdateFrames;
        internal SqlCeCommand sqlDeleteFrames;

        // Baseline commands
        public SqlCeCommand sqlInsertBaseline;
        public SqlCeCommand sqlUpdateBaseline;
        internal SqlCeCommand sqlDeleteBaseline;

        System.Guid currentMachineID = System.Guid.Empty;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Singleton constructor
        /// </summary>
        AdminManager()
        {
            // This connection is replaced inside UpgradeDatabase by a new one built from the same
            // connection string.
            this.sqlConnection1 = new System.Data.SqlServerCe.SqlCeConnection();
            this.sqlConnection1.ConnectionString = Database.ConnectionString;


            // Runs inside the singleton's construction, so any database error here surfaces on the
            // first access to Instance.
            UpgradeDatabase();
        }
        
        /// <summary>
        /// The static initializer builds the instance once, on first use of the class. That first
        /// use also runs the schema upgrade.
        /// </summary>
        public static readonly AdminManager Instance = new AdminManager();


        #endregion

        #region Methods
        
        /// <summary>
        /// retrieve all the PassFail criteria in the database.
        /// PassFail criteria are shared by all Exposures Defs.
        /// </summary>
        /// <returns></returns>
        public PassFailCriteriaDataTable GetPassFailCriteria()
        {
            return PassFailCriteria.GetAll();
        }

        public ScaleFactorsDataTable GetScaleFactors()
        {
            return ScaleFactors.GetAll();
        }
        public MachinesDataTable GetMachines()
        {
            return Machines.GetAll();
        }

        public ExposureDefsDataTable GetExpDefs()
        {
            return ExposureDefs.GetAll();
        }

        /// <summary>
        /// Retreive all the exposures.
        /// </summary>
        /// <returns></returns>
        public ExposuresDataTable GetExposures()
        {
            return Exposures.GetAll();
        }
        /// <summary>
        /// Retreive all the baselines.
        /// </summary>
        /// <returns></returns>
        public BaselinesDataTable GetBaselines()
        {
            return Baselines.GetAll();
        }


        /// <summary>
        /// Retreive the exposure 
        /// </summary>
        /// <param name="ExpID"></param>
        /// <returns></returns>
        public ExposuresRow GetExposure(System.Guid ExpID )
        {
            // FindByID gives null when the seek finds no row with that ID, and the check below
            // passes that null through unchanged.
            ExposuresRow row = Exposures.FindByID(ExpID);
            if (row == null) { return null; }
            return row;
        }


        /// <summary>
        /// Save the complete database.  All objects are saved - CHANGED or NOT.
        /// </summary>
        /// <remarks>
        /// Obsolete.  Dont use.  Its too slow and 
        /// not necessary.
        /// </remarks>
        [ObsoleteAttribute("The Admin Save functions are obsolete")]
        public void SaveAll()
        {
        }

        [ObsoleteAttribute("The Admin Save functions are obsolete")]
        public void SaveScaleFactors()
        {
            
        }

        [ObsoleteAttribute("The Admin Save functions are obsolete")]
        public void SavePassFailCriteria()
        {
            
        }
        [ObsoleteAttribute("The Admin Save functions are obsolete")]
        public void SaveBaselines()
        {
            
        }
        [ObsoleteAttribute("The Admin Save functions are obsolete")]
        public void SaveExposures()
        {
            // Unlike the other obsolete Save methods, this one throws instead of returning, so a
            // caller learns it is unsupported.
            throw new SystemException("SaveExposures");
        }

        /// <summary>
        /// Bring the database layout up to the current version.
        /// </summary>
        internal void UpgradeDatabase()
        {
            // Stays 0 if the Versions table is empty, which selects the full upgrade below.
            int version = 0;
            sqlConnection1 = new SqlCeConnection();
            sqlConnection1.ConnectionString = Database.ConnectionString;            

            sqlConnection1.Open();
            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = sqlConnection1;
            // TableDirect reads the Versions table directly, without SQL. Only the first column of
            // the first row is used as the version.
            cmd.CommandText = "Versions";
            cmd.CommandType = System.Data.CommandType.TableDirect;
            
            try
            {
                SqlCeDataReader reader = cmd.ExecuteReader();
                if (!reader.IsClosed)
                {
                    if (reader.Read())
                    {
                        version = reader.GetInt32(0);
                    }
                    reader.Close();
                }
            }
            catch
                {
                    // Any failure is treated as version 0, including a missing Versions table,
                    // which is the pre-versioning layout. The full migration then runs.
                    version = 0;
                }


            // All the upgrade statements share this transaction, because SendCommand reuses cmd
            // and keeps its Transaction.
            cmd.Transaction = sqlConnection1.BeginTransaction();
            try
            {
                // Version 0 migrates the schema and stamps it as 1. Version 1 needs nothing. Any
                // other value matches no case, and nothing runs.
                switch (version)
                {
                    /*
                     *  The database does not have a Version table
                     */
                    case 0:

                        // SendCommand swallows SqlCeException, so a statement that fails (for
                        // example, adding a column that already exists) is skipped and the rest
                        // still run.
                        SendCommand(cmd, "CREATE TABLE Versions\t(Version int NOT NULL)");
                        // Each table gets a Dirty column with default 255. ALTER TABLE ADD appends
                        // it at the end, so the readers' column ordinals stay valid.
                        SendCommand(cmd, "ALTER\tTABLE Machines ADD Dirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE Baselines ADD Dirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE ExposureDefs ADD Dirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE Exposures\tADD\tDirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE Schedule ADD Dirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE Frames ADD Dirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE ScaleFactors ADD Dirty int DEFAULT 255");
                        SendCommand(cmd, "ALTER\tTABLE PassFailCriteria ADD Dirty int DEFAULT 255");
                        
                        // The foreign key is dropped and re-added with ON DELETE CASCADE. Deleting
                        // an ExposureDefs row then also deletes its Exposures rows.
                        SendCommand(cmd, "ALTER TABLE Exposures DROP CONSTRAINT FK_Exposures_ExposureDefs");
                        SendCommand(cmd, "ALTER TABLE Exposures ADD CONSTRAINT FK_Exposures_ExposureDefs FOREIGN KEY (ExpDefID) REFERENCES ExposureDefs (ID) ON DELETE CASCADE");

                        // This composite index on (ExpDefID, DateStamp) is the one
                        // Exposures.Get(ID, Day) names for its day range scan.
                        SendCommand(cmd, "CREATE INDEX idx_ExposureDefs_DateStamp ON Exposures (ExpDefID, DateStamp)");
                        // Clears the table before stamping it, so Versions holds a single row with
                        // value 1. That is the row the read above picks up next time.
                        SendCommand(cmd, "DELETE Versions");
                        SendCommand(cmd, "INSERT INTO Versions (Version) VALUES\t(1)");

                        break;
                    case 1:
                        // Databases currently shipped with version 1.  Do nothing.
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Reports the error to the user in a message box, so this runs on the UI side
                // during construction.
                MessageBox.Show("Attention: " + ex.Message);
                cmd.Transaction.Rollback();



            }
            finally
            {
                if (cmd.Transaction.Connection != null)
                {
                    cmd.Transaction.Commit();
                }
                
                // Closes the connection so that the table classes, which open it themselves, can
                // use it afterwards.
                sqlConnection1.Close();
            }


        }

        /// <summary>
        /// Runs one SQL statement on a shared command object. Because the same object is reused,
        /// its connection and transaction apply to every statement.
        /// </summary>
        private void SendCommand(SqlCeCommand cmd, string text)
        {
            // A null command or connection makes the call a silent no-op rather than an error.
            if (cmd == null) { return; }
            if (cmd.Connection == null) { return; }
            // Reopens the connection only if it is closed, so a statement can still run if the
            // connection has closed in between.
            if (cmd.Connection.State == ConnectionState.Closed)
            {
                cmd.Connection.Open();
            }


            cmd.CommandText = text;
            cmd.CommandType = System.Data.CommandType.Text;

            try
            {
                // Only SqlCeException is swallowed. Other exception types reach UpgradeDatabase's
                // catch, which rolls back.
                cmd.ExecuteNonQuery();
            }
            catch (SqlCeException)
            {
                // Do nothing.  We allow SQL commands to fail.

            }
        }

        #endregion
    }
}
