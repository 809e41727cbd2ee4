/*
 * Builds a new SQL Server Compact database from nothing. It asks before replacing an existing
 * file, creates an empty database, then opens one connection and passes it through a fixed series
 * of static helpers. The helpers run in three phases: all tables first, then primary and foreign
 * keys, then two seed rows. Each phase relies on what the one before it left in place. Each helper
 * catches and shows its own errors, so those failures never reach the outer handlers that set the
 * shared Form1.createDBError flag.
 */
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using System;
using System.IO;
using System.Data.SqlServerCe;
using Microsoft.Win32;

using ObteLix.Util;
using ObteLix.DataSource;

namespace DatabaseManager
{
    /// <summary>
    /// Has only static members. CreateObteLixSDF is the one public entry point, and the private
    /// helpers assume they run in its order on the connection it opened.
    /// </summary>
    public class DBCreator
    {
        /// <summary>
        /// Has no state to set up; since every member is static, building the database never needs
        /// an instance.
        /// </summary>
        public DBCreator()
        {
        }

        /// <summary>
        /// Runs the whole build and reports the result in a message box. Only exceptions thrown
        /// directly in this method reach its catch blocks, for example from File.Delete,
        /// CreateDatabase or Open.
        /// </summary>
        public static void CreateObteLixSDF()
        {
            // Both are declared outside the try so the finally block can close or dispose
            // whichever of them was created before a failure.
            SqlCeEngine engine = null;
            SqlCeConnection sqlConn = null;
            // Reset on every call because the flag is static and would otherwise keep a true from
            // an earlier run. It stays false when the user declines to overwrite, even though
            // nothing was created.
            Form1.createDBError = false;

            try
            {
                //Does the database already exist
                if( System.IO.File.Exists( SystemSettings.DatabaseFile ) )
                {
                    // Button2 is the default button, so pressing Enter picks No and keeps the
                    // existing file.
                    DialogResult result = MessageBox.Show( "Database already exists. Do you want to overwrite it?", "Warning",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2 );

                    // Returning here leaves the file untouched; the finally block still runs but
                    // finds both objects null.
                    if( result == DialogResult.No )
                        return;

                    // The old file is deleted, not reused, so every table and row in it is lost
                    // once the user answers Yes. If the delete throws, the general catch below
                    // sets the error flag.
                    File.Delete( SystemSettings.DatabaseFile );
                }


                engine = new SqlCeEngine( Database.ConnectionString );
                // Produces a database with no tables. If this call throws, the engine has not been
                // disposed yet, which is why the finally block disposes it as well.
                engine.CreateDatabase();

                //Need to close SqlEngine connection before creating the database tables.
                //SqlCeEngine and SQLCeConnection can't simulatenously exist
                engine.Dispose();


                //Create the database
                sqlConn = new SqlCeConnection( Database.ConnectionString );

                // This single connection is shared by every helper below. None of them opens or
                // closes it, so it must stay open until the last seed row is written.
                sqlConn.Open();

                // No CREATE statement declares a key, so these eight table calls could run in any
                // order; only the constraint phase below depends on order.
                CreateExposureDefs( sqlConn );
                CreateMachines( sqlConn );
                CreatePassFailCriteria( sqlConn );
                CreateScaleFactors( sqlConn );
                CreateSchedule( sqlConn );
                CreateExposures( sqlConn );
                CreateFrames( sqlConn );
                CreateBaselines( sqlConn );

                //Add Primary Key Constraints
                AddMachinesConstraints( sqlConn );
                AddPassFailCriteriaConstraints( sqlConn );
                AddScaleFactorsConstraints( sqlConn );
                // Runs after the primary keys of Machines, PassFailCriteria and ScaleFactors
                // exist, because a foreign key can only point at an existing primary key. Moving
                // it above those three calls would make its foreign key statement fail.
                AddExposureDefsConstraints( sqlConn );
                // Needs the ExposureDefs primary key added on the line above, since its foreign
                // key references ExposureDefs (ID).
                AddExposuresConstraints( sqlConn );
                // Comes after AddExposuresConstraints because FK_Frames_Exposures references the
                // Exposures primary key.
                AddFramesConstraints( sqlConn );
                // Depends only on the ExposureDefs primary key, so it can run anywhere after
                // AddExposureDefsConstraints.
                AddScheduleConstraints( sqlConn );
                AddBaselinesConstraints( sqlConn );

                //Add the default scale factors
                AddDefaultScaleFactors( sqlConn );
                // Without these two rows, an ExposureDefs insert that relies on its GUID column
                // defaults would fail the foreign key check, because the defaults would name rows
                // that do not exist.
                AddDefaultPassFailCriteria( sqlConn );

                // Reached whenever no exception escapes into this method; errors inside the
                // helpers have already been shown and caught there.
                MessageBox.Show( "Database created", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information );
            }
            catch( SqlCeException ex )
            {
                // SQL errors from creating the file or opening the connection land here and are
                // shown through the same Database.ShowSQLErrors routine the helpers use.
                Form1.createDBError = true;
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                // Catches everything else, such as an IO error from File.Delete, and shows only
                // the exception's message.
                Form1.createDBError = true;
                MessageBox.Show( ex.Message, "Error" );
            }
            finally
            {
                // The state check skips Close when Open itself threw. The null check covers a
                // failure before the connection was constructed.
                if( sqlConn != null && sqlConn.State != System.Data.ConnectionState.Closed )
                    sqlConn.Close();

                // On the success path the engine was already disposed after CreateDatabase, so
                // this call matters when CreateDatabase threw before reaching that dispose.
                if( engine != null )
                    engine.Dispose();
            }
        }

