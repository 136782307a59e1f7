/*
 * Checks the reports host's data access against the test database. A DevExpress schema provider,
 * resolved from an operator's service scope, limits which views and tables a report designer is
 * offered. The DraravanReportsModel context maps Flex tables onto cardholders, companies, photos,
 * credentials and events. Data tests seed rows with raw SQL through hosts.Execute, read them back
 * through the model, and delete them in finally blocks. Random keys keep repeated runs from
 * colliding. The extern alias lets the reports assembly's model type be named here.
 */
extern alias reports;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DraravanReportsModel = reports::Flex.Reports.DraravanReportsModel;

namespace Flex.Reports.Tests;

[Collection("hosts")]
public class DatabaseTests(Hosts hosts)
{
    [Fact]
    public void SchemaProviderOffersTheConfiguredViewsAndTheOperatorsCopyOfAPerOperatorTable()
    {
        // The provider and connection settings come from the scope hosts.OperatorScope returns,
        // and that scope is disposed when the test ends.
        using var scope = hosts.OperatorScope();
        var provider = scope.ServiceProvider.GetRequiredService<IDBSchemaProviderEx>();
        // The connection uses the parameters that the same container offers for
        // "DefaultConnection", so the provider inspects the database the host itself uses.
        using var connection = new SqlDataConnection("DefaultConnection",
            scope.ServiceProvider.GetRequiredService<IDataSourceWizardConnectionStringsProvider>().GetDataConnectionParameters("DefaultConnection"));

        // The settings name the eleven report views, each of which the database script made.
        var views = provider.GetViews(connection).Select(p => p.Name).ToArray();
        Assert.Equal(11, views.Length);
        Assert.All(views, p => Assert.StartsWith("FlexV2_Composite_", p));

        // Only configured tables are offered; the operator's name of a per-operator table is read as the table.
        Assert.Equal(new[] { "FlexV2.Reports" }, provider.GetTables(connection).Select(p => p.Name));
        // Asking for the operator's name of the table, "FlexV2.Reports_" followed by the profile,
        // still yields the single table FlexV2.Reports.
        Assert.Equal(new[] { "FlexV2.Reports" }, provider.GetTables(connection, "FlexV2.Reports_" + hosts.Profile).Select(p => p.Name));

        var cardholders = provider.GetViews(connection, "FlexV2_Composite_Cardholders");
        // Columns are filled in on the view objects that were passed in. Assert.Single then
        // requires that exactly one view matched the name.
        provider.LoadColumns(connection, cardholders);
        Assert.Contains(Assert.Single(cardholders).Columns, p => p.Name == "CompanyId");
    }

    [Fact]
    public async Task ReportsModelReadsTwoCardholdersOfOneCompany()
    {
        var (first, second) = (Guid.NewGuid(), Guid.NewGuid());
        // One statement inserts a single company and, through the cross join with the two-row
        // VALUES list, two personnel rows that both point at its CompanyID.
        await hosts.Execute("""
            WITH c AS (INSERT INTO dbo."Company" ("Company") VALUES ('Shared') RETURNING "CompanyID")
            INSERT INTO dbo."Personnel" ("LastName", "Company", "UniqueKey") SELECT 'Doe', "CompanyID", k FROM c, (VALUES (@first), (@second)) AS v(k);
            """, ("first", first), ("second", second));
        try
        {
            // ConnectionString is set through the type, so it is static. It must be assigned
            // before the model is constructed.
            DraravanReportsModel.ConnectionString = hosts.ConnectionString;
            using var model = new DraravanReportsModel();
            // Include loads each cardholder's Company. A missing company gives a null name and
            // fails the equality.
            Assert.All(model.Cardholders.Include(p => p.Company).Where(p => p.UniqueKey == first || p.UniqueKey == second).ToList(), p => Assert.Equal("Shared", p.Company?.Name));
        }
        finally
        {
            // The company is deleted first because its subquery finds the row through Personnel,
            // which the next statement removes.
            await hosts.Execute("""
                DELETE FROM dbo."Company" WHERE "CompanyID" IN (SELECT "Company" FROM dbo."Personnel" WHERE "UniqueKey" = @first);
                DELETE FROM dbo."Personnel" WHERE "UniqueKey" IN (@first, @second);
                """, ("first", first), ("second", second));
        }
    }

