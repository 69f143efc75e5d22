/*
 * Tests RconManager against a Source RCON server run in the test process on a loopback port that
 * the system picks. A correct password gets the answer to a command, and a wrong one makes the
 * call throw CoreRCON's AuthenticationException. StartServer accepts one client, answers its login
 * and command packets on a background task, and returns the port for RconManager to connect to.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ASATools;
using Xunit;

namespace ASADedicatedManager.Tests
{
    /// <summary>
    /// RconManager against a small Source-RCON server on 127.0.0.1 that answers each command with
    /// "done: " and the command.
    /// </summary>
    public class RconManagerTests
    {
        [Fact]
        public async Task SendsTheCommandAndReturnsTheAnswer()
        {
            using (var rcon = new RconManager("127.0.0.1", StartServer("secret"), "secret"))
            {
                Assert.Equal("done: ListPlayers", await rcon.SendCommandAsync("ListPlayers"));
            }
        }

        [Fact]
        public async Task WrongPasswordThrows()
        {
            using (var rcon = new RconManager("127.0.0.1", StartServer("secret"), "wrong"))
            {
                await Assert.ThrowsAsync<CoreRCON.AuthenticationException>(() => rcon.SendCommandAsync("ListPlayers"));
            }
        }

        private static ushort StartServer(string password)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new BinaryReader(client.GetStream()))
                using (var writer = new BinaryWriter(client.GetStream()))
                {
                    // Stopping the listener after the first client arrives refuses further
                    // connections, but the accepted connection stays open, so each server serves
                    // one client only.
                    listener.Stop();
                    try
                    {
                        while (true)
                        {
                            int size = reader.ReadInt32();
                            int id = reader.ReadInt32();
                            int type = reader.ReadInt32();
                            // The size field counts the id, the type, the body and two trailing
                            // null bytes, so reading size - 8 bytes takes the body with its nulls,
                            // which TrimEnd strips. For the login "secret", size is 4 + 4 + 6 + 2
                            // = 16, so 8 bytes are read.
                            string body = Encoding.ASCII.GetString(reader.ReadBytes(size - 8)).TrimEnd('\0');
                            // Type 3 is the login: the answer (type 2) carries the packet id, or -1
                            // for a wrong password. Anything else is a command (answer type 0).
                            if (type == 3)
                                WritePacket(writer, body == password ? id : -1, 2, "");
                            else
                                WritePacket(writer, id, 0, "done: " + body);
                        }
                    }
                    catch (IOException)
                    {
                        // The client has closed the connection.
                    }
                }
            });
            return (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void WritePacket(BinaryWriter writer, int id, int type, string body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(body);
            // The length is the body plus 10: 4 for the id, 4 for the type and 2 for the two null
            // bytes written below. For "done: ListPlayers" (17 bytes) it is 27.
            writer.Write(bytes.Length + 10);
            writer.Write(id);
            writer.Write(type);
            writer.Write(bytes);
            writer.Write((short)0);
            writer.Flush();
        }
    }
}
