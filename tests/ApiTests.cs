/*
 * Exercises the API's USB port against bytes written by hand on a pseudo-terminal pair. Also
 * checks the Connector against a port that does not exist.
 */
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using TorvoTo._1000baseT1.Api;
using TorvoTo._1000baseT1.Api.Connection;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.ProductInformation;
using Xunit;
using InterfaceType = TorvoTo._1000baseT1.Api.Connection.InterfaceType;
using BaudRate = Driver.BaudRate;
using RS232 = Driver.RS232;

namespace Tests
{
    public class ApiTests
    {
        [Fact]
        public void ReplySplitAcrossReadsAfterNoiseAndUnknownIdReachTheHandler()
        {
            // Two linked pseudo-terminals: the test writes the device's bytes on B, and the USB
            // port reads them on A.
            using var pty = new PtyPair();
            using var device = new SerialPort(pty.B);
            device.Open();
            var usb = new USB(pty.A);
            var responses = new BlockingCollection<ResponseMessage>();
            usb.ResponseMessageReceived += responses.Add;
            usb.Connect(BaudRate.RS232_115200);

            byte[] reply = new RS232.Frame((Driver.MessageID)MessageID.ReadSoftwareInfo, new byte[] { 4, 7 }).GetBytes(true);
            byte[] unknown = new RS232.Frame((Driver.MessageID)0x99, new byte[] { 1, 2, 3 }).GetBytes(true);
            Thread.Sleep(600);
            // Two bytes that start no frame, then the first four bytes of the reply: six bytes in
            // all.
            device.Write(new byte[] { 0xAA, 0x55 }.Concat(reply.Take(4)).ToArray(), 0, 6);
            Thread.Sleep(100);
            // The second reply is split right after its first length byte.
            device.Write(reply.Skip(4).Concat(unknown.Take(3)).ToArray(), 0, reply.Length - 1);
            Thread.Sleep(100);
            device.Write(unknown, 3, unknown.Length - 3);
            var software = Assert.IsType<ReadSoftwareInfoResponseMessage>(responses.Next());
            Assert.Equal((4, 7), (software.Major, software.Minor));
            var plain = responses.Next();
            // An exact type check, because an unlisted ID must give the plain base class and not a
            // subclass.
            Assert.Equal(typeof(ResponseMessage), plain.GetType());
            Assert.Equal((MessageID)0x99, plain.ID);
            Assert.Equal(new byte[] { 1, 2, 3 }, plain.Data);
            usb.Disconnect();
        }

        [Fact]
        public void ConnectToAMissingPortFailsQuietly()
        {
            var connector = new Connector(InterfaceType.USB);
            connector.SelectInterface(InterfaceType.USB);
            connector.SelectedConnectionInterface.SelectedConnection = new USB("/dev/no-such-port");
            IPort connected = null;
            connector.Connected += port => connected = port;

            connector.Connect();
            // Connected is raised even though the port could not be opened.
            Assert.NotNull(connected);
            Assert.False(connected.IsConnected);
            Assert.False(connector.IsConnected);
            // Disconnect must also cope with a port that never opened.
            connector.Disconnect();
        }
    }
}
