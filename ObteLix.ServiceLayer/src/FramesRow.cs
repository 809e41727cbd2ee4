/*
 * Holds one frame record: its own Guid, the ExpID it belongs to, the FrameTicks and AccTicks
 * counts, and ten chamber readings stored as double. The constructor takes the readings as float
 * and widens them to double. The integer indexer gives position-based access to the chambers.
 * Unlike BaselinesRow, none of the setters here sets m_bChanged. FramesRowChangeEvent pairs a row
 * with the DataRowAction applied to it.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using ObteLix.Util;


namespace ObteLix.ServiceLayer {

	/// <summary>
	/// Represents strongly named DataRow class.
	///</summary>
	public class FramesRow : DBBaseRow
	{
		private Guid	m_ID	= GuidGenerator.NewGuid();	
		private Guid	m_ExpID;
		private int		m_FrameTicks;
		private int		m_AccTicks;
		private double	m_Chamber1;
		private double	m_Chamber2;
		private double	m_Chamber3;
		private double	m_Chamber4;
		private double	m_Chamber5;
		private double	m_Chamber6;
		private double	m_Chamber7;
		private double	m_Chamber8;
		private double	m_Chamber9;
		private double	m_Chamber10;

		public FramesRow(Guid ExpID ,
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
			// ID reads m_ID, which already holds the Guid from its initializer, so this assignment
			// keeps that generated value.
			m_ID		= ID;
			m_ExpID		= ExpID;
			m_FrameTicks= FrameTicks;
			m_AccTicks	= AccTicks;
			// Each float widens exactly to double, so 1.1f is stored as that float's nearest value
			// (about 1.10000002), not as the double 1.1.
			m_Chamber1	= Chamber1;
			m_Chamber2	= Chamber2;
			m_Chamber3	= Chamber3;
			m_Chamber4	= Chamber4;
			m_Chamber5	= Chamber5;
			m_Chamber6	= Chamber6;
			m_Chamber7	= Chamber7;
			m_Chamber8	= Chamber8;
			m_Chamber9	= Chamber9;
			m_Chamber10	= Chamber10;
		}
		public Guid ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}
		public Guid ExpID
		{
			get
			{
				return m_ExpID;
			}
			set
			{
				m_ExpID = value;
			}
		}
		public int FrameTicks
		{
			get
			{
				return m_FrameTicks;
			}
			set
			{
				m_FrameTicks = value;
			}
		}
		public int AccTicks
		{
			get
			{
				return m_AccTicks;
			}
			set
			{
				m_AccTicks = value;
			}
		}
		public double Chamber1
		{
			get
			{
				return m_Chamber1;
			}
			set
			{
				m_Chamber1 = value;
			}
		}
		public double Chamber2
		{
			get
			{
				return m_Chamber2;
			}
			set
			{
				m_Chamber2 = value;
			}
		}
		public double Chamber3
		{
			get
			{
				return m_Chamber3;
			}
			set
			{
					m_Chamber3 = value;
			}
		}
		public double Chamber4
		{
			get
			{
				return m_Chamber4;
			}
			set
			{
				m_Chamber4 = value;
			}
		}
		public double Chamber5
		{
			get
			{
				return m_Chamber5;
			}
			set
			{
				m_Chamber5 = value;
			}
		}
		public double Chamber6
		{
			get
			{
				return m_Chamber6;
			}
			set
			{
				m_Chamber6 = value;
			}
		}

		public double Chamber7
		{
			get
			{
				return m_Chamber7;
			}
			set
			{
				m_Chamber7 = value;
			}
		}
		public double Chamber8
		{
			get
			{
				return m_Chamber8;
			}
			set
			{
				m_Chamber8 = value;
			}
		}
		public double Chamber9
		{
			get
			{
				return m_Chamber9;
			}
			set
			{
				m_Chamber9 = value;
			}
		}
		public double Chamber10
		{
			get
			{
				return m_Chamber10;
			}
			set
			{
				m_Chamber10 = value;
			}
		}

		/// <summary>
		/// Maps a zero-based index to Chamber(index+1), so index 4 reads or writes Chamber5. The
		/// getter finds the property by name through reflection, while the setter uses a switch.
		/// For an index outside 0 to 9 the getter finds no property and the call fails, while the
		/// setter does nothing.
		/// </summary>
		public double this [int index]
		{
			get
			{
				Type t = Type.GetType("ObteLix.ServiceLayer.FramesRow");
				System.Reflection.PropertyInfo pi = t.GetProperty("Chamber"+(index+1));

				return (double)pi.GetValue(this,null);
			}
			set
			{
				switch(index)
				{
					case 0: Chamber1 = value; break;
					case 1: Chamber2 = value; break;
					case 2: Chamber3 = value; break;
					case 3: Chamber4 = value; break;
					case 4: Chamber5 = value; break;
					case 5: Chamber6 = value; break;
					case 6: Chamber7 = value; break;
					case 7: Chamber8 = value; break;
					case 8: Chamber9 = value; break;
					case 9: Chamber10 = value; break;
				}
			}
		}

		public ExposuresRow ExposuresRow
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

	}

	#region FramesRowChangeEvent
	/// <summary>
	/// Row event argument class
	/// </summary>
	internal class FramesRowChangeEvent : EventArgs 
	{
		
		/// <summary>
		/// Both fields are set only by the constructor and are exposed read-only.
		/// </summary>
		private FramesRow eventRow;
		private DataRowAction eventAction;

		public FramesRowChangeEvent(FramesRow row, DataRowAction action) 
		{
			this.eventRow = row;
			this.eventAction = action;
		}

		public FramesRow Row 
		{
			get 
			{
				return this.eventRow;
			}
		}

		public DataRowAction Action 
		{
			get 
			{
				return this.eventAction;
			}
		}
	}
	#endregion
}
