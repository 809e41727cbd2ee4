/*
 * Holds ExposureDefsRow objects in a CollectionBase list, with linear lookup by ID, creation of
 * rows with new Guids, sorting, saving every row, and removing and deleting one row.
 */
using System;
using System.Collections;

namespace ObteLix.ServiceLayer
{
    public class ExposureDefsDataTable : System.Collections.CollectionBase
	{
		public ExposureDefsRow FindByID(Guid ID)
		{
			foreach(ExposureDefsRow row in this.List)
			{
				if(row.ID == ID)
				{
					return row;
				}
			}
			return null;
		}

		public ExposureDefsRow NewExposureDefsRow()
		{
			ExposureDefsRow row = new ExposureDefsRow();
			// The new row gets its ID here but is not added to the list; AddExposureDefsRow does
			// that.
			row.ID = Util.GuidGenerator.NewGuid();
			return row;
		}
		
		public void AddExposureDefsRow(ExposureDefsRow row)
		{
			this.List.Add(row);
		}

		public void Sort()
		{
			// Without a comparer, the sort depends on the rows implementing IComparable.
			this.InnerList.Sort();
		}
		
		public void Sort(IComparer comparer)
		{
			this.InnerList.Sort(comparer);
		}

        public void Save()
        {
            // Each item is treated as a DBBaseRow and saved in list order.
            foreach (DBBaseRow item in this.List)
            {
                item.Save();
            }
        }
        public void Delete(Guid ID)
        {
            foreach (ExposureDefsRow row in this.List)
            {
                if (row.ID == ID)
                {
                    // Removing during foreach is followed at once by break, since continuing to
                    // enumerate a changed list would throw.
                    this.List.Remove(row);
                    row.Delete();
                    break;
                }
            }
        }

	}
}
