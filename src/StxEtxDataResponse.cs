/*
 * Wraps a response string and converts it, through implicit casts, to and from string and into
 * arrays of unsigned numbers. Each numeric cast splits the text into items made of 0y followed by
 * a fixed count of hex digits: 16 for ulong, 8 for uint, 4 for ushort.
 */
using System;
using System.Collections.Generic;

namespace Quabera
{
    internal class StxEtxDataResponse
    {
        string _response;

        public StxEtxDataResponse(string response)
        {
            _response = response;
        }

        public static implicit operator string(StxEtxDataResponse response)
        {
            return response._response;
        }

        public static implicit operator StxEtxDataResponse(string response)
        {
            return new StxEtxDataResponse(response);
        }

        public static implicit operator ulong[](StxEtxDataResponse response)
        {
            return response.Parse(16);
        }

        public static implicit operator uint[](StxEtxDataResponse response)
        {
            ulong[] _data = response.Parse(8);
            // Eight hex digits always fit a uint, so this cast loses nothing.
            uint[] _result = new uint[_data.Length];

            for (int i = 0; i < _data.Length; i++)
                _result[i] = (uint)_data[i];

            return _result;
        }

        public static implicit operator ushort[](StxEtxDataResponse response)
        {
            ulong[] _data = response.Parse(4);
            ushort[] _result = new ushort[_data.Length];

            for (int i = 0; i < _data.Length; i++)
                _result[i] = (ushort)_data[i];

            return _result;
        }

        private ulong[] Parse(int size)
        {
            int _pos = 0;
            List<ulong> _results = new List<ulong>();

            while (_pos < _response.Length)
            {
                // An item not starting with 0y throws FormatException, and an empty response gives
                // an empty array. For example, 0y00FF0y1A2B with size 4 gives 255 and 6699.
                if (_response.Substring(_pos, 2) == "0y")
                {
                    _results.Add(ulong.Parse(_response.Substring(_pos+2, size), System.Globalization.NumberStyles.HexNumber));
                    _pos += (2 + size);
                }
                else
                {
                    throw new FormatException("The response contains invalid data.");
                }
            }
            return _results.ToArray();
        }
    }
}
