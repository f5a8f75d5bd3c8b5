using VELTETOR.Utils;
using VELTETOR.Utils.Formatters;
using System;
using System.IO;

namespace VELTETOR.Enterprise.Emailing
{
    /// <summary>
    /// Represents e-mail attachment.
    /// </summary>
    public class MailAttachment
    {
        /// <summary>
        /// File name, used always when FilePath or Bytes is used.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// If the attachment is file, this value contains path.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// If the attachment is entered as bytes, this value contains the bytes array.
        /// </summary>
        public byte[] Bytes { get; private set; }

        /// <summary>
        /// Returns attachment path (in case of file attachment), or file name and length.
        /// </summary>
        /// <returns>File path or text "file name (size)".</returns>
        public override string ToString()
        {
            // A file path takes precedence over bytes when both are set.
            if (!String.IsNullOrWhiteSpace(FilePath))
            {
                return FilePath;
            }

            if(Bytes != null)
            {
                // The size is printed with the fs format of FileSizeFormatProvider, for example
                // "report.pdf (" followed by the formatted size and ")".
                string fileSize = String.Format(new FileSizeFormatProvider(), "{0:fs}", Bytes.Length);
                return FileName + " (" + fileSize + ")";
            }

            return FileName;
        }

        /// <summary>
        /// Creates attachment from file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public static MailAttachment FromFile(string filePath)
        {
            // FromFile neither validates the path nor checks that the file exists. A bad path only
            // fails later, when the attachment is read or sent.
            return new MailAttachment()
            {
                FilePath = filePath,
                FileName = Path.GetFileName(filePath)
            };
        }

        /// <summary>
        /// Creates attachment from bytes.
        /// </summary>
        /// <param name="fileName">File name to use.</param>
        /// <param name="bytes">The attachment bytes.</param>
        public static MailAttachment FromBytes(string fileName, byte[] bytes)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(fileName, nameof(fileName));
            if(bytes == null)
            {
                // A null byte array becomes an empty attachment rather than an error.
                bytes = Array.Empty<byte>();
            }
            return new MailAttachment()
            {
                Bytes = bytes,
                FileName = fileName
            };
        }

        /// <summary>
        /// Creates attachment from stream.
        /// </summary>
        /// <param name="fileName">Attachment name.</param>
        /// <param name="stream">Stream with attachment content.</param>
        /// <returns></returns>
        public static MailAttachment FromStream(string fileName, Stream stream)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(fileName, nameof(fileName));
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));

            MailAttachment mailAttachment = new MailAttachment();
            mailAttachment.FileName = fileName;

            if (stream is MemoryStream memoryStream)
            {
                // ToArray copies the whole buffer regardless of the current position, so no seek
                // is needed here.
                mailAttachment.Bytes = memoryStream.ToArray();
            }
            else
            {
                // The stream is read from the beginning, so it must be seekable; a non-seekable
                // stream makes Seek throw. The caller keeps ownership of the stream, and it is not
                // disposed here.
                stream.Seek(0, SeekOrigin.Begin);
                using (var localStream = new MemoryStream())
                {
                    stream.CopyTo(localStream);
                    mailAttachment.Bytes = localStream.ToArray();
                }
            }

            return mailAttachment;
        }

        /// <summary>
        /// Retrieves attachment bytes.
        /// </summary>
        /// <returns>Bytes array of attachment.</returns>
        public byte[] GetBytes()
        {
            // Stored bytes are returned as the same array, not a copy. A file attachment is read
            // from disk on every call.
            if(Bytes != null)
            {
                return Bytes;
            }
            else
            {
                using(var fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return fileStream.ToByteArray();
                }
            }
        }
    }
}
