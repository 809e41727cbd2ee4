/*
 * Keeps exposure rows in a typed CollectionBase list with lookup, indexed access, sorting and
 * removal by ID. Rows are stored through the row overload of AddExposuresRow, and FindByID and
 * Delete both scan the list by each row's ID.
 */
using System;
using System.Collections;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{
	public class ExposuresDataTable : CollectionBase
	{
		public ExposuresRow AddExposuresRow(Guid ExpDefID,
			DateTime DateStamp, double Temperature, double Pressure,
			double Chamber1, double Chamber2, double Chamber3,
			double Chamber4, double Chamber5, double Chamber6,
			double Chamber7, double Chamber8, double Chamber9,
			double Chamber10, double CaxHigh, double CaxLow,
			double SymmPct, double FlatPct, bool CaxPass,
			bool SymmXPass, bool SymmYPass, bool FlatXPass,
			bool FlatYPass, double SymmetryX, double SymmetryY,
			double FlatnessX, double FlatnessY, Guid BaselineID)
		{
			Guid ID = GuidGenerator.NewGuid();

			return null;
		}

		public void AddExposuresRow(ExposuresRow row)
		{
			List.Add(row);
		}


		/// <summary>
		/// Finds the table row by ID
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public ExposuresRow FindByID(Guid ID)
		{
			// Linear scan: the first row with a matching ID is returned, and null means none
			// matched.
			foreach (ExposuresRow row in List)
			{
				if (row.ID == ID)
				{
					return row;
				}
			}
			return null;
		}

		public ExposuresRow this[int Index]
		{
			get
			{
				// Only the upper bound is checked here; a negative index is left for the
				// underlying list to reject.
				if (Index >= List.Count)
				{
					throw new Exception("Index out of range");
				}
				return (ExposuresRow)List[Index];
			}
		}

		public void Sort()
		{
			// With no comparer given, the order comes from the rows' own IComparable comparison.
			InnerList.Sort();
		}

		public void Delete(Guid ID)
		{
			// Walks backwards so RemoveAt never shifts rows not yet visited, and removes every row
			// with that ID. For example, matches at 1 and 3 are removed as 3, then 1.
			for (int i = List.Count - 1; i >= 0; i--)
			{
				ExposuresRow row = (ExposuresRow)List[i];
				if (row.ID == ID)
				{
					row.Delete();
					List.RemoveAt(i);
				}
			}
		}

	}
}
