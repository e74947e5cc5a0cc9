/*
 * Carries the outcome of a request as a success flag and the raw body bytes, and Text decodes
 * those bytes as UTF-8 on first read.
 */
using System.Text;

namespace Assets.Modules.Server
{
    public class RequestResult
    {
        private readonly bool _result;
        private readonly string _error;
        private readonly byte[] _data;

        private string _text;
    
        public RequestResult(bool result, byte[] data)
        {
            _result = result;
            _data = data;
        }

        public bool IsSuccess { get { return _result; } }

        public string Text
        {
            // The decoded string is kept for later reads, and with no data Text returns null.
            get { return _data == null || _text != null ? _text : (_text = Encoding.UTF8.GetString(_data)); }
        }

        public byte[] Data { get { return _data; } }
    }
}
