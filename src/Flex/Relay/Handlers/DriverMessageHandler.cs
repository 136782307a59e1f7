/*
 * Handles a driver notification by checking that it targets this relay, that the installed driver
 * software is recent enough and that its driver is running. It then turns the message into an
 * event object and sends it over TCP to a local port. The nested sender frames the event as a
 * signature, a length and the XML bytes. Any failure is logged and not passed back to MediatR, so
 * the handler always completes.
 */
using System.Net;
using System.Net.Sockets;
using Flex.Common;
using Flex.Relay.DataObjects;
using Flex.Relay.Messages;
using Flex.Relay.Services.Abstractions;
using Gurock.SmartInspect;
using MediatR;

namespace Flex.Relay.Handlers;

public class DriverMessageHandler : INotificationHandler<DriverMessage>
{
    private readonly ISession _logger;
    private readonly IWhoAmI _whoAmI;
    private readonly IHardwareCache _hardwareCache;

    public DriverMessageHandler(ISession<DriverMessageHandler> logger,IWhoAmI whoAmI, IHardwareCache hardwareCache)
    {
        _logger = logger;
        _whoAmI = whoAmI;
        _hardwareCache = hardwareCache;
    }

    public Task Handle(DriverMessage notification, CancellationToken cancellationToken)
    {
        // Messages for another relay's key are logged and ignored; each of the checks below also
        // ends the call early without sending.
        if (notification.Target != _whoAmI.UniqueKey)
        {
            _logger.LogGuid(Level.Message,
                $"Target site and relay service does not match, skipping message",
                notification.Target);
            return Task.CompletedTask;
        }

        if (DRARAVANFusion.InstalledVersion < DRARAVANVersion.Version6)
        {
            _logger.LogMessage(
                $"Unable to send event because DRARAVAN Fusion version 6 is required.");
            return Task.CompletedTask;
        }

        if (!DRARAVANFusion.IsDriverRunning())
        {
            _logger.LogMessage(
                $"Unable to send event because the DRARAVAN Driver is not running.");
            return Task.CompletedTask;
        }

        // Exceptions from the conversion, from the sender's static setup or from the socket are
        // logged here and swallowed. Socket errors were already logged once through SiAuto.Main
        // before the sender rethrew them.
        try
        {
            var data = notification.Message.ToObject<InteropSendEvent>();
            var socket = new SocketSendEvent(_logger);
            socket.Send(data!);
        }
        catch (Exception e)
        {
            _logger.LogException(nameof(Handle), e);
        }

        return Task.CompletedTask;
    }

    private class SocketSendEvent
    {
        private const uint Signature = 0xABCD9876;
        private const int Port = 3560;
        private static readonly IPAddress IpAddress;
        private static readonly IPEndPoint IpEndPoint;
        private readonly ISession _logger;

        /// <summary>
        /// Resolves the local host entry once per process and keeps its first IPv4 address. With
        /// none, this throws, and every later use of the type fails with a
        /// TypeInitializationException.
        /// </summary>
        static SocketSendEvent()
        {
            foreach (var ip in Dns.GetHostEntry(string.Empty).AddressList.Where(x =>
                         x.AddressFamily == AddressFamily.InterNetwork))
            {
                IpAddress = ip; // Returns first IPv4 address
                break;
            }

            if (IpAddress == null)
            {
                throw new Exception("Error finding an IPv4 address for localhost");
            }

            IpEndPoint = new IPEndPoint(IpAddress, Port);
        }

        public SocketSendEvent(ISession logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Builds the whole frame in memory before connecting and opens a new TCP connection for
        /// each event. It returns true once the bytes are handed to the socket, and a failure
        /// throws instead of returning false.
        /// </summary>
        public bool Send(InteropSendEvent eventData)
        {
            // Preparing binary package...
            var binary = new MemoryStream();

            WriteUInt32(binary, Signature);

            using (var mem = new MemoryStream())
            {
                eventData.GenerateXml().Save(mem);
                _logger.LogSourceStream(Level.Debug, "Send event data", mem, SourceId.Xml);
                // ToArray copies every written byte, whatever stream position Save or the log call
                // left.
                var data = mem.ToArray();

                WriteUInt32(binary, (uint)data.Length);

                binary.Write(data, 0, data.Length);
            }

            try
            {
                using (var sock = new Socket(IpAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    sock.Connect(IpEndPoint);
                    sock.Send(binary.ToArray());
                    return true;
                }
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
                throw;
            }
        }

        private void WriteUInt32(MemoryStream binary, uint value)
        {
            var bArr = UInt32ToBuffer(value);

            binary.Write(bArr, 0, bArr.Length);
        }

        /// <summary>
        /// Emits the least significant byte first: a 300-byte payload (0x12C) gives the length
        /// bytes 2C 01 00 00.
        /// </summary>
        private byte[] UInt32ToBuffer(uint value)
        {
            return [
                (byte)((value) & 0x000000ff),
                (byte)(((value) & 0x0000ff00) >> 8),
                (byte)(((value) & 0x00ff0000) >> 16),
                (byte)(((value) & 0xff000000) >> 24)
            ];
        }
    }
}
