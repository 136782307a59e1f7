using System.Collections.Generic;
using System.ComponentModel;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using Flex.API.DataObjects.Settings.Station;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// All settings one operator sees: the global rows, a station's rows and the operator's own
/// rows, with the tenant settings and the lookup lists. The store sets Station or Operator to
/// null when that scope was not asked for.
/// </summary>
public class Settings : IJsonSerialize<Settings>
{
    public string AuthorityUrl { get; set; }

    public ulong MaxCardSize { get; set; }

    public OperatorSettings Operator { get; set; } = new();

    public StationSettings Station { get; set; } = new();

    public WaveLynx WaveLynx { get; set; } = new();

    public NewCredential NewCredential { get; set; } = new();

    public Cardholder Cardholder { get; set; } = new();

    public Segregation Segregation { get; set; } = new();

    public Filtering Filtering { get; set; } = new();

    public Badging Badging { get; set; } = new();

    public Assa Assa { get; set; } = new();

    public SituationManager SituationManager { get; set; } = new();

    public InputConversionTable InputConversionTable { get; set; } = new();

    public CustomPersonField CustomPersonField { get; set; } = new();

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Force Facility Code Use", DefaultValue = false)]
    public bool? ForceFacilityCodeUse { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Use Operator SSP Lists", DefaultValue = false)]
    public bool? UseOperatorSSPLists { get; set; }

    /// <summary>
    /// Whether alarms clear themselves; while it is on, acknowledging asks for a dispatch text (the hardware core).
    /// </summary>
    [Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "Auto Alarm Clear", DefaultValue = 0)]
    public int? AutoAlarmClear { get; set; }

    public Dictionary<int, Tenant> Tenants { get; set; } = new();

    public List<CardholderType> CardholderTypes { get; set; } = new();

    public List<CredentialType> CredentialTypes { get; set; } = new();

    public List<DisabledReason> DisableReasons { get; set; } = new();

    public List<Acknowledgments> Acknowledgments { get; set; } = new();

    /// <summary>
    /// Hands the earlier values of each group to that group, so only the changed values are written.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(Settings other)
    {
        if (other == null)
            return;

        WaveLynx?.PrepareFlexJsonSerialize(other.WaveLynx);
        Filtering?.PrepareFlexJsonSerialize(other.Filtering);
        Badging?.IssueCode?.PrepareFlexJsonSerialize(other.Badging?.IssueCode);
        CustomPersonField?.PrepareFlexJsonSerialize(other.CustomPersonField);
    }
}
