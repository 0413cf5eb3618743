// Stand-in for the engine's WWWForm: form fields sent as application/x-www-form-urlencoded, or
// multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<(string name, byte[] data, string file_name, string mime)> m_fields = new List<(string, byte[], string, string)>();
		private readonly string m_boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
		private bool m_multipart;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			// In its multipart header, every text field is labelled utf-8 whatever e is, while the
			// engine names the encoding given.
			m_fields.Add((fieldName, e.GetBytes(value ?? string.Empty), null, "text/plain; charset=\"utf-8\""));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_multipart = true;
			m_fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!m_multipart)
				{
					StringBuilder sb = new StringBuilder();
					foreach (var f in m_fields)
					{
						if (sb.Length > 0) sb.Append('&');
						// Field bytes are read back as UTF-8 before escaping, so a field added
						// with another encoding is sent changed; the engine escapes the raw bytes.
						sb.Append(Uri.EscapeDataString(f.name)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				foreach (var f in m_fields)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(m_boundary).Append("\r\n");
					head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append('"');
					if (f.file_name != null) head.Append("; filename=\"").Append(f.file_name).Append('"');
					head.Append("\r\nContent-Type: ").Append(f.mime).Append("\r\n\r\n");
					byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
					ms.Write(hb, 0, hb.Length);
					ms.Write(f.data, 0, f.data.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + m_boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