        /// <summary>
        /// Creates the table of exposure setups. Of its four link columns, MachineID, ScaleFactorID
        /// and PassFailCriteriaID get foreign keys later in AddExposureDefsConstraints. Many
        /// measurement settings are stored as nvarchar(50) text with an empty-string default rather
        /// than as numbers.
        /// </summary>
        private static void CreateExposureDefs( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                // The two GUID defaults equal the IDs of the seed rows written by
                // AddDefaultScaleFactors and AddDefaultPassFailCriteria, so a row inserted without
                // those columns links to 'Default' and 'Default (none)'. BaselineID gets no
                // foreign key anywhere in this class, so nothing checks it against Baselines. ID
                // defaults to newid(), giving each insert that omits ID a fresh GUID.
                command.CommandText = "CREATE TABLE ExposureDefs (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL, "
                                                                 + "Name nvarchar(50) DEFAULT '' NOT NULL,"
                                                                 + "MachineID uniqueidentifier NULL,"
                                                                 + "Energy nvarchar(50) DEFAULT '' NOT NULL,"
                                                                 + "FieldSize nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "MURate nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "MUDose nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "TrayMount bit DEFAULT 0 NOT NULL,"
                                                                 + "GantryAngle nvarchar(50) DEFAULT '' NOT NULL,"
                                                                 + "CollimatorAngle nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "SSD nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "SID nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "Buildup nvarchar(50) DEFAULT '' NOT NULL,"
                                                                 + "FrameRate int DEFAULT 0 NOT NULL,"
                                                                 + "StartTrig int DEFAULT 0 NOT NULL,"
                                                                 + "StopTrig int DEFAULT 0 NOT NULL,"
                                                                 + "DoseThreshold float DEFAULT 0.0 NOT NULL,"
                                                                 + "TimeLimit float DEFAULT 0.0 NOT NULL,"
                                                                 + "ChambersUsed int DEFAULT 0 NOT NULL,"
                                                                 + "ApplyADCF bit DEFAULT 0 NOT NULL,"
                                                                 + "AutoTempPress bit DEFAULT 0 NOT NULL,"
                                                                 + "ScaleFactorID uniqueidentifier DEFAULT '00000000-0000-0000-0000-000000000001' NULL,"
                                                                 + "PassFailCriteriaID uniqueidentifier DEFAULT '00000000-0000-0000-0000-000000000002' NULL,"
                                                                 + "BaselineID uniqueidentifier NULL"
                                        + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                // The error is shown here and not rethrown, so CreateObteLixSDF goes on with
                // the next step. The same pattern holds in every helper below.
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                // Non-SQL failures, such as an InvalidOperationException from a connection that is
                // not open, show only the message text.
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Creates the parent table for ExposureDefs.MachineID. Its key is added in
        /// AddMachinesConstraints, and the cascading foreign key from ExposureDefs is added in
        /// AddExposureDefsConstraints.
        /// </summary>
        private static void CreateMachines( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE Machines (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                             + "Name nvarchar(50) DEFAULT '' NOT NULL,"
                                                             + "CalculationMethod int DEFAULT 0 NOT NULL"
                                    + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Holds named sets of four limits, all defaulting to 0.0. Exposures repeats the same four
        /// column names, so each exposure row holds its own values for them rather than a link to a
        /// row here.
        /// </summary>
        private static void CreatePassFailCriteria( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE PassFailCriteria (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                                     + "Name nvarchar(50) DEFAULT ''  NOT NULL, "
                                                                     + "CaxHigh float DEFAULT 0.0 NOT NULL, "
                                                                     + "CaxLow float  DEFAULT 0.0 NOT NULL, "
                                                                     + "SymmPct float DEFAULT 0.0 NOT NULL, "
                                                                     + "FlatPct float DEFAULT 0.0 NOT NULL "
                                    + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Holds CalFactor plus ten chamber columns. AddDefaultScaleFactors inserts by position, so
        /// adding or reordering columns here means changing that statement too; it supplies exactly
        /// 13 values.
        /// </summary>
        private static void CreateScaleFactors( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE ScaleFactors (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                                 + "Name nvarchar(50) DEFAULT '' NOT NULL, "
                                                                 + "CalFactor float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber1 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber2 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber3 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber4 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber5 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber6 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber7 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber8 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber9 float DEFAULT 0.0 NOT NULL, "
                                                                 + "Chamber10 float DEFAULT 0.0 NOT NULL"
                                        + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }


        /// <summary>
        /// Each row places one exposure definition, through ExpDefID, at a DayOfWeek and Position.
        /// AddScheduleConstraints later makes ExpDefID a cascading foreign key, so deleting a
        /// definition removes its schedule rows.
        /// </summary>
        private static void CreateSchedule( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE Schedule (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                              + "DayOfWeek int DEFAULT 0 NOT NULL,"
                                                              + "ExpDefID uniqueidentifier NULL,"
                                                              + "Position int DEFAULT 0 NOT NULL"
                                    + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }


        /// <summary>
        /// Holds one row per recorded exposure. DateStamp defaults to getdate() at insert time. The
        /// five pass flags default to 1, so a row inserted without them counts as passing every
        /// check. Chamber readings are float; BaselineID has no foreign key.
        /// </summary>
        private static void CreateExposures( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE Exposures (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                                + "ExpDefID uniqueidentifier NULL,"
                                                                + "DateStamp datetime DEFAULT(getdate()) NOT NULL,"
                                                                + "Temperature float DEFAULT 0.0 NOT NULL,"
                                                                + "Pressure float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber1 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber2 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber3 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber4 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber5 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber6 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber7 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber8 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber9 float DEFAULT 0.0 NOT NULL,"
                                                                + "Chamber10 float DEFAULT 0.0 NOT NULL,"
                                                                + "CaxHigh float DEFAULT 0.0 NOT NULL,"
                                                                + "CaxLow float  DEFAULT 0.0 NOT NULL,"
                                                                + "SymmPct float DEFAULT 0.0 NOT NULL,"
                                                                + "FlatPct float DEFAULT 0.0 NOT NULL,"
                                                                + "CaxPass bit DEFAULT 1 NOT NULL, "
                                                                + "SymmXPass bit DEFAULT 1 NOT NULL,"
                                                                + "SymmYPass bit DEFAULT 1 NOT NULL,"
                                                                + "FlatXPass bit DEFAULT 1 NOT NULL,"
                                                                + "FlatYPass bit DEFAULT 1 NOT NULL,"
                                                                + "SymmetryX float DEFAULT 0.0 NOT NULL,"
                                                                + "SymmetryY float DEFAULT 0.0 NOT NULL,"
                                                                + "FlatnessX float DEFAULT 0.0 NOT NULL,"
                                                                + "FlatnessY float DEFAULT 0.0 NOT NULL,"
                                                                + "BaselineID  uniqueidentifier NULL"
                                        + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }

        }

        /// <summary>
        /// Holds per-frame readings linked to an exposure by ExpID. Chamber values are real (single
        /// precision), unlike the float (double precision) columns in Exposures and ScaleFactors,
        /// so values copied between them can lose digits.
        /// </summary>
        private static void CreateFrames( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE Frames (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                               + "ExpID uniqueidentifier NULL,"
                                                               + "FrameTicks int DEFAULT 0 NOT NULL,"
                                                               + "AccTicks int DEFAULT 0 NOT NULL,"
                                                               + "Chamber1 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber2 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber3 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber4 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber5 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber6 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber7 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber8 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber9 real DEFAULT 0 NOT NULL,"
                                                               + "Chamber10 real DEFAULT 0 NOT NULL"
                                        + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Holds ten real chamber values and no link columns. It gets only a primary key;
        /// ExposureDefs and Exposures refer to it through BaselineID without a foreign key.
        /// </summary>
        private static void CreateBaselines( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "CREATE TABLE Baselines (ID uniqueidentifier DEFAULT(newid()) ROWGUIDCOL NOT NULL,"
                                                              + "Chamber1 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber2 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber3 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber4 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber5 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber6 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber7 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber8 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber9 real DEFAULT 0 NOT NULL,"
                                                              + "Chamber10 real DEFAULT 0 NOT NULL"
                                    + ")";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }


        /// <summary>
        /// This key must exist before AddExposureDefsConstraints adds FK_ExposureDefs_Machines.
        /// </summary>
        private static void AddMachinesConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE Machines ADD  CONSTRAINT PK_Machines PRIMARY KEY (ID)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// This key must exist before FK_ExposureDefs_PassFailCriteria is added.
        /// </summary>
        private static void AddPassFailCriteriaConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE PassFailCriteria ADD  CONSTRAINT PK_PassFailCriteria PRIMARY KEY (ID)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// This key must exist before FK_ExposureDefs_ScaleFactors is added. It also makes a second
        /// insert of the seed row with the same ID fail.
        /// </summary>
        private static void AddScaleFactorsConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE ScaleFactors ADD  CONSTRAINT PK_ScaleFactors PRIMARY KEY (ID)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Runs two statements through one command object: the primary key first, then three
        /// foreign keys in a single ALTER. If the first statement throws, the catch skips the
        /// second, so the table ends up with no foreign keys.
        /// </summary>
        private static void AddExposureDefsConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE ExposureDefs ADD  CONSTRAINT PK_ExposureDefs PRIMARY KEY (ID)";

                command.ExecuteNonQuery();

                // Only the Machines link cascades. Deleting a machine deletes its definitions,
                // which cascades on to Exposures, Schedule and then Frames. The scale factor and
                // criteria links have no ON DELETE clause, so a row a definition still references
                // cannot be deleted.
                command.CommandText = "ALTER TABLE ExposureDefs ADD  CONSTRAINT FK_ExposureDefs_Machines FOREIGN KEY  "
                                      + "(MachineID) REFERENCES Machines (ID) ON DELETE CASCADE , "
                                      + "CONSTRAINT FK_ExposureDefs_PassFailCriteria FOREIGN KEY  "
                                      + "(PassFailCriteriaID) REFERENCES PassFailCriteria (ID), "
                                      + "CONSTRAINT FK_ExposureDefs_ScaleFactors FOREIGN KEY  "
                                      + "(ScaleFactorID) REFERENCES ScaleFactors (ID)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Adds the key that FK_Frames_Exposures needs, then links each exposure to its definition.
        /// </summary>
        private static void AddExposuresConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE Exposures ADD  CONSTRAINT PK_Exposures PRIMARY KEY (ID)";

                command.ExecuteNonQuery();

                // With the cascade, removing a definition removes its exposures, and through
                // FK_Frames_Exposures their frames as well.
                command.CommandText = "ALTER TABLE Exposures ADD  CONSTRAINT FK_Exposures_ExposureDefs FOREIGN KEY  "
                                      + "(ExpDefID) REFERENCES ExposureDefs (ID) ON DELETE CASCADE";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        private static void AddFramesConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE Frames ADD  CONSTRAINT PK_Frames PRIMARY KEY (ID)";

                command.ExecuteNonQuery();

                // Makes Frames the last step of the cascade chain that starts at Machines.
                command.CommandText = "ALTER TABLE Frames ADD  CONSTRAINT FK_Frames_Exposures FOREIGN KEY  "
                                      + "(ExpID) REFERENCES Exposures (ID)  ON DELETE CASCADE";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Adds only a primary key, since no table in this class declares a foreign key to
        /// Baselines.
        /// </summary>
        private static void AddBaselinesConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE Baselines ADD  CONSTRAINT PK_Baselines PRIMARY KEY (ID)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Same two-step pattern as the other constraint helpers. If the primary key statement
        /// fails, the foreign key statement is skipped.
        /// </summary>
        private static void AddScheduleConstraints( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                command.CommandText = "ALTER TABLE Schedule ADD  CONSTRAINT PK_Schedule PRIMARY KEY (ID)";

                command.ExecuteNonQuery();

                command.CommandText = "ALTER TABLE Schedule ADD CONSTRAINT FK_Schedule_ExposureDefs "
                                      + "FOREIGN KEY (ExpDefID) REFERENCES ExposureDefs (ID)  ON DELETE CASCADE";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }


        /// <summary>
        /// Inserts the scale factor row that ExposureDefs.ScaleFactorID points to by default.
        /// </summary>
        private static void AddDefaultScaleFactors( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                // The VALUES list is positional: the ID, Name 'Default', then eleven 1s for
                // CalFactor and Chamber1 through Chamber10. That is 2 + 11 = 13 values, matching
                // the 13 columns in CreateScaleFactors.
                command.CommandText = "INSERT INTO ScaleFactors VALUES( '00000000-0000-0000-0000-000000000001', 'Default'," +
                                        "1,1,1,1,1,1,1,1,1,1,1)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }

        /// <summary>
        /// Inserts the criteria row that ExposureDefs.PassFailCriteriaID points to by default.
        /// </summary>
        private static void AddDefaultPassFailCriteria( SqlCeConnection sqlConn )
        {
            try
            {
                SqlCeCommand command = sqlConn.CreateCommand();
                // The VALUES list is positional: the ID, Name 'Default (none)', then 0 for
                // CaxHigh, CaxLow, SymmPct and FlatPct. That is 6 values, matching the 6 columns
                // in CreatePassFailCriteria.
                command.CommandText = "INSERT INTO PassFailCriteria VALUES ( '00000000-0000-0000-0000-000000000002', 'Default (none)'," +
                                      "0, 0 ,0, 0)";

                command.ExecuteNonQuery();
            }
            catch( SqlCeException ex )
            {
                Database.ShowSQLErrors( ex );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error" );
            }
        }
    }
}
