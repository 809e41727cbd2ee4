/*
 * Keeps BaselinesRow objects in a CollectionBase list. Rows are added one at a time and found by
 * ID with a linear scan that returns null when none matches. Save has each row save itself, and
 * Delete removes one row by ID.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Util;
using System.Collections;

namespace ObteLix.ServiceLayer {

	#region BaselinesDataTable
	///<summary>
	///Represents the strongly named DataTable class.
	///</summary>
	public class BaselinesDataTable : System.Collections.CollectionBase
	{

		public BaselinesRow FindByID(Guid ID) 
		{
			foreach (BaselinesRow row in List) 
			{
				if (row.ID == ID)
					return row;
			}
			return null;
		}

		public BaselinesRow AddBaselinesRow( 
			float Chamber1 , 
			float Chamber2 , 
			float Chamber3 , 
			float Chamber4 , 
			float Chamber5 , 
			float Chamber6 , 
			float Chamber7 , 
			float Chamber8 , 
			float Chamber9 , 
			float Chamber10) 
		{
			Guid ID = GuidGenerator.NewGuid();
			throw new Exception ("AddBaselinesRow (float, float... Not Implemented)");
		}
		public void AddBaselinesRow (BaselinesRow row)
		{
			List.Add(row);
		}

		public void Save()
		{
			foreach (DBBaseRow row in List)
				row.Save();
		}

		public void Delete(Guid ID) 
		{
			foreach (BaselinesRow row in List) 
			{
				if (row.ID == ID)
				{
					// The row deletes its own record before it leaves the list; the break ends the
					// loop because the list has just changed under the enumerator.
					row.Delete();
					List.Remove(row);
					break;
				}
			}
			
		}
	}

	#endregion
}
