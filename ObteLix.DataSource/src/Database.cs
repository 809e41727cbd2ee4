/*
 * Wraps a local SQL Server CE database file that is kept in step with a remote SQL Server
 * publication through merge replication. The constructor builds one connection from the
 * settings-supplied file path, picks a remote server profile through SetRemoteServer, and prepares
 * a data set and adapter for the ExposureDefs table. Each replication method builds a fresh
 * SqlCeReplication, fills it from the shared connection string and the remote fields, then
 * disposes it in finally. Failures are shown to the user in message boxes and are not rethrown.
 * Synchronize also reloads ExposureDefs after syncing.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography;
using ObteLix.Util;

namespace ObteLix.DataSource
{
	public class Database
	{
        private const string DATABASE_NAME = @"ObteLix";
        private const string DATABASE_PASSWORD = @"";
        /// <summary>
        /// Read from SystemSettings on each access, so the connection string follows that setting,
        /// although dbConnection captures the path only once, in the constructor.
        /// </summary>
        private static string DATABASE_FILE { get { return SystemSettings.DatabaseFile; } }
        /// <summary>
        /// Shared by dbConnection, ConnectionString and the SubscriberConnectionString of every
        /// replication call.
        /// </summary>
        private static string DATABASE_CONNECTION_STRING { get { return @"Data Source=" + DATABASE_FILE + ";SSCE:Database Password=" + DATABASE_PASSWORD + ""; } }

        /// <summary>
        /// Publisher-side SQL Server login, used by Synchronize and ReinitializeSubscription
        /// alongside the Internet login that SetRemoteServer picks.
        /// </summary>
        private const string SQLSERVER_LOGIN = @"sa";
        private const string SQLSERVER_PASSWORD = @"YOUR_SQLSERVER_PASSWORD";

        private SqlCeConnection dbConnection = null;
        /// <summary>
        /// These four fields are written only by SetRemoteServer and read only by Synchronize and
        /// ReinitializeSubscription.
        /// </summary>
        private string remoteServerName;
        private string remoteLoginName;
        private string remotePassword;
        private string remoteServerAgentURL;

		// All data sets must be defined here.
		private DataSet dsExpDefs;
		private SqlCeDataAdapter daExpDefs;
        private System.Collections.ArrayList al;

		public Database()
		{
			// Define a connection to the database.
            dbConnection = new SqlCeConnection(DATABASE_CONNECTION_STRING);
            // Runs before any replication method can be called, so the remote fields are never
            // unset; being virtual, an override also runs here during construction.
            SetRemoteServer("fieldserver.example");

			// Initialize each data set for use with SqlCeDataAdapter.
			dsExpDefs = new DataSet("ExposureDefs");
            // The adapter uses dbConnection; Fill opens a closed connection itself and closes it
            // again afterwards.
            daExpDefs = new SqlCeDataAdapter("SELECT * FROM ExposureDefs", dbConnection);

            al = new System.Collections.ArrayList();
        }

        public static string ConnectionString
        {
            get
            {
                return DATABASE_CONNECTION_STRING;
            }
        }
        #region Private Methods
        /// <summary>
        /// Each error gets its own block with hex HResult, message, native error, source, nonzero
        /// numeric parameters and nonempty string parameters. The block is shown in its own message
        /// box, and the builder is then emptied for the next error, so three errors produce three
        /// boxes.
        /// </summary>
        public static void ShowSQLErrors(SqlCeException e)
		{
			SqlCeErrorCollection errorCollection = e.Errors;
			StringBuilder bld = new StringBuilder();

			// Enumerate the errors to a message box.
            Exception inner = e.InnerException;
            foreach (SqlCeError err in errorCollection)
            {
                bld.Append("\n Error Code: " + err.HResult.ToString("X"));
                bld.Append("\n Message   : " + err.Message);
                bld.Append("\n Minor Err.: " + err.NativeError);
                bld.Append("\n Source    : " + err.Source);
                // Notify if there are numeric error parameters.
                foreach (int numPar in err.NumericErrorParameters)
                    if (0 != numPar) bld.Append("\n Num. Par. : " + numPar);
                // Notify if there are error parameters.
                foreach (string errPar in err.ErrorParameters)
                    if (String.Empty != errPar) bld.Append("\n Err. Par. : " + errPar);

                MessageBox.Show(bld.ToString());
                bld.Remove(0, bld.Length);
            }
		}

		public virtual void SetRemoteServer(string serverName)
		{

			// Any name other than the two known ones falls back to the field server, so
			// remoteServerName always ends up as one of two values, which the second switch maps
			// to a login, password and server agent URL.
			switch(serverName) {
				case "devserver.example":
					remoteServerName = "devserver.example";
					break;
				case "fieldserver.example":
					remoteServerName = "fieldserver.example";
					break;
				default:
                    remoteServerName = "fieldserver.example";
					break;
			}

			switch(remoteServerName) {
				case "devserver.example":
					remoteLoginName = @"devuser";
					remotePassword = @"YOUR_REMOTE_PASSWORD";
					remoteServerAgentURL = @"http://" + remoteServerName + "/SSCEServerAgent/sscesa20.dll";
					break;
				case "fieldserver.example":
					remoteLoginName = @"fielduser";
					remotePassword = @"YOUR_SQLSERVER_PASSWORD";
					remoteServerAgentURL = @"http://" + remoteServerName + "/fieldagentrda/sscesa20.dll";
					break;
			}
        }

		private Int32 NewExposure(Int32 ExpDefID)
		{
			Int32 newKey = -1;

			SqlCeCommand cmd = new SqlCeCommand();
			
			cmd.Connection = dbConnection;
			cmd.CommandText = "INSERT INTO Exposures (ExpDefID, DateStamp) VALUES (@ExpDefID, @DateStamp)";
			cmd.Parameters.AddWithValue("@ExpDefID", ExpDefID);
			cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
			cmd.ExecuteNonQuery();

			// Find out what the new primary key value was
			cmd.Parameters.Clear();
			cmd.CommandText = "SELECT @@IDENTITY";
			SqlDecimal tKey = (SqlDecimal)cmd.ExecuteScalar();
			// The identity comes back as SqlDecimal and is converted through its string form, so a
			// key of 42 becomes "42" and then 42.
			newKey = Convert.ToInt32(tKey.ToString());	
	
			return newKey;
		}

		#endregion
        #region Replication
        /// <summary>
        /// Sets only the subscriber connection. A missing database file is created as part of the
        /// subscription; an existing file is attached instead.
        /// </summary>
        public virtual void CreateSubscription()
        {
            SqlCeReplication repl = null;
            try
            {
                repl = new SqlCeReplication();
                repl.SubscriberConnectionString = DATABASE_CONNECTION_STRING;
                if (!File.Exists(DATABASE_FILE))
                    repl.AddSubscription(AddOption.CreateDatabase);
                else
                    repl.AddSubscription(AddOption.ExistingDatabase);
            }
            catch (SqlCeException eSql) { ShowSQLErrors(eSql); }
            catch (Exception e) { MessageBox.Show(e.Message, "Error"); }
            finally
            {
                repl.Dispose();
            }
        }

        public virtual void Synchronize()
        {
            SqlCeReplication repl = null;
            try
            {
                repl = new SqlCeReplication();
                repl.InternetUrl = remoteServerAgentURL;
                repl.InternetLogin = remoteLoginName;
                repl.InternetPassword = remotePassword;
                repl.Publisher = remoteServerName;
                repl.PublisherDatabase = DATABASE_NAME;
                repl.PublisherLogin = SQLSERVER_LOGIN;
                repl.PublisherPassword = SQLSERVER_PASSWORD;
                repl.Publication = "ObteLixPublication";
                repl.Subscriber = "Subscriber";
                repl.SubscriberConnectionString = DATABASE_CONNECTION_STRING;

                // Syncing needs the local file; without it the user is told to create a database
                // and nothing else happens.
                if (File.Exists(DATABASE_FILE))
                {
                    repl.Synchronize();

                    // Clearing first keeps a repeat sync from leaving stale rows next to fresh
                    // ones.
                    dsExpDefs.Clear();
                    // The adapter outlives each call, so the mapping is added only once; adding it
                    // a second time would fail. Fill's default source name is "Table", so the
                    // mapping puts the rows into a table named ExposureDefs.
                    if (!daExpDefs.TableMappings.Contains("Table"))
                        daExpDefs.TableMappings.Add("Table", "ExposureDefs");
                    daExpDefs.Fill(dsExpDefs);

                }
                else  // Database does not exist so Prompt user that they first need to create one
                    MessageBox.Show("You must first create a database", "Error");
            }
            catch (SqlCeException eSql) { ShowSQLErrors(eSql); }
            catch (Exception e) { MessageBox.Show(e.Message, "Error"); }
            finally
            {
                repl.Dispose();
            }
        }

        public virtual void ReinitializeSubscription()
        {
            SqlCeReplication repl = null;
            try
            {
                repl = new SqlCeReplication();
                repl.InternetUrl = remoteServerAgentURL;
                repl.InternetLogin = remoteLoginName;
                repl.InternetPassword = remotePassword;
                repl.Publisher = remoteServerName;
                repl.PublisherDatabase = DATABASE_NAME;
                repl.PublisherLogin = SQLSERVER_LOGIN;
                repl.PublisherPassword = SQLSERVER_PASSWORD;
                repl.Publication = "ObteLixPublication";
                repl.Subscriber = "Subscriber";
                repl.SubscriberConnectionString = DATABASE_CONNECTION_STRING;

                if (File.Exists(DATABASE_FILE))
                {
                    // Passing true uploads pending local changes before reinitializing, and the
                    // Synchronize that follows pulls a fresh snapshot. Unlike Synchronize, this
                    // method does not reload dsExpDefs.
                    repl.ReinitializeSubscription(true);
                    repl.Synchronize();
                }
                else  // Database does not exist so Prompt user that they first need to create one
                    MessageBox.Show("You must first create a database", "Error");
            }
            catch (SqlCeException eSql) { ShowSQLErrors(eSql); }
            catch (Exception e) { MessageBox.Show(e.Message, "Error"); }
            finally
            {
                repl.Dispose();
            }
        }

        public virtual void DropSubscription()
        {
            SqlCeReplication repl = null;
            try
            {
                    repl = new SqlCeReplication();
                    repl.SubscriberConnectionString = DATABASE_CONNECTION_STRING;
                    // DropDatabase also deletes the local file, so a later CreateSubscription
                    // takes its create-database branch.
                    if (File.Exists(DATABASE_FILE))
                        repl.DropSubscription(DropOption.DropDatabase);
                    else
                        MessageBox.Show("You must first create a database", "Error");
            }
            catch (SqlCeException eSql) { ShowSQLErrors(eSql); }
            catch (Exception e) { MessageBox.Show(e.Message, "Error"); }
            finally
            {
                repl.Dispose();
            }
        }
        #endregion
    }
}
