// Stand-in for UnityEngine.Networking's WWWForm and upload/download handlers (the engine does not run here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>Form fields sent url-encoded, as Unity does for a form without binary data.</summary>
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        byte[] received;
        /// <summary>
        /// The host calls this in place of the engine filling the buffer from a response; data and
        /// text then give only the bytes last handed in.
        /// </summary>
        internal void Receive(byte[] bytes) => received = bytes;
        public byte[] data => received;
        public string text => received == null ? "" : Encoding.UTF8.GetString(received);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
