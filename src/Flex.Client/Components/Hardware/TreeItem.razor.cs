/*
 * Carries one hardware tree item and an optional append template into a tree node. It picks that
 * node's icon path from the item's Type string. Matching is an exact, case-sensitive comparison
 * against a fixed set of strings. Each string is a number prefix, a colon and a kind name. Any
 * string not listed gets the unknown image.
 */
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

#pragma warning disable CS1591

namespace Flex.Client.Components.Hardware;

[Authorize]
public partial class TreeItem : ComponentBase
{
    [Parameter]
    public HardwareTreeItem Data { get; set; }

    [Parameter]
    public RenderFragment<TreeNodeRenderInfo> AppendTemplate { get; set; }

    private string GetImage(HardwareTreeItem treeItem)
    {
        string devImage;
        // Reading Type throws if treeItem is null; a null Type matches no case and falls to
        // default.
        switch (treeItem.Type)
        {
            case "0:Channel":
                devImage = "/assets/draravan/Network2.png";
                break;
            // These prefixes share one Controller image, while "13:Controller" has its own case
            // further down.
            case "0:Controller":
            case "5:Controller":
            case "1:Controller":
            case "9:Controller":
                devImage = "/assets/draravan/SSP.png";
                break;
            // Singular and plural kind names map to the same image, but only the pairs listed
            // here; "5:Doors", for example, is not listed and falls to default.
            case "0:Door":
            case "0:Doors":
            case "13:Door":
            case "13:Doors":
            case "9:Door":
            case "5:Door":
            case "1:Door":
            case "1:Doors":
            case "9:Doors":
                devImage = "/assets/draravan/Door.png";
                break;
            // The Driver image depends on the prefix: 0, 5, 1, 9 and 13 each have a separate case
            // below.
            case "0:Driver":
                devImage = "/assets/draravan/Globe.png";
                break;
            case "0:Elevator":
            case "0:Elevators":
                devImage = "/assets/draravan/Elevator.png";
                break;
            case "0:Input":
                devImage = "/assets/draravan/MP.png";
                break;
            case "0:MPGs":
            case "0:Mpg":
                devImage = "/assets/draravan/MPG.png";
                break;
            case "0:Output":
                devImage = "/assets/draravan/CP.png";
                break;
            case "0:Reader":
                devImage = "/assets/draravan/Reader.png";
                break;
            case "0:SecuredArea":
                devImage = "/assets/draravan/MPG2.png";
                break;
            case "0:SubController":
                devImage = "/assets/draravan/Peripheral.png";
                break;
            case "0:TimeSchedule":
            case "0:TimeSchedules":
                // The path contains a space and is returned unchanged.
                devImage = "/assets/draravan/Time Schedules.png";
                break;
            case "5:Driver":
                devImage = "/assets/draravan/Axis.png";
                break;
            case "1:Input":
                devImage = "/assets/draravan/DVR_INPUT.png";
                break;
            case "1:Output":
                devImage = "/assets/draravan/DVR_OUTPUT.png";
                break;
            case "1:Driver":
                devImage = "/assets/draravan/ASSADsr.png";
                break;
            case "9:Driver":
                devImage = "/assets/draravan/IsonasLogo.png";
                break;
            case "13:Driver":
                devImage = "/assets/draravan/EngageRoot.png";
                break;
            case "13:Gateway":
                devImage = "/assets/draravan/EngageGateway.png";
                break;
            case "13:Controller":
                devImage = "/assets/draravan/EngageSite.png";
                break;
            // Example: "5:Input" is not listed, and "0:door" differs from "0:Door" in case, so
            // both return the unknown image.
            default:
                devImage = "/assets/draravan/Unknown1.png";
                break;
        }
        return devImage;
    }
}
