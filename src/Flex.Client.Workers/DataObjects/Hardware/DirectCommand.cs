/*
 * Describes one direct command: its key, name, category, password mode and an executing flag.
 */
namespace Flex.Client.Workers.DataObjects.Hardware
{
    using System;


    public class DirectCommand
    {
        public Guid UniqueKey { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public PasswordMode RequirePassword { get; set; }

        public bool IsExecuting { get; set; }
    }
}
