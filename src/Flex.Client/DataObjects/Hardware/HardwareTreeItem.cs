/*
 * Models one node of a hardware tree and turns hardware type strings into icons. A node can hold
 * child nodes in Items, builds a composite Index from its own and its parent's keys, and derives
 * DisplayText from Address and Description. GetImage maps an exact type string to a Blazor
 * RenderFragment. That fragment renders either a single icon or a badge laid over a base icon, and
 * any unmatched type falls back to a generic image.
 */
using Microsoft.AspNetCore.Components;

namespace Flex.Client.DataObjects.Hardware;

public class HardwareTreeItem
{
    #region Instance Properties

    public string? Address { get; set; }

    public string? Description { get; set; }

    public virtual string? Type { get; set; }

    public Guid? UniqueKey { get; set; }
    public virtual bool? IsDependent { get; set; }
    public virtual Guid? ParentKey { get; set; }
    public virtual string? ParentType { get; set; }
    /// <summary>
    /// Null by default rather than empty, so code walking the tree must treat a missing child list
    /// as no children.
    /// </summary>
    public virtual IEnumerable<HardwareTreeItem>? Items { get; set; } = null;

    public virtual string? SubType { get; set; }

    public virtual bool IsCollection { get; set; }

    /// <summary>
    /// Null keys format as nothing. A node with a key but no parent yields just its key's text, and
    /// one with neither yields an empty Index. The same key under different parents gives different
    /// values.
    /// </summary>
    public string Index => $"{UniqueKey}{ParentKey}";

    public virtual bool IsExpanded { get; set; }

    /// <summary>
    /// Falls back step by step: Address "2" with Description "Lobby" gives "2: Lobby", Address
    /// alone gives "2", Description alone gives "Lobby", and neither gives the unknown-type text.
    /// </summary>
    public virtual string DisplayText
    {
        get
        {
            if (!string.IsNullOrEmpty(Address) && !string.IsNullOrEmpty(Description))
            {
                return Address + ": " + Description;
            }
            else if (!string.IsNullOrEmpty(Address))
            {
                return Address;
            }
            else if (!string.IsNullOrEmpty(Description))
            {
                return Description;
            }
                
            return "Unknown hardware type";
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Matches the whole type string exactly and case-sensitively. Several types share one image,
    /// badge types go through Layered, and anything unmatched gets the fallback image. The returned
    /// fragment emits markup only when Blazor renders it.
    /// </summary>
    public static RenderFragment GetImage(string type)
    {
        return type switch
        {
            "0:Channel" => Builder("/assets/draravan/Network2.png"),
            "0:Controller" => Builder("/assets/draravan/SSP.png"),
            "0:Door" => Builder("/assets/draravan/Door.png"),
            "0:Doors" => Builder("/assets/draravan/Door.png"),
            "0:Driver" => Builder("/assets/draravan/Globe.png"),
            "0:Elevator" => Builder("/assets/draravan/Elevator.png"),
            "0:Elevators" => Builder("/assets/draravan/Elevator.png"),
            "0:Input" => Builder("/assets/draravan/MP.png"),
            "0:MPGs" => Builder("/assets/draravan/MPG.png"),
            "0:Mpg" => Builder("/assets/draravan/MPG.png"),
            "0:Output" => Builder("/assets/draravan/CP.png"),
            "0:Reader" => Builder("/assets/draravan/Reader.png"),
            "0:SecuredArea" => Builder("/assets/draravan/MPG2.png"),
            "0:SubController" => Builder("/assets/draravan/Peripheral.png"),
            "0:TimeSchedule" => Builder("/assets/draravan/Time Schedules.png"),
            "0:TimeSchedules" => Builder("/assets/draravan/Time Schedules.png"),
            "5:Controller" => Builder("/assets/draravan/SSP.png"),
            "5:Door" => Layered("/assets/draravan/Door.png", "/assets/draravan/Axis.png"),
            "5:Driver" => Builder("/assets/draravan/Axis.png"),
            "1:Controller" => Builder("/assets/draravan/SSP.png"),
            "1:Input" => Builder("/assets/draravan/DVR_INPUT.png"),
            "1:Output" => Builder("/assets/draravan/DVR_OUTPUT.png"),
            "1:Driver" => Builder("/assets/draravan/ASSADsr.png"),
            "1:Door" => Layered("/assets/draravan/Door.png", "/assets/draravan/ASSADsr.png"),
            "1:Doors" => Builder("/assets/draravan/Door.png"),
            "9:Doors" => Builder("/assets/draravan/Door.png"),
            "9:Door" => Layered("/assets/draravan/Door.png", "/assets/draravan/IsonasLogoSmall.png"),
            "9:Controller" => Builder("/assets/draravan/SSP.png"),
            "9:Driver" => Builder("/assets/draravan/IsonasLogo.png"),
            "10:Kiosk" => Layered("assets/draravan/Elevator.png", "/assets/draravan/Thyssenkrupp.png"),
            "12:Kiosk" => Layered("assets/draravan/Elevator.png", "/assets/draravan/KONE.svg", "z-index: 3; top: 10px; left: 4px; max-width: 16px; filter: drop-shadow(0 0 0.05rem black);"),
            "13:Door" => Layered("/assets/draravan/Door.png", "/assets/draravan/EngageSmall.png"),
            "13:Doors" => Builder("/assets/draravan/Door.png"),
            "13:Driver" => Builder("/assets/draravan/EngageRoot.png"),
            "13:Gateway" => Builder("/assets/draravan/EngageGateway.png"),
            "13:Controller" => Builder("/assets/draravan/EngageSite.png"),
            _ => Builder("/assets/draravan/Unknown1.png"),
        };

        // Emits a single decorative img. No caller passes altText, so the alt text is always the
        // type string captured from GetImage.
        RenderFragment Builder(string image, string? altText = null)
        {
            return builder =>
            {
                builder.OpenElement(1, "img");
                builder.AddAttribute(2, "aria-hidden", true);
                builder.AddAttribute(3, "src", image);
                builder.AddAttribute(4, "alt", altText ?? type);
                builder.CloseElement();
            };
        }

        // Wraps two images in a relatively positioned div so the second, absolutely positioned,
        // sits over the first as a badge. customStyle replaces the whole default inline style, and
        // only the 12:Kiosk entry supplies one.
        RenderFragment Layered(string bottom, string top, string? customStyle = null)
        {
            return builder =>
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "position-relative");

                builder.OpenElement(3, "img");
                builder.AddAttribute(4, "aria-hidden", true);
                builder.AddAttribute(5, "src", bottom);
                builder.AddAttribute(6, "alt", type);
                builder.CloseElement();

                builder.OpenElement(7, "img");
                builder.AddAttribute(8, "class", "position-absolute");
                builder.AddAttribute(8, "aria-hidden", true);
                builder.AddAttribute(9, "src", top);
                builder.AddAttribute(10, "alt", type);
                builder.AddAttribute(11, "style", customStyle ?? "z-index: 3; top: 4px; left: 4px; filter: drop-shadow(0 0 0.05rem black);");
                builder.CloseElement();

                builder.CloseElement();
            };
        }
    }

    #endregion
}
