/*
 * Holds an operator's admin level, name and id as plain settable properties.
 */
using System;

namespace MediatR
{
    public class OriginatingOperator
    {
        public int AdminLevel { get; set; }
        public string Name { get; set; }
        public Guid Id { get; set; }
    }
}
