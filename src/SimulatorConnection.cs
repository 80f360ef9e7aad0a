/*
 * Simulates a reader from a tab-separated file that maps command text to canned response data,
 * with an optional third column giving a delay in milliseconds. Written text collects in a buffer
 * until it forms a complete STX/ETX frame. The frame is then answered by queuing reply bytes,
 * which the read methods take one at a time. Replies carry the framing and XOR checksum that
 * Reader.StxEtxWaitResponse checks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;

namespace Quabera
{
    internal class SimulatorConnection : Connection
    {
        private Dictionary<string, Response> _command;
        private string _path;
        private StringBuilder _sb;
        /// <summary>
        /// Reply bytes waiting to be read; a read blocks until a byte is added here.
        /// </summary>
        private BlockingCollection<byte> _cmdbuf;

        public SimulatorConnection(string path)
            : base()
        {
            _command = new Dictionary<string, Response>();
            _path = path;
            _cmdbuf = new BlockingCollection<byte>();
            _sb = new StringBuilder();
            Open();
        }

        /// <summary>
        /// Counts as open only while the file supplied at least one command; Close empties the
        /// table, so afterwards it reports closed.
        /// </summary>
        public override bool IsOpen
        {
            get { return _command.Count > 0; }
        }

        public override bool CanNegotiate
        {
            get { return false; }
        }

        /// <summary>
        /// Timeouts are ignored, so reads wait until a reply is queued and never time out.
        /// </summary>
        public override int ReadTimeout
        {
            get { return 0; }
            set { }
        }

        public override int WriteTimeout
        {
            get { return 0; }
            set { }
        }

        public override void Open()
        {
            char[] _tab = { '\t' };
            using StreamReader _sr = new StreamReader(_path);
            _command.Clear();
            while (!_sr.EndOfStream)
            {
                // Each line holds command, response and an optional delay; a line without a tab
                // fails on the missing response column.
                string[] _parts = _sr.ReadLine().Split(_tab);
                int _delay;
                if (_parts.Length > 2)
                    _delay = int.Parse(_parts[2]);
                else
                    _delay = 0;
                // A command listed twice throws here.
                _command.Add(_parts[0], new Response(_parts[1], _delay));
            }
        }

        public override void Close()
        {
            _command.Clear();
        }

        public override void Flush()
        {
            _sb.Clear();
        }

        public override void Write(string src)
        {
            _sb.Append(src);
            CheckStxEtx();
        }

        public override void Write(byte[] src)
        {
            _sb.Append(Encoding.ASCII.GetString(src));
            CheckStxEtx();
        }

        /// <summary>
        /// Only the first character of stop is matched, and that character is dropped from the
        /// result.
        /// </summary>
        public override string ReadTo(string stop)
        {
            char _chr;
            string _data = "";
            do
            {
                _chr = ReadChar();
                _data += _chr;
            } while (_chr != stop[0]);
            return _data.Substring(0, _data.Length - 1);
        }

        public override char ReadChar()
        {
            return (char)_cmdbuf.Take();
        }

        public override string ReadExisting()
        {
            return ReadChar().ToString();
        }

        public override string Target
        {
            get { return "Simulator (" + _path + ")"; }
        }

        public override int BaudRate
        {
            get { return 0; }
            set { }
        }

        public override int MaxBaudRate
        {
            get { return 0; }
        }

        private bool CheckStxEtx()
        {
            string _cmd = _sb.ToString();
            // A frame is complete when it starts with STX and ETX is the next-to-last character;
            // the last one is the checksum, which is not verified here.
            if (_cmd.StartsWith("\x02", StringComparison.Ordinal) && _cmd.Substring(_cmd.Length - 2, 1).Equals("\x03"))
            {
                // Strips STX, ETX and checksum, so STX 1002 ETX plus checksum gives 1002; the
                // lookup uses this uppercased text.
                string _cmdp = _cmd.Substring(1, _cmd.Length - 3).ToUpper();
                string _resp;
                // An unknown command gets a SYN frame that echoes its first four characters with
                // code 03 at offset 6, where StxEtxException reads it.
                if (_command.ContainsKey(_cmdp))
                {
                    Response _r = _command[_cmdp];
                    System.Threading.Thread.Sleep(_r.Delay);
                    _resp = "\x06\x02" + _r.Data + "\x03";
                }
                else
                    _resp = "\x16\x02" + _cmdp.Substring(0, 4) + "03"  + "\x03";

                // XOR over the whole frame, so the receiver's checksum of the frame plus this
                // character comes to 0.
                _resp += Reader.Checksum(_resp).ToString();
                foreach (byte _b in Encoding.ASCII.GetBytes(_resp))
                    _cmdbuf.Add(_b);
                _sb.Clear();
            }
            return false;
        }

        public override ConnectionType Type
        {
            get { return ConnectionType.Unknown; }
        }

        private struct Response
        {
            private string _data;
            private int _delay;

            public Response(string data, int delay)
            {
                _data = data;
                _delay = delay;
            }

            public string Data
            {
                get { return _data; }
            }

            public int Delay
            {
                get { return _delay; }
            }
        }
    }
}
