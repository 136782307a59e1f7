using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore.Abstraction;

/// <summary>
/// Hook that a context runs over its tracked changes before it saves them (the audit writer
/// implements it).
/// </summary>
public interface IDbContextSaveChanges
{
    void SaveChanges(DbContext context);
}
