/*
 * Floor record with a number, name, rear-exit flag, front and rear unlock schedule keys and an
 * optional key, plus a computed display label.
 */
using Newtonsoft.Json;
using System;


namespace Flex.Client.DataObjects.Hardware.ThyssenKrupp;

public class Floor
{
    public int? Number { get; set; }

    public string? Name { get; set; }
   
    public bool HasRearExit { get; set; }
    
    /// <summary>
    /// Ignored by both Newtonsoft.Json and System.Text.Json, so Display is never written or read.
    /// Example: with no Number it returns Name; Number 3 with Name "Lobby" gives "Floor 3 - Lobby";
    /// Number 3 with a null Name gives "Floor 3 - ".
    /// </summary>
    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public string? Display => !Number.HasValue ? Name : $"Floor {Number} - {Name}";


    public Guid FrontUnlockTimeSchedule { get; set; }

    public Guid RearUnlockTimeSchedule { get; set; }

    public Guid? UniqueKey { get; set; }
}
