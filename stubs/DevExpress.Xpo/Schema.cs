// Stand-in for DevExpress.Xpo's database schema objects: tables and views with their columns,
// stored procedures, and a schema made of them.
namespace DevExpress.Xpo.DB
{
    public class DBColumn
    {
        public DBColumn(string name, string dbTypeName)
        {
            Name = name;
            DBTypeName = dbTypeName;
        }

        public string Name { get; set; }

        public string DBTypeName { get; set; }
    }

    public class DBTable
    {
        public DBTable(string name, bool isView = false)
        {
            Name = name;
            IsView = isView;
        }

        public string Name { get; set; }

        public bool IsView { get; set; }

        public List<DBColumn> Columns { get; } = new();
    }

    public class DBStoredProcedure
    {
        public string Name { get; set; }
    }

    public class DBSchema
    {
        public DBSchema(DBTable[] tables, DBTable[] views)
        {
            Tables = tables;
            Views = views;
        }

        public DBTable[] Tables { get; }

        public DBTable[] Views { get; }
    }
}

namespace DevExpress.Xpo.DB.Helpers
{
    /// <summary>
    /// The SQL dialect of a connection, handed to the SQL builder.
    /// </summary>
    public interface ISqlGeneratorFormatter
    {
    }
}
