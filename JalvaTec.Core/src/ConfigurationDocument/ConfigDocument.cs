/*
 * Stores string settings in an XML file as one DataSet table with a single row and one column per
 * key. Both GetValue and SetValue load the whole file into a new DataSet, look for the column
 * whose caption matches the key, and write the whole file back when they change it. A missing file
 * is created holding only the requested key. A missing key is added as a new string column, so
 * reading an absent key also saves its default.
 */
using System;
using System.Data;
using System.IO;

namespace JalvaTec.Core.ConfigurationDocument
{
	public sealed class ConfigDocument
	{
		public static string GetValue(string pathConfigDocument, string key, string defaultValue)
		{
			// This is returned only when a default was written; a value that is found is returned
			// directly from the loop.
			string retorno = "";
			DataSet dsXmlDoc = new DataSet("ROOT");

			if(!File.Exists(pathConfigDocument))
			{
				DataTable dataTable = new DataTable("Config");
				DataColumn dataColumn = new DataColumn();
				dataColumn.ColumnName = key;
				dataColumn.DataType = System.Type.GetType("System.String");
				dataTable.Columns.Add(dataColumn);
				dsXmlDoc.Tables.Add(dataTable);	
				
				DataRow dataRow = dataTable.NewRow();
				dataRow[key] = defaultValue; 
				dsXmlDoc.Tables[0].Rows.Add(dataRow);
				dsXmlDoc.WriteXml(pathConfigDocument);
				retorno = defaultValue;
			}
			else
			{				
				// An existing file must load at least one table with one row, or Tables[0] and
				// Rows[0] below throw.
				dsXmlDoc.ReadXml(pathConfigDocument);
								
				foreach(DataColumn dc in dsXmlDoc.Tables[0].Columns)
				{
					// Reading matches the column caption without regard to case or surrounding
					// spaces, the same way SetValue does.
					if (dc.Caption.ToLower()==key.Trim().ToLower()) 
						return dsXmlDoc.Tables[0].Rows[0][dc].ToString();
				}
				
				//Se o caption não existe, força a criação. 
				DataColumn col = new DataColumn();
				col.ColumnName = key;
				col.DataType = System.Type.GetType("System.String");
				dsXmlDoc.Tables[0].Columns.Add(col);	
				dsXmlDoc.Tables[0].Rows[0][key] = defaultValue;
				dsXmlDoc.WriteXml(pathConfigDocument);
				retorno = defaultValue;
			}
			
			return retorno;
		}

		/// <summary>
		/// A key that does not exist yet is created with an empty value, and that value is
		/// returned.
		/// </summary>
		public static string GetValue(string pathConfigDocument, string key)
		{
			return GetValue(pathConfigDocument, key, string.Empty);
		}
		
		public static void SetValue(string pathConfigDocument, string key, string Value)
		{
			DataSet dsXmlDoc = new DataSet("ROOT");
									
			if(!File.Exists(pathConfigDocument))
			{
				DataTable dataTable = new DataTable("Config");
				DataColumn dataColumn = new DataColumn();
				dataColumn.ColumnName = key;
				dataColumn.DataType = System.Type.GetType("System.String");
				dataTable.Columns.Add(dataColumn);
				dsXmlDoc.Tables.Add(dataTable);		
				
				DataRow dataRow = dataTable.NewRow();
				dataRow[key] = Value; 
				dsXmlDoc.Tables[0].Rows.Add(dataRow); 
				dsXmlDoc.WriteXml(pathConfigDocument);
				// Without this return, the code would read back the file it just wrote and write
				// it again.
				return;
			}
			
			dsXmlDoc.ReadXml(pathConfigDocument);
			foreach(DataColumn dc in dsXmlDoc.Tables[0].Columns)
			{
				// The comparison ignores case and surrounding spaces, like the one in GetValue.
				if (dc.Caption.ToLower()==key.Trim().ToLower())
				{
					dsXmlDoc.Tables[0].Rows[0][dc] = Value;
					dsXmlDoc.WriteXml(pathConfigDocument);
					return;
				}
			}	

				//Se o caption não existe, força a criação. 
				DataColumn col = new DataColumn();
				col.ColumnName = key;
				col.DataType = System.Type.GetType("System.String");
				// Adding a column to a table that already has a row keeps the values of the other
				// keys.
				dsXmlDoc.Tables[0].Columns.Add(col);	
				dsXmlDoc.Tables[0].Rows[0][key] = Value;
				dsXmlDoc.WriteXml(pathConfigDocument);

		}

	}
}
