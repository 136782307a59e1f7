/*
 * MediatR notification carrying an input point key and a mask flag.
 */
using MediatR;
using System;

namespace Flex.Hardware.Messages
{
    public class InputPointMask : INotification
    {
        public Guid InputPointKey { get; set; }
        public bool Mask { get; set; }
    }
}
