using Flex.FileSpecification;
using Flex.Xml;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Gurock.SmartInspect;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

#nullable disable

namespace Flex.Common.DUST
{
    /// <summary>
    /// Provides methods for storing and loading Database Upgrade Scripts
    /// </summary>
    [XmlRename("Database")]
    public class Dust : XmlSerializableComponent
    {
        private readonly Session<Dust> _logger;
        private Statement _currentStatement;
        /// <summary>
        /// The connection string
        /// </summary>
        [XmlSkip(false)]
        public string ConnectionString
        {
            get;
            set;
        }
        /// <summary>
        /// Gets a collection of SqlStatements in this Database
        /// </summary>
        [XmlSkip(false)]
        public List<Statement> Statements { get; } = new List<Statement>();

        public Dust()
        {
            _logger = new Session<Dust>(SiAuto.Si, null, null);
        }

        /// <summary>
        /// Load the Database from a directory of file.
        /// </summary>
        /// <param name="path">The path to search for the DBS XML file.</param>
        public void LoadFromDirectory(string path)
        {
            string LinesToString(IEnumerable<string> lines)
            {
                StringBuilder text = new StringBuilder();
                foreach (string line in lines)
                {
                    text.AppendLine(line);
                }

                return text.ToString();
            }

            if (!Directory.Exists(path))
                return;

            var files = Directory.EnumerateFiles(path, "*.sql", SearchOption.AllDirectories)
                .OrderBy(p => p, new NaturalComparer());

            foreach (var file in files)
            {
                var lines = File.ReadAllLines(file);
                var lineRangeCondition = GetLinesForToken(lines, "-- DUST CONDITION");
                var lineRangeQuery = GetLinesForToken(lines, "-- DUST QUERY");
                
                Statements.Add(new Statement
                {
                    Name = Path.GetFileNameWithoutExtension(file),
                    Condition = LinesToString(lines
                        .Skip(lineRangeCondition.Start)
                        .Take(lineRangeCondition.Count)
                        ),
                    Query = LinesToString(lines
                        .Skip(lineRangeQuery.Start)
                        .Take(lineRangeQuery.Count)
                        )
                });
            }
        }

        /// <summary>
        /// Load Database from internal XML data.
        /// </summary>
        public void LoadFromResource()
        {
            LoadFromResource("");
        }

        /// <summary>
        /// Load Database from xml resource.
        /// </summary>
        /// <param name="resourceName">The name of the resource to look for.</param>
        public void LoadFromResource(string resourceName)
        {
            XmlDocument xml;
            bool status;
            if (String.IsNullOrEmpty(resourceName))
            {
                string fileName = Path.ChangeExtension(Path.GetFileName(Assembly.GetExecutingAssembly().Location), ".dbs");
                status = RetrieveXmlResource(fileName, Assembly.GetCallingAssembly(), ".dbs", out xml);
            }
            else
            {
                status = RetrieveXmlResource(resourceName, Assembly.GetExecutingAssembly(), ".dbs", out xml);
            }

            if (status)
            {
                LoadFromXml(xml);
            }
        }