    [Fact]
    public async Task ReportsModelReadsACardholderWithItsCompanyTypePhotoAndCredentialAndAnEventWithItsDescription()
    {
        // The event type is drawn from 900000 to 999998, so it names no existing event type.
        var (cardholder, eventType) = (Guid.NewGuid(), Random.Shared.Next(900000, 999999));
        var name = "Acme " + cardholder.ToString("N")[..8];
        // Chained CTEs create a company, a personnel row of type 4, a keycard 4321 with trigger
        // code 513, a photo with flags 2, and a transaction. An event group and description are
        // keyed by the same random type.
        await hosts.Execute("""
            WITH c AS (INSERT INTO dbo."Company" ("Company") VALUES (@name) RETURNING "CompanyID"),
                 p AS (INSERT INTO dbo."Personnel" ("LastName", "Company", "PersonnelType", "UniqueKey") SELECT 'Doe', "CompanyID", 4, @key FROM c RETURNING "UserID"),
                 k AS (INSERT INTO dbo."Keycards" ("TenantID", "KeyNumber", "UserID", "TriggerCode") SELECT 0, 4321, "UserID", 513 FROM p),
                 ph AS (INSERT INTO dbo."Photos" ("TenantID", "UserID", "PhotoIndex", "Flags") SELECT 0, "UserID", 1, 2 FROM p)
            INSERT INTO dbo."Transactions" ("Site", "Controller", "Subcontroller", "RDR_PTNumber", "EventTypeIndex", "TenantID", "AntipassbackZone", "DistributionMask", "ElevatorID", "Display", "UserID")
            SELECT 1, 1, 0, 0, @type, 0, 0, 0, 0, true, "UserID" FROM p;
            INSERT INTO dbo."EventGroups" ("Group", "GroupDescription") VALUES (@type, 'Access');
            INSERT INTO dbo."EventDescriptions" ("EventTypeIndex", "TransactionDescription", "Group", "SubGroup", "LOG", "Display", "RTN", "Alarm") VALUES (@type, 'Granted', @type, 0, true, true, false, false);
            """, ("name", name), ("key", cardholder), ("type", eventType));
        try
        {
            DraravanReportsModel.ConnectionString = hosts.ConnectionString;
            using var model = new DraravanReportsModel();

            var read = model.Cardholders.Include(p => p.Company).Include(p => p.Photos).Include(p => p.Credentials).Single(p => p.UniqueKey == cardholder);
            Assert.Equal(name, read.Company?.Name);
            var photo = Assert.Single(read.Photos);
            // The stored flags of 2 are read as Default 0 and Display 1. The URL is built from the
            // photo's key.
            Assert.Equal((0, 1, $"/api/v2/photo/{photo.UniqueKey}"), (photo.Default, photo.Display, photo.Url));
            var credential = Assert.Single(read.Credentials);
            // The card number arrives as a decimal. Trigger code 513 is 2 × 256 + 1, read as low
            // byte 1 and high byte 2.
            Assert.Equal((4321m, 1, 2), (credential.CardNumber, credential.TriggerCode1, credential.TriggerCode2));
            // Personnel type 4 resolves to the "Contractor" cardholder type.
            Assert.Equal("Contractor", model.CardholderTypes.Single(p => p.Cardholders.Any(c => c.UniqueKey == cardholder)).Description);

            // An event is found by DescriptionId, which is the transaction's EventTypeIndex.
            // ThenInclude also loads the description's group.
            var description = model.Events.Include(p => p.EventDescription).ThenInclude(p => p.EventGroup).Single(p => p.DescriptionId == eventType).EventDescription;
            Assert.Equal(("Granted", "Access"), (description.Description, description.EventGroup.Description));
        }
        finally
        {
            // Child rows go first. Photos, keycards and the company are found through Personnel,
            // so Personnel is deleted last.
            await hosts.Execute("""
                DELETE FROM dbo."Transactions" WHERE "EventTypeIndex" = @type;
                DELETE FROM dbo."EventDescriptions" WHERE "EventTypeIndex" = @type;
                DELETE FROM dbo."EventGroups" WHERE "Group" = @type;
                DELETE FROM dbo."Photos" WHERE "UserID" IN (SELECT "UserID" FROM dbo."Personnel" WHERE "UniqueKey" = @key);
                DELETE FROM dbo."Keycards" WHERE "UserID" IN (SELECT "UserID" FROM dbo."Personnel" WHERE "UniqueKey" = @key);
                DELETE FROM dbo."Company" WHERE "CompanyID" IN (SELECT "Company" FROM dbo."Personnel" WHERE "UniqueKey" = @key);
                DELETE FROM dbo."Personnel" WHERE "UniqueKey" = @key;
                """, ("key", cardholder), ("type", eventType));
        }
    }
}
