using System;
using System.Data.SqlServerCe;
using System.Data;

namespace ObteLix.ServiceLayer
{
    public sealed class PassFailCriteria
    {
        public static PassFailCriteriaRow FindByID(Guid PassFailCriteriaID)
        {
            AdminManager.Instance.sqlConnection1.Open();
            
            // A parameterised query rather than a TableDirect seek, so no index name is needed
            // here.
            SqlCeCommand sqlcom = new SqlCeCommand("SELECT * FROM PassFailCriteria WHERE ID=@ID;", AdminManager.Instance.sqlConnection1);
            sqlcom.Parameters.AddWithValue("@ID", PassFailCriteriaID);

            SqlCeDataReader dr = sqlcom.ExecuteReader();
            PassFailCriteriaRow row = null;

            // Only the first matching row is read; any further rows with the same ID are ignored.
            if (!dr.IsClosed && dr.Read())
            {
                row = new PassFailCriteriaRow();
                
                ObjectFromDataReader(row, dr);
            }
            if (!dr.IsClosed)
                dr.Close();
            // Without try/finally, a reader error skips this Close and the shared connection stays
            // open.
            AdminManager.Instance.sqlConnection1.Close();
            return row;
        }

        public static PassFailCriteriaDataTable GetAll()
        {
            PassFailCriteriaDataTable a = new PassFailCriteriaDataTable();
            AdminManager.Instance.sqlConnection1.Open();
            SqlCeCommand selectCmd = new SqlCeCommand("PassFailCriteria", AdminManager.Instance.sqlConnection1);
            selectCmd.CommandType = CommandType.TableDirect;
            SqlCeDataReader dr = selectCmd.ExecuteReader();

            if (!dr.IsClosed)
            {
                while (dr.Read())
                {
                    PassFailCriteriaRow row = new PassFailCriteriaRow();
                    ObjectFromDataReader(row, dr);
                    a.AddPassFailCriteriaRow(row);
                }
            }
            if (!dr.IsClosed)
                dr.Close();
            AdminManager.Instance.sqlConnection1.Close();
            return a;
        }

        /// <summary>
        /// Ordinals: 0 ID, 1 Name, 2 CaxHigh, 3 CaxLow, 4 SymmPct, 5 FlatPct; these follow the
        /// table's column order.
        /// </summary>
        private static void ObjectFromDataReader(PassFailCriteriaRow row, SqlCeDataReader dr)
        {
            
            row.ID = dr.GetGuid(0);
            row.Name = dr.GetString(1);
            row.CaxHigh = dr.GetFloat(2);
            row.CaxLow = dr.GetFloat(3);
            row.SymmPct = dr.GetFloat(4);
            row.FlatPct = dr.GetFloat(5);
                        
            row.m_bChanged = false;
        }



    }
}
