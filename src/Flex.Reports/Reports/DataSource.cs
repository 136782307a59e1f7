/*
 * A dashboard SQL data source that also supplies display names for its fields. Fields ending in
 * "ID" and any path starting with "Products" get null, and other field names are split at
 * lower-to-upper case changes.
 */
using DevExpress.DashboardCommon;
using DevExpress.Data;

namespace Flex.Reports
{
    public class DataSource : DashboardSqlDataSource, IDisplayNameProvider
    {
        public DataSource(string name, string connectionName) : base(name, connectionName) { }

        public string GetFieldDisplayName(string[] fieldAccessors)
        {
            // The last accessor is the field itself, and earlier entries are the path leading to
            // it.
            var field = fieldAccessors[fieldAccessors.Length - 1];
            if (field.EndsWith("ID")) 
                return null;

            if (fieldAccessors[0].StartsWith("Products"))
                return null;

            return ChangeNames(field);
        }

        public string GetDataSourceDisplayName()
        {
            return Name;
        }

        /// <summary>
        /// Inserts a space only where an uppercase letter follows a lowercase one. "OrderDate"
        /// becomes "Order Date", while "SKUCode" stays "SKUCode" because no lowercase letter
        /// precedes an uppercase one.
        /// </summary>
        public string ChangeNames(string name)
        {
            string result = string.Empty;
            var uppercase = false;
            foreach (var ch in name)
            {
                if(char.IsUpper(ch) & uppercase)
                    result += $" {ch}";
                else
                    result += $"{ch}";

                // Any non-lowercase character, including a digit or a space, clears the flag, so
                // no space goes before the next uppercase letter.
                uppercase = char.IsLower(ch);
            }
            return result;
        }
    }
}
