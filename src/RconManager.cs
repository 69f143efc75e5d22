using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CoreRCON;

namespace ASATools
{
    /// <summary>
    /// The RCON connection of one server tab. It connects on the first command and again after the
    /// server has dropped the connection, and sends one command at a time.
    /// </summary>
    public class RconManager : IDisposable
    {
        private readonly IPAddress _address;
        private readonly ushort _port;
        private readonly string _password;
        private readonly SemaphoreSlim _commandLock = new SemaphoreSlim(1, 1);
        private RCON _rcon;
        private volatile bool _disconnected;

        public bool IsDisposed { get; private set; }

        public RconManager(string host, ushort port, string password)
        {
            _address = IPAddress.Parse(host);
            _port = port;
            _password = password;
        }

        /// <summary>
        /// Sends a command and returns the server's answer. A failed connection, a wrong password
        /// or a lost connection throws; the next command then connects anew.
        /// </summary>
        public async Task<string> SendCommandAsync(string command)
        {
            await _commandLock.WaitAsync();
            try
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(nameof(RconManager));
                if (_rcon == null || _disconnected)
                {
                    CloseConnection();
                    _disconnected = false;
                    _rcon = new RCON(_address, _port, _password);
                    _rcon.OnDisconnected += Rcon_OnDisconnected;
                    await _rcon.ConnectAsync();
                }
                return await _rcon.SendCommandAsync(command);
            }
            catch
            {
                // The connection is dropped after any failure, so the next command starts with a
                // fresh one.
                CloseConnection();
                throw;
            }
            finally
            {
                _commandLock.Release();
            }
        }

        private void Rcon_OnDisconnected()
        {
            _disconnected = true;
        }

        private void CloseConnection()
        {
            RCON rcon = _rcon;
            _rcon = null;
            if (rcon != null)
            {
                rcon.OnDisconnected -= Rcon_OnDisconnected;
                rcon.Dispose();
            }
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            CloseConnection();
        }
    }
}
