using System;

namespace SyriFen.Database
{
	/// <summary>
	/// Represents a field (column) of a database table
	/// </summary>
	public class FieldInfo
	{
        /// <summary>
        /// Member names are written directly into the DDL through ToString(), so renaming a member
        /// changes the SQL column type that is emitted.
        /// </summary>
        public enum DataType
        {
			INTEGER,
			DECIMAL,
			BIT,
			VARCHAR,
            DATETIME,
            NVARCHAR
        }

        /// <summary>
        /// Indicates if the field is unique.
        /// </summary>
        public bool IsUnique;
        /// <summary>
        /// Field name
        /// </summary>
		public string Name;
        /// <summary>
        /// Date type see MS Jet Engine date type definition.
        /// </summary>
		public DataType Type;
        /// <summary>
        /// Size of the field in unit of byte
        /// </summary>
		public int Size;
        /// <summary>
        /// Indicates whether the field is primary key.
        /// </summary>
		public bool IsPrimaryKey;
        /// <summary>
        /// Indicates whether the field should be indexed.
        /// </summary>
		public bool IsIndex;
        /// <summary>
        /// Indicates if the field allows null constraint.
        /// </summary>
		public bool AllowNull;

        /// <summary>
        /// Indicates if string type, Microsoft Access field  whether allows zero-length string
        /// </summary>
        /// <remarks>
        /// Not valid for non string type.
        /// </remarks>
        public bool AllowZeroLength;

        /// <summary>
        /// construct the FieldInfo object with all parameters.
		/// </summary>
		/// <param name="size">The size of the field</param>
		/// <param name="name">The name of the field</param>
		/// <param name="type">The data type of the field</param>
		/// <param name="primarykey">If true, then the field is the primary key of the table</param>
		/// <param name="index">If true, then the field should be indexed</param>
		/// <param name="allownull">If the field allow null value</param>
		/// <param name="allowzerolength">If a string field allows zero-length strings</param>
		/// <param name="unique">If true, then the field's value should be unique</param>
		public FieldInfo(int size, string name, DataType type, bool primarykey, 
			bool index, bool allownull, bool allowzerolength, bool unique)
		{
			// Size 0 or less means no size is written in the DDL. For VARCHAR in Access, a size
			// over 255 produces MEMO.
			Size = size;
			Name = name;
			Type = type;
			IsPrimaryKey = primarykey;
			IsIndex = index;
			AllowNull = allownull;
			AllowZeroLength = allowzerolength;
			IsUnique = unique;
		}		//end FieldInfo


	}
}
