/*
 * Keeps data objects in one Hashtable keyed by format string; the two-argument constructor and
 * SetData add entries, and GetData and GetDataPresent look them up.
 */
using System.Collections;

namespace OpenNETCF.Windows.Forms
{
	#region DataObject
	public class DataObject : IDataObject
	{
		private Hashtable m_data;

		public DataObject()
		{
			m_data = new Hashtable();
		}

		public DataObject(string format, object data) : this()
		{
			m_data.Add(format, data);
		}

		#region IDataObject Members

		public object GetData(string format)
		{
			try
			{
				return m_data[format];
			}
			catch
			{
				return null;
			}
		}

		public bool GetDataPresent(string format)
		{
			return m_data.ContainsKey(format);
		}

		public void SetData(string format, object data)
		{
            // Hashtable.Add throws on a format already present.
            m_data.Add(format, data);
		}

		#endregion
	}
	#endregion
}
