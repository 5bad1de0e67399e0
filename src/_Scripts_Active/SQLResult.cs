/*
 * Reads a whole IDataReader result into memory as rows of NSMutableArray cells, then answers typed
 * lookups by row and by column index or name. The constructor reads and closes the reader,
 * lowercases column names into m_columnHeaders and a name-to-index map, and stores each cell by
 * its field type. The ForColumn methods lowercase the name, look up its index and call the
 * matching ForColumnIndex method, which reads the stored cell and converts it. Helpers find rows
 * by their id column and rebuild a row as a name-to-string dictionary.
 */
using UnityEngine;
using System;
using System.Data;
using ExtensionMethods;

public class SQLResult
{
	/// <summary>
	/// Maps each lowercased column name to its index wrapped in NSNumber.
	/// </summary>
	private NSMutableDictionary m_indexForColumnName;
	private NSMutableArray m_columnHeaders;
	private NSMutableArray m_table;
	/// <summary>
	/// Taken from FieldCount; every row array holds this many cells.
	/// </summary>
	private int m_columnCount;
	
	/// <summary>
	/// The reader is read to its end and closed here, so the caller cannot read from it afterwards.
	/// </summary>
	public SQLResult(IDataReader statement)
	{
		m_columnCount = statement.FieldCount;
		m_table = new NSMutableArray().initWithCapacity(0);
		m_columnHeaders = new NSMutableArray().initWithCapacity(m_columnCount);
		m_indexForColumnName = new NSMutableDictionary();
		
		// Populate column data
		for(int i = 0; i < m_columnCount; i++)
		{
			string columnName = statement.GetName(i);
			m_indexForColumnName.setObjectforKey(NSNumber.numberWithInt(i), columnName.ToLower());
			m_columnHeaders.insertObjectatIndex(columnName.ToLower(), i);
		}

		// Populate table data
		while (statement.Read())
		{
			NSMutableArray rowData = new NSMutableArray().initWithCapacity(m_columnCount);
			
			for (int columnIndex = 0; columnIndex < m_columnCount; columnIndex++)
			{
				Type type = statement.GetFieldType(columnIndex);
				// Integer columns go through Convert.ToInt32, so a long outside the int range
				// throws OverflowException; a null cell is stored as 0.
				if (type == typeof(int) || type == typeof(long))
				{
					if (statement.IsDBNull(columnIndex))
					{
						rowData.insertObjectatIndex(0, columnIndex);
					}
					else
					{
						rowData.insertObjectatIndex(NSNumber.numberWithInt(Convert.ToInt32(statement.GetValue(columnIndex))), columnIndex);
					}
				}
				else if (type == typeof(float) || type == typeof(double))
				{
					if (statement.IsDBNull(columnIndex))
					{
						rowData.insertObjectatIndex(0.0, columnIndex);
					}
					else
					{
						rowData.insertObjectatIndex(NSNumber.numberWithDouble(Convert.ToDouble(statement.GetValue(columnIndex))), columnIndex);
					}
				}
				else if (type == typeof(bool))
				{
					rowData.insertObjectatIndex(statement.IsDBNull(columnIndex) ? false : statement.GetBoolean(columnIndex), columnIndex);
				}
				else
				{
					string value = string.Empty;
					if(!statement.IsDBNull(columnIndex))
						value = statement.GetString(columnIndex);
					
					rowData.insertObjectatIndex(value, columnIndex);
					value.release();
				}
			}
			m_table.addObject(rowData);
			rowData.release();
		}
		statement.Close();
	}

	/// <summary>
	/// Releases and nulls the three collections, so every accessor after this finds null
	/// collections.
	/// </summary>
	public virtual void Dispose()
	{
		m_table.release();
		m_table = null;
		
		m_indexForColumnName.release();
		m_indexForColumnName = null;
		
		m_columnHeaders.release();
		m_columnHeaders = null;
	}

	/// <summary>
	/// The name is lowercased to match the stored keys, so lookups by name ignore case.
	/// </summary>
	public string stringForColumn(int row, string columnName) { return stringForColumnIndex(row, m_indexForColumnName.objectForKey(columnName.ToLower()).intValue()); }
	public string stringForColumnIndex(int row, int columnIndex)
	{
		object value = ((NSArray)m_table.objectAtIndex(row)).objectAtIndex(columnIndex);
		return value.ToString();
	}