        /// <summary>
        /// Loads the Database from XML.
        /// </summary>
        /// <param name="xml">The <c>XmlDocument</c> representing the data.</param>
        private void LoadFromXml(XmlDocument xml)
        {

            // load the XML data
            (this as IXmlSerializable).LoadFromXml(xml);


            // load script data
            XmlNodeList nodes = xml.SelectNodes("/Database/SQL");
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    Statements.Add(new Statement(node));
                }
            }
        }

        /// <summary>
        /// Reads a resource using the Flex.Common.FileSpecification file format.
        /// </summary>
        /// <param name="name">The name of the resource to seek.</param>
        /// <param name="assembly">The assembly associated with the resource.</param>
        /// <param name="extension">The expected file extension of the file.</param>
        /// <param name="xml">The resulting <see cref="XmlDocument"/> read from the file.</param>
        /// <returns>True if the resource is found, and it is the correct type; returns false otherwise.</returns>
        private bool RetrieveXmlResource(string name, Assembly assembly, string extension, out XmlDocument xml)
        {
            xml = null;
            bool retrieved = RetrieveResource(name, assembly, extension, out Stream stream);
            if (retrieved)
            {
                OOFile file = new OOFile(stream);
                if (file.Signature == "DBXML")
                {
                    xml = new XmlDocument();
                    xml.Load(file.Data);
                }
            }

            return retrieved && xml != null;
        }


        /// <summary>
        /// Reads a resource as a stream.
        /// </summary>
        /// <param name="name">The name of the resource to seek.</param>
        /// <param name="assembly">The assembly associated with the resource.</param>
        /// <param name="extension">The expected file extension of the file.</param>
        /// <param name="stream">The resulting <see cref="Stream"/> read from the file.</param>
        /// <returns>True if the resource is found; returns false otherwise.</returns>
        private bool RetrieveResource(string name, Assembly assembly, string extension, out Stream stream)
        {
            stream = null;

            extension = extension.ToUpperInvariant();
            // assign base values
            string file = String.IsNullOrEmpty(name) ? string.Empty : name.ToUpperInvariant();

            // force a pre-existing extension (not the best but it will be supported for
            // existing code.
            if (!file.EndsWith(extension))
                file += extension;

            // calculate an appropriate assembly
            if (assembly == null)
            {
                // there is a problem here because the data may exist in either "principal entry
                // assembly" or a secondary executing assembly; so try both
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly == null || !RetrieveResource(file, entryAssembly, extension, out stream))
                {
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    for (int i = assemblies.Length - 1; i >= 0; i--)
                    {
                        if (RetrieveResource(file, assemblies[i], extension, out stream))
                            break;
                    }
                }
            }
            else
            {
                // safely get a handle to the resource names (not all items in the AppDomain are
                // assemblies
                if (assembly is System.Reflection.Emit.AssemblyBuilder)
                {
                    return false;
                }
                string[] names;
                try
                {
                    names = assembly.GetManifestResourceNames();
                }
                catch
                {
                    return false;
                }

                // find the appropriate resource
                foreach (string resource in names)
                {
                    if (resource.ToUpperInvariant().EndsWith(file))
                    {
                        stream = assembly.GetManifestResourceStream(resource);
                        break;
                    }
                }
            }

            return stream != null;
        }

        /// <summary>
        /// Gets or sets the current executing <c>Statement</c> of an executed Database script.
        /// </summary>
        public Statement CurrentStatement
        {
            get { return _currentStatement; }
            set
            {
                if (_currentStatement == value)
                    return;
                _currentStatement = value;
                RaisePropertyChanged("CurrentStatement");
            }
        }

        /// <summary>
        /// Gets a value which identifies whether the executed Database completed with errors.
        /// </summary>
        public bool HasErrors { get; private set; }

        /// <summary>
        /// Executes the SQl Database.
        /// </summary>
        public void Execute()
        {

            _logger.EnterMethod(Level.Verbose, this, nameof(Execute));

            try
            {
                foreach (var statement in Statements)
                {
                    statement.Result = ExecuteResult.Waiting;
                }
                HasErrors = false;

                var connection = GetConnection();
                try
                {
                    // open the connection
                    connection.Open();

                    // execute each statement in the Database
                    foreach (Statement statement in Statements)
                    {
                        CurrentStatement = statement;
                        statement.Execute(connection);
                        if ((statement.Result == ExecuteResult.Failed) && (!HasErrors))
                            HasErrors = true;
                    }
                }
                finally
                {
                    ReleaseConnection(ref connection);
                }
            }
            finally
            {
                _logger.LeaveMethod(Level.Verbose, this, nameof(Execute));
            }
        }

        private SqlConnection GetConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        private void ReleaseConnection(ref SqlConnection connection)
        {
            connection.Dispose();
            connection = null;
        }

        /// <summary>
        /// Executes a stored procedure function to get the current Database version.
        /// </summary>
        /// <param name="function">The function or query to execute against the Database to get the version.</param>
        /// <returns>Returns a positive integer if the Database version was obtained successfully; returns 0 or
        /// negative value otherwise.</returns>
        /// <remarks>
        /// The value returned, if positive, represents the Database version.  Earlier Databases which were
        /// not properly handling the file signing will error.
        /// The third-party component is encouraged to show a relevant error message and perform a rollback
        /// if the version is returned as zero.
        /// If the udf query already exists on the Database, then it will executed.
        /// </remarks>
        public int DatabaseVersion(string function)
        {
            try
            {
                SqlConnection connection = GetConnection();
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand(function, connection))
                    {
                        return (int)cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    ReleaseConnection(ref connection);
                }
            }
            catch (Exception exception)
            {
                _logger.LogMessage("Exception occurred executing UDF: " + function);
                _logger.LogException(exception);
                // return a negative version to indicate failure
                return -1;
            }
        }

        internal static (int Start, int Count) GetLinesForToken(IEnumerable<string> lines, string token)
        {
            var select = lines
                .Select((p, i) => new { Str = p, Pos = i })
                .Where(p => p.Str.Equals(token, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Pos);
            var tokenLines = select.ToArray();
            return (tokenLines.FirstOrDefault() + 1, tokenLines.LastOrDefault() - tokenLines.FirstOrDefault() - 1);
        }
    }
}
