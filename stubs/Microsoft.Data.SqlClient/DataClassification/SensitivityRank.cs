// Stand-in for Microsoft.Data.SqlClient.DataClassification (SQL Server's sensitivity labels of
// result columns). PostgreSQL has no such labels; the namespace is here for the files that import it.
namespace Microsoft.Data.SqlClient.DataClassification
{
    public enum SensitivityRank
    {
        NOT_DEFINED = -1,
        NONE = 0,
        LOW = 10,
        MEDIUM = 20,
        HIGH = 30,
        CRITICAL = 40
    }
}
