/*
 * Generic table access: each concrete repository names its entity, collection and itself, and is
 * used through its static Current. GetAll, GetById, Search and GetBy all end in Select, which
 * opens a fresh connection from the "CMS" connection string, builds one entity per row and closes
 * reader and connection before returning. Insert builds its column list from the entity's
 * properties, and Command turns each dictionary pair into an "@"-prefixed parameter.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Reflection;
using CMS.Core.DAL;

namespace CMS.Core.Db
{
    /// <summary>
    /// Reads and writes the table named after the entity, through the provider and connection
    /// string of the "CMS" entry of web.config's connectionStrings. A column fills the property
    /// of the same name; a NULL column leaves the property's default.
    /// </summary>
    public abstract class Repository<T, TCollection, TRepository>
        where T : new()
        where TCollection : EntityCollection<T, TCollection>, new()
        where TRepository : new()
    {
        /// <summary>
        /// One instance per closed generic type; the class has no instance fields, only static
        /// readonly ones.
        /// </summary>
        public static readonly TRepository Current = new TRepository();

        private static readonly string Table = "[" + typeof(T).Name + "]";

        public TCollection GetAll()
        {
            return Search("", "");
        }

        public TCollection GetById(int id)
        {
            return GetBy("Id", id);
        }

        /// <summary>
        /// The where-clause and the order are the caller's SQL, used as they are.
        /// </summary>
        public TCollection Search(string whereClause, string orderBy)
        {
            string sql = "SELECT * FROM " + Table;
            if (whereClause != "") sql += " WHERE " + whereClause;
            // Search("Visible = 1", "Rank") on Structure runs "SELECT * FROM [Structure] WHERE
            // Visible = 1 ORDER BY Rank"; pass "" rather than null to leave a part out, since null
            // is not equal to "".
            if (orderBy != "") sql += " ORDER BY " + orderBy;
            return Select(sql, new Dictionary<string, object>());
        }

        protected TCollection GetBy(string column, int value)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(column, value);
            // GetBy("RoleId", 2) runs "... WHERE [RoleId] = @RoleId" with @RoleId bound to 2; no
            // match gives an empty collection.
            return Select("SELECT * FROM " + Table + " WHERE [" + column + "] = @" + column, parameters);
        }

        public void Insert(T entity)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (PropertyInfo property in typeof(T).GetProperties())
                if (property.Name != "Id")
                    parameters.Add(property.Name, property.GetValue(entity, null));
            // Both joins walk the same dictionary, so column names and parameters line up; for
            // Template this is "INSERT INTO [Template] ([Path]) VALUES (@Path)".
            string sql = "INSERT INTO " + Table + " ([" + string.Join("], [", parameters.Keys) + "]) VALUES (@" + string.Join(", @", parameters.Keys) + ")";
            using (DbConnection connection = Open())
                Command(connection, sql, parameters).ExecuteNonQuery();
        }

        private static TCollection Select(string sql, Dictionary<string, object> parameters)
        {
            TCollection result = new TCollection();
            using (DbConnection connection = Open())
            using (DbDataReader reader = Command(connection, sql, parameters).ExecuteReader())
                while (reader.Read())
                {
                    T entity = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // GetProperty is case-sensitive; a column with no property of exactly that
                        // name is skipped.
                        PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                        // A NULL column is skipped so the property keeps its initial value;
                        // otherwise Convert.ChangeType must turn the value into the property's
                        // type or the whole read throws.
                        if (property != null && !reader.IsDBNull(i))
                            property.SetValue(entity, Convert.ChangeType(reader.GetValue(i), property.PropertyType), null);
                    }
                    result.Add(entity);
                }
            return result;
        }

        private static DbConnection Open()
        {
            // Without a "CMS" entry settings is null and the next line throws
            // NullReferenceException.
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["CMS"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            return connection;
        }

        private static DbCommand Command(DbConnection connection, string sql, Dictionary<string, object> parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@" + pair.Key;
                // ADO.NET does not send a null Value as SQL NULL, so null becomes DBNull.Value.
                parameter.Value = pair.Value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
