// Stand-in for OpenNETCF.Data.CSV (Smart Device Framework): reads a comma-separated file into a
// DataTable of string columns. Quoted fields may hold commas, line breaks and doubled quotes.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using OpenNETCF.IO;

namespace OpenNETCF.Data.CSV
{
	public class CSVDataAdapter
	{
		private string fileName;
		private bool hasHeader;

		public CSVDataAdapter(string fileName, bool firstRowHasHeaders)
		{
			this.fileName = fileName;
			hasHeader = firstRowHasHeaders;
		}

		// Adds the file's records to the named table (created when missing) and returns how many
		// were added. Without a header the columns are Column1, Column2, ...; a record longer than
		// the others adds columns, a shorter one leaves the rest empty.
		public int Fill(DataSet dataSet, string srcTable)
		{
			DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
			int count = 0;
			using (StreamReader reader = new StreamReader(DevicePath.ToHost(fileName)))
			{
				List<string> fields;
				bool header = hasHeader;
				while ((fields = ReadRecord(reader)) != null)
				{
					if (fields.Count == 1 && fields[0] == "")
						continue;
					if (header)
					{
						foreach (string name in fields)
							table.Columns.Add(name == "" || table.Columns.Contains(name) ? null : name, typeof(string));
						header = false;
						continue;
					}
					while (table.Columns.Count < fields.Count)
						table.Columns.Add(null, typeof(string));
					DataRow row = table.NewRow();
					for (int i = 0; i < fields.Count; i++)
						row[i] = fields[i];
					table.Rows.Add(row);
					count++;
				}
			}
			return count;
		}

		// One record, or null at the end of the file.
		private static List<string> ReadRecord(TextReader reader)
		{
			if (reader.Peek() < 0)
				return null;
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			int c;
			while ((c = reader.Read()) >= 0)
			{
				if (quoted)
				{
					if (c != '"')
						field.Append((char)c);
					else if (reader.Peek() == '"')
						field.Append((char)reader.Read());
					else
						quoted = false;
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && reader.Peek() == '\n')
						reader.Read();
					break;
				}
				else
					field.Append((char)c);
			}
			fields.Add(field.ToString());
			return fields;
		}
	}
}
