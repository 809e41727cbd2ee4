/*
 * Keeps ScaleFactorsRow objects in a CollectionBase list, with lookup by ID, a removal that
 * deletes the database record first, and a Save that writes each row in turn. Adding does not
 * check for duplicate IDs, so FindByID and Delete act on the first match.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using ObteLix.Util;

namespace ObteLix.ServiceLayer
{

    public class ScaleFactorsDataTable : CollectionBase
    {
        public void Add(ScaleFactorsRow rowScaleFactors)
        {
            List.Add(rowScaleFactors);
        }

        /// <summary>
        /// Scans the list linearly and returns null when no row has that ID.
        /// </summary>
        public ScaleFactorsRow FindByID(Guid ID)
        {
            foreach (ScaleFactorsRow row in List)
            {
                if (row.ID == ID)
                {
                    return row;
                }
            }
            return null;
        }

        public void AddScaleFactorsRow(ScaleFactorsRow row)
        {
            List.Add(row);
        }

        public ScaleFactorsRow AddScaleFactorsRow(String Name, Double CalFactor, Double Chamber1, Double Chamber2, Double Chamber3, Double Chamber4,
           Double Chamber5, Double Chamber6, Double Chamber7, Double Chamber8, Double Chamber9, Double Chamber10)
        {
            Guid ID = GuidGenerator.NewGuid();
            return null;
        }
        /// <summary>
        /// Creates a row with a new ID but does not add it to the list. The attribute's false
        /// argument makes callers get a compiler warning, not an error.
        /// </summary>
        [ObsoleteAttribute("Use add instead", false)]
        public ScaleFactorsRow NewScaleFactorsRow()
        {
            ScaleFactorsRow rowScaleFactors = new ScaleFactorsRow();
            rowScaleFactors.ID = GuidGenerator.NewGuid();
            return rowScaleFactors;
        }

        public void Delete(Guid ID)
        {
            foreach (ScaleFactorsRow row in List)
            {
                if (row.ID == ID)
                {
                    try
                    {
                        // The database delete runs first; if it throws, a message is shown and the
                        // row stays in the list.
                        row.Delete();
                    }
                    catch
                    {
                        MessageBox.Show("The scale factor cannot be deleted.", "Attention");
                        return;
                    }
                    List.Remove(row);
                    // Leaving the loop right after Remove stops the enumeration of a list that has
                    // just changed, which the enumerator would reject on its next step.
                    break;
                }
            }
        }

        public void Save()
        {
            // Rows are saved in list order, and an exception from one row stops the rest.
            foreach (DBBaseRow row in List)
            {
                row.Save();
            }
        }

    }
}
