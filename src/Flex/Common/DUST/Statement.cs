using Flex.Xml;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using System;
using System.Xml;

#nullable disable

namespace Flex.Common.DUST
{
    /// <summary>
    /// One Database Upgrade Script step: an optional Condition query and the Query it guards.
    /// In a .dbs resource it is a <c>&lt;SQL&gt;</c> node with Name, Condition and Query children;
    /// in a script folder it is one .sql file (see <c>Dust.LoadFromDirectory</c>).
    /// </summary>
    [XmlRename("SQL")]
    public class Statement : XmlSerializableObject
    {
        private static readonly Session<Statement> _logger = new Session<Statement>(SiAuto.Si, null, null);

        public Statement()
        {
        }

        /// <summary>
        /// Loads the statement from a <c>&lt;SQL&gt;</c> node.
        /// </summary>
        public Statement(XmlNode node)
        {
            (this as IXmlSerializable).LoadFromXml(node);
        }

        /// <summary>
        /// The name of the step (the file name for scripts read from a folder).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A query whose scalar result says whether Query must run: a true or non-zero value runs
        /// it; no row, NULL, zero or false skips it. An empty condition always runs Query.
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// The script to run.
        /// </summary>
        public string Query { get; set; }

        /// <summary>
        /// The outcome of the last <see cref="Execute"/>.
        /// </summary>
        [XmlSkip(false)]
        public ExecuteResult Result { get; set; }

        /// <summary>
        /// Runs the condition and, when it holds, the query on an open connection. Errors are
        /// logged and reported through Result as Failed.
        /// </summary>
        public void Execute(SqlConnection connection)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Condition))
                {
                    using (var condition = new SqlCommand(Condition, connection))
                    {
                        var value = condition.ExecuteScalar();
                        if (value == null || value == DBNull.Value || !Convert.ToBoolean(value))
                        {
                            Result = ExecuteResult.Skipped;
                            return;
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(Query))
                {
                    using (var query = new SqlCommand(Query, connection))
                    {
                        query.ExecuteNonQuery();
                    }
                }

                Result = ExecuteResult.Succeeded;
            }
            catch (Exception exception)
            {
                _logger.LogMessage("Dust statement failed: " + Name);
                _logger.LogException(exception);
                Result = ExecuteResult.Failed;
            }
        }
    }
}
