namespace Flex.Client.Workers.DataObjects.Dashboard.Settings
{
    // The display settings of each widget. The worker passes them through unread, so they have no
    // members of their own.

    public class AccessAreaTimeframe { }

    public class ControllerTimeframe { }

    public class DirectCommands { }

    public class DoorTimeframe { }

    public class EventsTimeframe { }

    public class InputPointTimeframe { }

    public class MacrosTimeframe { }

    public class MonitorPointGroupTimeframe { }

    public class OutputPointTimeframe { }

    public class RecentAccess { }
}
