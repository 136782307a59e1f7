/*
 * Checks the hardware rules in three ways. One test seeds two groups in the database, sends a raw
 * request to the running API and expects a 400 answer that carries "fail" and the rule's message;
 * it then deletes the seeded rows. The alarm tests call the status map and the notification
 * converter directly. The last test builds a broker message in memory and reads back the status
 * its constructor parses.
 */
using System.Net;
using System.Text;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.DataObjects.MapperProfiles;
using Flex.Hardware.DataObjects.MapperProfiles.Converters;
using MQTTnet;
using Xunit;
using StatusMessage = Flex.Hardware.Notifications.Status.Message;

namespace Flex.Tests;

/// <summary>
/// The rules of the hardware core: access level group validators and preprocessor, the alarm
/// status and notification codes, and the type of a status from the broker.
/// </summary>
[Collection("api")]
public class HardwareRulesTests(ApiHosts hosts)
{
    /// <summary>
    /// Must equal the literal in the PUT case's InlineData and its expected message, because
    /// attributes cannot refer to this constant.
    /// </summary>
    private const string ExistingGroup = "Hardware rules group";

    /// <summary>
    /// Cases in order: no security level; activation after deactivation; renaming the ...bbbb group
    /// to the name the other seeded group holds; deleting ...aaaa, a key no seeded row has.
    /// </summary>
    [Theory]
    [InlineData("POST", "/api/v2/hardware/accesslevel/group", """{"name":"No level"}""", "'Security Level' must not be empty.")]
    [InlineData("POST", "/api/v2/hardware/accesslevel/group", """{"name":"Backwards","securityLevel":1,"activation":"2030-01-02","deactivation":"2030-01-01"}""", "Activation cannot be greater than deactivation date.")]
    [InlineData("PUT", "/api/v2/hardware/accesslevel/group/00000000-0000-0000-0000-00000000bbbb", """{"name":"Hardware rules group"}""", "A group name with 'Hardware rules group' already exists.")]
    [InlineData("DELETE", "/api/v2/hardware/accesslevel/group/00000000-0000-0000-0000-00000000aaaa", "", "Access level group does not exist")]
    public async Task AccessLevelGroupRequestIsRefusedWithTheRulesMessage(string method, string url, string body, string message)
    {
        // Two groups: the name of the one, and the one whose name is changed (...bbbb).
        await hosts.Execute("""
            INSERT INTO dbo."Groups" ("GroupName", "GroupType", "SubGroupType", "RightsMask", "UniqueKey")
            SELECT @name, 1, 0, 1048577, gen_random_uuid() WHERE NOT EXISTS (SELECT 1 FROM dbo."Groups" WHERE "GroupName" = @name);
            INSERT INTO dbo."Groups" ("GroupName", "GroupType", "SubGroupType", "RightsMask", "UniqueKey")
            SELECT @name || ' renamed', 1, 0, 1048577, '00000000-0000-0000-0000-00000000bbbb' WHERE NOT EXISTS (SELECT 1 FROM dbo."Groups" WHERE "UniqueKey" = '00000000-0000-0000-0000-00000000bbbb');
            """, ("name", ExistingGroup));

        // The finally removes the seeded groups even when an assertion throws, so tests sharing
        // the "api" collection do not see them.
        try
        {
            // Every case sends a JSON content, even DELETE with an empty body, so one request
            // shape serves all four.
            var response = await hosts.Api.SendAsync(new HttpRequestMessage(new HttpMethod(method), url) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
            var text = await response.Content.ReadAsStringAsync();
            // The body is the failure message, so a wrong status shows what the API answered.
            Assert.True(response.StatusCode == HttpStatusCode.BadRequest, text);
            Assert.Contains("\"fail\"", text);
            Assert.Contains(message, text);
        }
        finally
        {
            // The renamed group is matched by its key, since its name is the constant plus "
            // renamed".
            await hosts.Execute("""DELETE FROM dbo."Groups" WHERE "GroupName" = @name OR "UniqueKey" = '00000000-0000-0000-0000-00000000bbbb'""", ("name", ExistingGroup));
        }
    }

    /// <summary>The legacy codes 1, 9, 17 and 25, else the alarm status bits (alarm 0x8000, acknowledged 0x2000, back to normal 0x4000).</summary>
    [Theory]
    [InlineData(1, AlarmStatus.Alarm)]
    [InlineData(9, AlarmStatus.ReturnToNormal)]
    [InlineData(17, AlarmStatus.Acknowledge)]
    [InlineData(25, AlarmStatus.PendingClear)]
    [InlineData(0, AlarmStatus.Normal)]
    [InlineData(0x8000, AlarmStatus.Alarm)]
    [InlineData(0xA000, AlarmStatus.Acknowledge)]
    [InlineData(0xC000, AlarmStatus.ReturnToNormal)]
    [InlineData(0xE000, AlarmStatus.PendingClear)]
    public void AlarmStatusCodeIsReadAsTheAlarmMapReadsIt(int code, AlarmStatus expected)
    {
        // Combined bits pick the case: 0xA000 is 0x8000|0x2000, giving Acknowledge; 0xC000 is
        // 0x8000|0x4000, giving ReturnToNormal; 0xE000 holds all three, giving PendingClear.
        Assert.Equal(expected, AlarmMap.IntToAlarmStatus(code));
    }

    /// <summary>
    /// 0x800001 holds both the ClearAll bit and the Alarms bit, yet is expected as Addin, so the
    /// converter cannot be testing single bits one at a time; 2, a code with no case of its own,
    /// falls to Normal.
    /// </summary>
    [Theory]
    [InlineData(1u, AlarmNotification.Alarms)]
    [InlineData(0x20u, AlarmNotification.ReturnToNormal)]
    [InlineData(0x800000u, AlarmNotification.ClearAll)]
    [InlineData(0x800001u, AlarmNotification.Addin)]
    [InlineData(2u, AlarmNotification.Normal)]
    public void AlarmNotificationCodeIsConverted(uint code, AlarmNotification expected)
    {
        // Only the code is given; the destination and context arguments are default and null.
        Assert.Equal(expected, new AlarmNotificationConverter().Convert(code, default, null));
    }

    /// <summary>"source:hardware" gives both; a source that is no number, or no colon, leaves what the payload gave.</summary>
    [Theory]
    [InlineData("0:TimeSchedule", 0, "TimeSchedule")]
    [InlineData("13:Door", 13, "Door")]
    [InlineData("x:Door", 5, "Door")]
    [InlineData("Door", 5, "Reader")]
    public void StatusTypeFromTheBrokerGivesSourceSystemAndHardwareType(string type, int sourceSystem, string hardwareType)
    {
        // The topic and payload both give source system 5 and type Reader, so a fallback shows as
        // 5 or Reader. "x:Door" keeps 5 but still takes Door as the hardware type, while "Door"
        // keeps both.
        var message = new StatusMessage(new MqttApplicationMessageBuilder().WithTopic("flex/5/Reader/1/status")
            .WithPayload($"{{\"type\":\"{type}\",\"sourceSystem\":5,\"hardwareType\":\"Reader\"}}").Build());

        // A tuple compares both parts at once, so a failure shows both values.
        Assert.Equal((sourceSystem, hardwareType), (message.Status.SourceSystem, message.Status.HardwareType));
    }
}
