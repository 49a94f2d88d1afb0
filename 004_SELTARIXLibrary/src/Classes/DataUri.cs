/*
 * Holds an image or other payload as a data URI string in Content, together with its MIME type and
 * base64 part. It can be built from a stream, an Image, raw bytes or an existing data URI string.
 * Data decodes the base64 part on every access, and Image turns that into a System.Drawing image
 * for JPEG or PNG types. The parsing constructors split "data:<type>;base64,<payload>" by hand;
 * for example, "data:image/png;base64,AAAA" gives MimeType "image/png" and Base64Content "AAAA".
 */
using System;
using System.Drawing;
using System.IO;



namespace SELTARIX.Library.Classes
{
    public class DataUri
    {
        public Image Image
        {
            get
            {
                // Any failure, including a null MimeType or invalid base64, is caught and returns
                // null. Types that do not contain JPG, JPEG or PNG, compared without case, also
                // return null.
                try
                {
                    if (MimeType.ToUpper().Contains("JPG") || MimeType.ToUpper().Contains("JPEG") || MimeType.ToUpper().Contains("PNG"))
                    {
                        return Image.FromStream(new MemoryStream(Data));
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Decodes again on every access, and throws when Base64Content is null or not valid
        /// base64.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return Convert.FromBase64String(Base64Content);
            }
        }

        public string Content { get; set; }

        public string MimeType { get; set; }
        public string Base64Content { get; set; }

        public DataUri(Stream stream, string mimeType = "image/png")
        {
            // The buffer is sized from stream.Length, so the stream must support Length.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            this.Content = "data:" + mimeType +  ";base64," + Convert.ToBase64String(bytes);
            this.Base64Content = Convert.ToBase64String(bytes);
            this.MimeType = mimeType;
        }

        public DataUri(Image image, string mimeType = "image/png")
        {
            var ms = new MemoryStream();
            // Only the exact strings image/jpg and image/jpeg select JPEG encoding; any other type
            // string stores PNG bytes.
            if (mimeType == "image/jpg" || mimeType == "image/jpeg")
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            else
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            }
            this.Content = "data:" + mimeType + ";base64," + Convert.ToBase64String(ms.ToArray());
            this.Base64Content = Convert.ToBase64String(ms.ToArray());
            this.MimeType = mimeType;
        }

        public DataUri(byte[] data, string mimeType = "image/png")
        {
            this.Content = "data:" + mimeType + ";base64," + Convert.ToBase64String(data);
            this.Base64Content = Convert.ToBase64String(data);
            this.MimeType = mimeType;
        }

        public DataUri(string content)
        {
            this.Content = content;
            // A string without the data: prefix keeps only Content. MimeType and Base64Content
            // stay null, so Data throws and Image returns null.
            if (content.StartsWith("data:"))
            {
                content = content.Remove(0, 5);
                string mimeType = "";
                // Copies characters up to the first semicolon. A data: string without a semicolon
                // runs out of characters, and Substring throws ArgumentOutOfRangeException.
                while (!content.StartsWith(";"))
                {
                    mimeType += content.Substring(0, 1);
                    content = content.Remove(0, 1);
                }
                content = content.Remove(0, 1);
                this.MimeType = mimeType;

                // Only base64 payloads are kept; any other encoding leaves Base64Content null.
                if (content.StartsWith("base64,"))
                {
                    content = content.Remove(0, 7);
                    this.Base64Content = content;
                    return;
                }
            }
        }

        public DataUri(string content, string contentType)
        {
            this.Content = content;
            // Plain content is stored as raw base64 under the given type.
            if (!content.StartsWith("data:"))
            {
                this.MimeType = contentType;
            }
            else
            {
                // For a data: string the contentType argument is ignored and the type comes from
                // the string itself. A payload that is not base64 returns early, with
                // Base64Content left null.
                content = content.Remove(0, 5);
                string mimeType = "";
                while (!content.StartsWith(";"))
                {
                    mimeType += content.Substring(0, 1);
                    content = content.Remove(0, 1);
                }
                content = content.Remove(0, 1);
                this.MimeType = mimeType;

                if (content.StartsWith("base64,"))
                {
                    content = content.Remove(0, 7);
                }
                else
                {
                    return;
                }
            }
            this.Base64Content = content;
        }

        public override string ToString()
        {
            return this.Content;
        }
    }
}
