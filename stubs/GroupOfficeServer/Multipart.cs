// Stand-in for the groupware server: reads a multipart/form-data body as ServerData.UploadFiles writes it
// (its line ends are Environment.NewLine: "\r\n" on Windows, "\n" under Mono on Linux; no line end after the last
// boundary) and as curl writes it.
using System;
using System.Collections.Generic;
using System.Text;

namespace GroupOfficeServer
{
    public static class Multipart
    {
        public class Part
        {
            public string Name, FileName, ContentType;
            public byte[] Data;
            public string Text { get { return Encoding.UTF8.GetString(Data); } }
        }

        public static List<Part> Parse(string contentType, byte[] body)
        {
            var parts = new List<Part>();
            int b = (contentType ?? "").IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return parts;
            string boundary = contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');
            byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);

            int start = IndexOf(body, delim, 0);
            if (start < 0) return parts;
            int pos = start + delim.Length;
            byte[] nl = (pos + 1 < body.Length && body[pos] == '\r' && body[pos + 1] == '\n') ? new byte[] { 13, 10 } : new byte[] { 10 };
            byte[] sep = Concat(nl, delim);
            byte[] headerEnd = Concat(nl, nl);

            while (pos + 1 < body.Length && !(body[pos] == '-' && body[pos + 1] == '-'))
            {
                pos += nl.Length;                                   // line end after the boundary
                int next = IndexOf(body, sep, pos);
                if (next < 0) break;
                int h = IndexOf(body, headerEnd, pos);
                if (h < 0 || h > next) { h = next; }
                var part = new Part();
                foreach (string line in Encoding.UTF8.GetString(body, pos, h - pos).Split('\n'))
                {
                    string l = line.TrimEnd('\r');
                    if (l.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    {
                        part.Name = Attribute(l, "name");
                        part.FileName = Attribute(l, "filename");
                    }
                    else if (l.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                        part.ContentType = l.Substring(13).Trim();
                }
                int dataStart = Math.Min(h + headerEnd.Length, next);
                part.Data = new byte[next - dataStart];
                Array.Copy(body, dataStart, part.Data, 0, part.Data.Length);
                parts.Add(part);
                pos = next + sep.Length;
            }
            return parts;
        }

        /// <summary>
        /// Only a quoted value right after "; " and the name is read; an unquoted token value,
        /// which MIME parameters also allow, or an extended filename* parameter, gives null here.
        /// </summary>
        static string Attribute(string header, string name)
        {
            string key = "; " + name + "=\"";
            int i = header.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (i < 0) return null;
            i += key.Length;
            int end = header.IndexOf('"', i);
            return end < 0 ? header.Substring(i) : header.Substring(i, end - i);
        }

        static byte[] Concat(byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
