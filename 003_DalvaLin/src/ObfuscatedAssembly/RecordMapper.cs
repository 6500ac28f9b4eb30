using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using DalvaLin.Utils;

namespace ObfuscatedAssembly
{
    /// <summary>
    /// Copies one data row into a new object by matching property names exactly and
    /// case-sensitively to column names.
    /// </summary>
    internal class RecordMapper
    {
        /// <summary>
        /// This is an update of the old method that used reflection due to the poor performace
        /// In order to determine all the casting we need to do for every value we get from the database
        /// We will work at compile time to create those dictionaries and pass the pertinent functions to convert each value
        /// To the destination property.
        /// </summary>
        private static readonly Dictionary<Type, Func<object, object>> Mapping = new Dictionary<Type, Func<object, object>>(9)
        {
            {typeof (int), value => Convert.ToInt32(value)},
            {typeof (long?), value => Convert.ToInt64(value)},
            {typeof (long), value => Convert.ToInt64(value)},
            {typeof (bool), value => !(Convert.ToInt32(value) == 0)},
            {typeof (DateTime), value => DateUtils.DatabaseStringToDate((string)value)},
            {typeof (Enum), value => Convert.ToInt32(value)},
            {typeof (string), value => value},
            {typeof (byte[]), value => value},
            {typeof (Version), value =>
                {
                    // A string that fails to parse yields an empty Version instead of throwing.
                    Version version;
                    if (!Version.TryParse((string)value, out version))
                        version = new Version();
                    return version;
                }}
        };

        /// <summary>
        /// Creates an object of the specified type and populates its writable public properties from the columns of the same name
        /// </summary>
        /// <typeparam name="T">the type of the object that we need to read</typeparam>
        /// <param name="row">the current row</param>
        /// <returns>an object of the specified type</returns>
        public static T Map<T>(IDataRecord row)
            where T : new()
        {
            var returnType = new T();
            var returnTypeProperties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public); //Get the return type properties
            foreach (var returnProperty in returnTypeProperties)
            {
                var ordinal = GetOrdinal(row, returnProperty.Name);
                // All enum properties share the single Enum entry, which converts the column to an
                // int.
                var type = returnProperty.PropertyType.IsEnum ? typeof(Enum) : returnProperty.PropertyType;
                
                // If it doesn't have an ordinal (the column is not in the table) then there is no point in populating the return property
                // Additionally if the property is not writable there is no need to populate it as it won't be later accesible
                if (!returnProperty.CanWrite || ordinal < 0)
                    continue;

                //We can try get the function from the Mapping dictionary if the particular type is found
                Func<object, object> function;

                // Properties whose type has no entry, such as nullable int or double, are left at
                // their default.
                if (!Mapping.TryGetValue(type, out function)) continue;
                var value = row[ordinal];
                // A null column leaves the property at whatever the constructor of T set, so
                // defaults from the constructor survive.
                if (value == DBNull.Value) continue;
                // The cast inside each converter can throw, for example a DateTime property read
                // from a non-text column.
                returnProperty.SetValue(returnType, function(value), null);
            }
            return returnType;
        }

        /// <summary>
        /// Get the columns number of a specific property on a data record
        /// </summary>
        /// <param name="row">The data record that we are querying from</param>
        /// <param name="columnMappingName">The name of the column that we are querying</param>
        /// <returns>Number of the column or -1 if it doesn't exists</returns>
        private static int GetOrdinal(IDataRecord row, string columnMappingName)
        {
            // A linear scan per property, so mapping costs properties times columns; with
            // duplicate column names the first one wins.
            for (int i = 0; i < row.FieldCount; i++)
            {
                if (row.GetName(i) == columnMappingName)
                    return i;
            }
            // A negative result tells the caller to skip the property.
            return -1;
        }
    }
}
