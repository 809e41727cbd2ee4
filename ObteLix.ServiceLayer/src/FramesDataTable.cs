/*
 * Keeps FramesRow objects in a CollectionBase list. It offers lookup by ID through a linear scan
 * that returns null when none matches, typed get and set by position, and deletion of one row by
 * ID.
 */
using System;
using System.Data.SqlServerCe;
using System.Collections;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{
	#region FramesDataTable

	///<summary>
	///Typed Data Table
	///</summary>
	public class FramesDataTable : System.Collections.CollectionBase
	{
		public FramesRow AddFramesRow(Guid ExpID , 
			int FrameTicks , 
			int AccTicks , 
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
			return null;
		}

		public FramesRow FindByID( Guid ID) 
		{
			foreach (FramesRow row in List) 
			{
				if (row.ID == ID)
					return row;
			}
			return null;
		}

		#region Iterator support
		public FramesRow this[int index] 
		{
			get 
			{
				return (FramesRow)List[index];
			}
			set 
			{
				List[index] = value;
			}
		}
		#endregion

		public void Delete( Guid ID) 
		{
			foreach (FramesRow row in List) 
			{
				if (row.ID == ID)
				{
					// Only the first match is deleted. The break leaves the loop right after
					// List.Remove, so the enumerator is not advanced over the changed list.
					row.Delete();
					List.Remove(row);
					break;
				}
			}
		}
	}

	#endregion
}
