/*
 * Binds the "Schema" configuration section, which lists tables, views and procedures by name. The
 * dashboard storage reads the PerOperator flag to decide which tables and views each operator
 * profile gets its own copy of.
 */
using System;
using System.Collections.Generic;

namespace Flex.Reports.Options
{
    public class TableSchema
    {
        public string Name { get; set; }
        /// <summary>
        /// When true, the dashboard storage points queries on this table or view at the name
        /// suffixed with "_" and the current profile name.
        /// </summary>
        public bool PerOperator { get; set; }
        public bool ApplyFiltering { get; set; }
        public string Field { get; set; }
        public string Expression { get; set; }
    }

    public class SchemaOptions
    {
        public const string Section = "Schema";
        public string Version { get; set; }
        public List<TableSchema> Tables { get; set; } = new List<TableSchema>();
        public List<TableSchema> Views { get; set; } = new List<TableSchema>();
        public List<TableSchema> Procedures { get; set; } = new List<TableSchema>();
    }
}
