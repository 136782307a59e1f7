/*
 * Plain record of one schedule interval: the weekdays it covers, a start and stop time, eight
 * holiday flags and a unique key.
 */
using System;

namespace Flex.Client.DataObjects.Hardware;

public class TimeScheduleInterval
{
    /// <summary>
    /// Every flag defaults to false, so a new interval covers no day and no holiday until flags are
    /// set.
    /// </summary>
    public bool Sunday { get; set; }
    public bool Monday { get; set; }
    public bool Tuesday { get; set; }
    public bool Wednesday { get; set; }
    public bool Thursday { get; set; }
    public bool Friday { get; set; }
    public bool Saturday { get; set; }
    /// <summary>
    /// Start and Stop are full DateTime values, date included.
    /// </summary>
    public DateTime Start { get; set; }
    public DateTime Stop { get; set; }
    public bool Holiday1 { get; set; }
    public bool Holiday2 { get; set; }
    public bool Holiday3 { get; set; }
    public bool Holiday4 { get; set; }
    public bool Holiday5 { get; set; }
    public bool Holiday6 { get; set; }
    public bool Holiday7 { get; set; }
    public bool Holiday8 { get; set; }
    public Guid UniqueKey { get; set; }
}
