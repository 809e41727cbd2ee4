/*
 * Base for data rows that write themselves to the database. A subclass supplies update, insert and
 * delete commands bound to AdminManager's shared connection. Save first tries an update; if no row
 * was affected, it tries an insert, which covers a row not yet in the table. Both Save and Delete
 * open the shared connection, run the command and close it again. The m_bChanged flag ties this to
 * the table readers: they clear it after loading, and Save skips any row whose flag is false.
 */
using System;
using System.Data.SqlServerCe;
using System.Diagnostics;

namespace ObteLix.ServiceLayer
{
    public class DBBaseRow
    {

        /// <summary>
        /// False after a row is loaded or a statement has written it. Save returns at once while it
        /// is false.
        /// </summary>
        internal bool m_bChanged;
        internal bool m_bDBCreated;

        public void Save()
        {
            int start_time = System.Environment.TickCount;

            // If no changes are made, return without saving.
            //
            if (!m_bChanged)
            {
                return;
            }

            int nChanges = 0;
            SqlCeCommand cmd;
           
            try
            {
                // Opens the shared connection, so it must be closed on entry. An open failure is
                // rethrown and the row stays marked changed.
                AdminManager.Instance.sqlConnection1.Open();

            }
            catch (System.Exception)
            {
                // As in Delete, a connection that cannot be opened reaches the caller, and the row
                // stays marked changed.
                throw;
            }
            // If the connection still isn't open, the method gives up quietly, leaving the row
            // marked changed.
            if (AdminManager.Instance.sqlConnection1.State != System.Data.ConnectionState.Open)
            {
                return;
            }


            // Prepare the update command.
            //
            start_time = System.Environment.TickCount;

            try
            {
                cmd = GetUpdateCommand();
                // The rows-affected count decides the next step. 0 means no row with this key
                // exists, so the insert below runs.
                nChanges = cmd.ExecuteNonQuery();
            }
            catch (SqlCeException)
            {
                // Bad row data or something is wrong.
                // record is unchanged.
            }

            // Save failed.  Record not yet in table.
            //
            if (nChanges == 0)
            {
                start_time = System.Environment.TickCount;


                try
                {
                    // The insert runs only when the update wrote nothing or failed with a
                    // SqlCeException.
                    cmd = GetInsertCommand();
                    nChanges = cmd.ExecuteNonQuery();
                }
                catch (SqlCeException)
                {
                    // Neither statement wrote the row: the error reaches the caller.
                    AdminManager.Instance.sqlConnection1.Close();
                    // The connection is closed before rethrowing, so a later call can open it
                    // again.
                    throw;
                }
            }

            // The flag is cleared only when one of the two statements actually wrote a row.
            if (nChanges > 0)
            {
                m_bChanged = false;

            }

            AdminManager.Instance.sqlConnection1.Close();
        }
        /// <summary>
        /// Removes the row with the subclass's delete command. SqlCeException is rethrown, and the
        /// connection is closed in every case.
        /// </summary>
        public void Delete()
        {
            int nChanges = 0;
            SqlCeCommand cmd;

            try
            {
                AdminManager.Instance.sqlConnection1.Open();

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            if (AdminManager.Instance.sqlConnection1.State != System.Data.ConnectionState.Open)
            {
                return;
            }

            try
            {
                try
                {

                    // Prepare the delete command.
                    //
                    cmd = GetDeleteCommand();
                    nChanges = cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    throw ex;
                }
            }
            finally
            {
                // nChanges is nonzero only if ExecuteNonQuery returned, so a failed delete leaves
                // the flag as it was.
                if (nChanges > 0)
                {
                    m_bChanged = false;

                }
                AdminManager.Instance.sqlConnection1.Close();
            }
        }
        /// <summary>
        /// Calls to this method are left out of builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void DebugString()
        {
            Debug.IndentLevel += 1;
            Type t = this.GetType();
            System.Reflection.PropertyInfo[] properties = t.GetProperties(System.Reflection.BindingFlags.Public 
                | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.PropertyInfo pi in properties)
            {                
            }
            Debug.IndentLevel -= 1;

        }
        /// <summary>
        /// Subclasses override these three methods to return commands on the shared connection.
        /// Save and Delete call ExecuteNonQuery on whatever is returned.
        /// </summary>
        public virtual SqlCeCommand GetUpdateCommand()
        {
            return null;
        }
        public virtual SqlCeCommand GetInsertCommand()
        {
            return null;
        }
        public virtual SqlCeCommand GetDeleteCommand()
        {
            return null;
        }

    }
}
