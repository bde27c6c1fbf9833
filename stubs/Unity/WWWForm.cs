// Stand-in for UnityEngine.WWWForm: the fields and files of a web form, in the order they were
// added. The request stand-in (RestClient) sends them as multipart/form-data when the form holds a
// file, and URL-encoded otherwise, as Unity does.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class WWWForm
    {
        internal sealed class Entry
        {
            public string Name;
            public string Value;
            public byte[] Data;
            public string FileName;
            public string MimeType;
            public bool IsFile => Data != null;
        }

        internal readonly List<Entry> Entries = new List<Entry>();

        internal bool ContainsFiles => Entries.Any(e => e.IsFile);

        public void AddField(string fieldName, string value) => Entries.Add(new Entry { Name = fieldName, Value = value ?? "" });

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
            => Entries.Add(new Entry
            {
                Name = fieldName,
                Data = contents ?? new byte[0],
                FileName = fileName ?? fieldName + ".dat",
                MimeType = mimeType ?? "application/octet-stream",
            });
    }
}
