// Stand-in for Unity's ScreenCapture (engine stand-in): nothing is rendered, so the captured frame
// is blank; it is written as a real PNG of the screen size times superSize.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        /// <summary>
        /// Unity saves the file at the end of the frame, after rendering; this stub writes the
        /// whole file before the call returns.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int k = Mathf.Max(1, superSize), w = Screen.width * k, h = Screen.height * k;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var line = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(line, 0, line.Length);
            }
            using (var f = File.Create(filename))
            {
                f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                Chunk(f, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
                Chunk(f, "IDAT", raw.ToArray());
                Chunk(f, "IEND", new byte[0]);
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc = ~crc;
            Int(s, (uint)data.Length);
            s.Write(body, 0, body.Length);
            Int(s, crc);
        }

        static void Int(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }
    }
}