	public int intForColumn(int row, string columnName) { return intForColumnIndex(row, m_indexForColumnName.objectForKey(columnName.ToLower()).intValue()); }
	public int intForColumnIndex(int row, int columnIndex)
	{
		object value = ((NSArray)m_table.objectAtIndex(row)).objectAtIndex(columnIndex);
		return Convert.ToInt32(value);
	}

	public float floatForColumn(int row, string columnName) { return floatForColumnIndex(row, m_indexForColumnName.objectForKey(columnName.ToLower()).intValue()); }	
	public float floatForColumnIndex(int row, int columnIndex)
	{
		object value = ((NSArray)m_table.objectAtIndex(row)).objectAtIndex(columnIndex);
		return Convert.ToSingle(value);
	}
	
	public Vector4 vector4ForColumn(int row, string columnName) { return vector4ForColumnIndex(row, m_indexForColumnName.objectForKey(columnName.ToLower()).intValue()); }
	public Vector4 vector4ForColumnIndex(int row, int columnIndex)
	{
		string value = stringForColumnIndex(row, columnIndex);
		Vector4 vector4;
		GlobalMembersKitAsset.setFromString(out vector4, value);
		return vector4;
	}

	/// <summary>
	/// Returns the id of the last stored row plus one, not the largest id: rows with ids 3, 7, 5
	/// give 6, and an empty result gives 1.
	/// </summary>
	public int getAutoIncID()
	{
		int lastID = getRowCount() > 0 ? intForColumn(getRowCount() - 1, "id") : 0;
		return lastID + 1;
	}

	public int getRowCount()
	{
		return m_table.count();
	}
	public int getColumnCount()
	{
		return m_columnCount;
	}

	public string getColumnHeader(int index)
	{
		return m_columnHeaders.objectAtIndex(index).ToString();
	}

	/// <summary>
	/// Unlike the ForColumn methods this does not lowercase, so columnName must already be
	/// lowercase to match a stored key.
	/// </summary>
	public int getColumnIndex(string columnName)
	{
		return m_indexForColumnName.objectForKey(columnName).intValue();
	}
	
	/// <summary>
	/// Scans rows in order and returns the first whose id equals _id, or -1 when none does.
	/// </summary>
	public int getRowIndexFromID(int _id)
	{
		int idColumn = getColumnIndex("id");
		for (int rowIndex = 0; rowIndex < getRowCount(); ++rowIndex)
		{
			if (_id == intForColumnIndex(rowIndex, idColumn))
				return rowIndex;
		}
		return -1;
	}

	/// <summary>
	/// Returns null for an index outside 0 to getRowCount()-1. Otherwise it builds a new dictionary
	/// from each lowercased header to that cell's ToString text.
	/// </summary>
	public NSMutableDictionary getSQLRow(int rowIndex)
	{
		if (rowIndex < 0)
			return null;
		if (rowIndex >= getRowCount())
			return null;

		NSMutableDictionary dict = new NSMutableDictionary().initWithCapacity(m_columnCount);
		NSMutableArray row = (NSMutableArray)m_table.objectAtIndex(rowIndex);
		for (int columnIndex = 0; columnIndex < m_columnCount; ++columnIndex)
		{
			string key = m_columnHeaders.objectAtIndex(columnIndex).ToString();
			string value = row.objectAtIndex(columnIndex).ToString();
			
			dict.setObjectforKey(value, key);
		}
		return dict;
	}

	/// <summary>
	/// Reads, as strings, 20 columns whose names are formatted from the numbers 1 to 20 after a
	/// leading p; each of them must exist in the result.
	/// </summary>
	public NSMutableArray getSQLRowParameters(int rowIndex)
	{
		NSMutableArray parameters = new NSMutableArray();
		for (int i = 0; i < 20; ++i)
		{
			string columnName = NSString.stringWithFormat("p%i", i + 1);
			parameters.addObject(stringForColumn(rowIndex, columnName));
		}
		return parameters;
	}
}
