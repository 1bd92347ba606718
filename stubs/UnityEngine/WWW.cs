// Stand-in for UnityEngine.WWW and WWWForm: a "download" served from the local folder StandIn.WebFolder as
// <WebFolder>/<host>/<path> (scheme and query stripped; file:// reads the local file); never the network. It is done on
// the next frame: text, bytes, texture, responseHeaders, or error "404 Not Found" for a missing file. A POST is logged
// and answered from the same place, or with an empty body; the files a POSTed form uploads are kept as files of
// WebFolder (see StandIn.UploadTargets), so they can be downloaded afterwards, as from a file server. A form POSTed to
// a URL that a server stand-in serves (StandIn.FormServers) is answered by that stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Data = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly string m_Boundary;
		bool m_ContainsFiles;

		public WWWForm()
		{
			m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		}

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName);
			m_FileNames.Add(null);
			m_Data.Add(e.GetBytes(value ?? string.Empty));
			m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_ContainsFiles = true;
			m_Names.Add(fieldName);
			m_Data.Add(contents ?? new byte[0]);
			m_FileNames.Add(fileName ?? fieldName + ".dat");
			m_Types.Add(mimeType ?? "application/octet-stream");
		}

		// The uploaded files: file name and contents.
		internal IEnumerable<KeyValuePair<string, byte[]>> Files
		{
			get
			{
				for (int i = 0; i < m_Names.Count; i++)
				{
					if (m_FileNames[i] == null) continue;
					yield return new KeyValuePair<string, byte[]>(m_FileNames[i], m_Data[i]);
				}
			}
		}

		// The form's parts by field name: a text field's text or a file's contents.
		internal IEnumerable<KeyValuePair<string, byte[]>> Parts
		{
			get
			{
				for (int i = 0; i < m_Names.Count; i++)
				{
					yield return new KeyValuePair<string, byte[]>(m_Names[i], m_Data[i]);
				}
			}
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!m_ContainsFiles)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < m_Names.Count; i++)
					{
						if (i > 0) sb.Append('&');
						sb.Append(Uri.EscapeDataString(m_Names[i])).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(m_Data[i])));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < m_Names.Count; i++)
				{
					StringBuilder part = new StringBuilder();
					part.Append("--").Append(m_Boundary).Append("\r\n");
					part.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
					part.Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
					if (m_FileNames[i] != null) part.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
					part.Append("\r\n\r\n");
					byte[] head = Encoding.UTF8.GetBytes(part.ToString());
					ms.Write(head, 0, head.Length);
					ms.Write(m_Data[i], 0, m_Data[i].Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] tail = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
				ms.Write(tail, 0, tail.Length);
				return ms.ToArray();
			}
		}
	}

	public static partial class StandIn
	{
		// Upload URL -> the URL folder its uploaded files are served from afterwards (a file POSTed to the key is kept
		// as WebFolder's file for <value><file name>). Set by the host or a test from the game's own URL table; an
		// upload URL not listed keeps its files in its own folder.
		public static Dictionary<string, string> UploadTargets = new Dictionary<string, string>();

		// URL -> a server stand-in that answers the forms POSTed to it with the text it returns (in place of the file).
		public static Dictionary<string, Func<WWWForm, string>> FormServers = new Dictionary<string, Func<WWWForm, string>>();
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		readonly byte[] m_PostData;
		readonly AsyncOperation m_Op;
		byte[] m_Bytes;
		string m_Text;
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		Texture2D m_Texture;
		bool m_Disposed;
		List<KeyValuePair<string, byte[]>> m_Uploads;
		WWWForm m_Form;

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers)
		{
			if (form != null) m_Uploads = new List<KeyValuePair<string, byte[]>>(form.Files);
			m_Form = form;
		}

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			m_PostData = postData;
			if (postData != null) Debug.Log("WWW POST " + url + " (" + postData.Length + " bytes)");
			m_Op = new AsyncOperation();
			m_Op.m_OnFinish = Complete;
			StandIn.Runtime.AddPendingOperation(m_Op, false);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }

		// The local file that stands for a URL (null when the URL has no usable form).
		internal static string LocalPathFor(string url)
		{
			if (string.IsNullOrEmpty(url)) return null;
			string u = url;
			int q = u.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) u = u.Substring(0, q);
			if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				return Uri.UnescapeDataString(u.Substring(7));
			int scheme = u.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0) u = u.Substring(scheme + 3);
			u = Uri.UnescapeDataString(u);
			List<string> parts = new List<string>();
			foreach (string p in u.Split('/'))
			{
				if (p.Length == 0 || p == "." || p == "..") continue;
				parts.Add(p);
			}
			if (parts.Count == 0) return null;
			int colon = parts[0].IndexOf(':');
			if (colon >= 0) parts[0] = parts[0].Substring(0, colon);
			string path = StandIn.WebFolder;
			foreach (string p in parts) path = Path.Combine(path, p);
			return path;
		}

		// Keeps each uploaded file where StandIn.UploadTargets says the upload URL's files are served, else beside the
		// upload URL (in its folder).
		void KeepUploads()
		{
			string url = m_Url;
			int q = url.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) url = url.Substring(0, q);
			string folderUrl;
			if (!StandIn.UploadTargets.TryGetValue(url, out folderUrl)) folderUrl = url.Substring(0, url.LastIndexOf('/') + 1);
			foreach (KeyValuePair<string, byte[]> file in m_Uploads)
			{
				string path = LocalPathFor(folderUrl + file.Key);
				if (path == null) continue;
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, file.Value);
			}
		}

		void Complete()
		{
			Func<WWWForm, string> server;
			if (m_Form != null && StandIn.FormServers.TryGetValue(m_Url, out server))
			{
				m_Bytes = Encoding.UTF8.GetBytes(server(m_Form));
				m_ResponseHeaders["STATUS"] = "HTTP/1.1 200 OK";
				return;
			}
			if (m_Uploads != null) KeepUploads();
			string path = LocalPathFor(m_Url);
			if (path != null && File.Exists(path))
			{
				m_Bytes = File.ReadAllBytes(path);
				m_ResponseHeaders["STATUS"] = "HTTP/1.1 200 OK";
				m_ResponseHeaders["CONTENT-LENGTH"] = m_Bytes.Length.ToString();
			}
			else if (m_PostData != null)
			{
				m_Bytes = new byte[0];
				m_ResponseHeaders["STATUS"] = "HTTP/1.1 200 OK";
				m_ResponseHeaders["CONTENT-LENGTH"] = "0";
			}
			else
			{
				m_Bytes = new byte[0];
				m_Error = "404 Not Found";
				m_ResponseHeaders["STATUS"] = "HTTP/1.1 404 Not Found";
			}
		}

		public override bool keepWaiting { get { return !m_Op.isDone; } }

		public bool isDone { get { return m_Op.isDone; } }
		public float progress { get { return m_Op.isDone ? 1f : 0f; } }
		public float uploadProgress { get { return m_Op.isDone || m_PostData == null ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_Op.isDone ? m_Bytes.Length : 0; } }
		public string url { get { return m_Url; } }
		public ThreadPriority threadPriority { get; set; }

		public string error
		{
			get
			{
				if (!m_Op.isDone) return null;
				return m_Error;
			}
		}

		public byte[] bytes
		{
			get
			{
				if (!m_Op.isDone) return new byte[0];
				return m_Bytes;
			}
		}

		public string text
		{
			get
			{
				if (!m_Op.isDone) return string.Empty;
				if (m_Text == null) m_Text = TextAsset.DecodeText(m_Bytes);
				return m_Text;
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_Op.isDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					if (m_Op.isDone && m_Bytes.Length > 0) m_Texture.LoadImage(m_Bytes);
				}
				return m_Texture;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (texture == null || !m_Op.isDone || m_Bytes.Length == 0) return;
			texture.LoadImage(m_Bytes);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Op.isDone) return null;
				return AssetBundle.FromLocalPath(LocalPathFor(m_Url));
			}
		}

		public void Dispose()
		{
			m_Disposed = true;
		}
	}
}
