/*
 * Frames a byte payload behind a six-byte header: two flag bytes, each cast to a byte, then the
 * payload length as four BitConverter bytes in machine byte order. ToBytes writes a frame.
 * FromBytes reads the frame at the front of a buffer and keeps any bytes after it for the next
 * read.
 */
using System;

namespace Spring.Public
{
    /// <summary>
    /// 消息协议：第一、二个字节是标志，第三到第六个字节是内容长度，之后是内容
    /// </summary>
    public class MessageXieYi
    {
        public int XieYiFirstFlag { get; set; }
        public int XieYiSecondFlag { get; set; }
        public int MessageContentLength { get; set; }
        public byte[] MessageContent { get; set; }
        /// <summary>
        /// 本条消息之后多余的字节，没有时为 null
        /// </summary>
        public byte[] DuoYvBytes { get; set; }

        public MessageXieYi()
        {
        }

        public MessageXieYi(int first, int second, byte[] content)
        {
            XieYiFirstFlag = first;
            XieYiSecondFlag = second;
            MessageContent = content;
            MessageContentLength = content.Length;
        }

        public byte[] ToBytes()
        {
            byte[] header = new byte[6];
            header[0] = (byte)XieYiFirstFlag;
            header[1] = (byte)XieYiSecondFlag;
            BitConverter.GetBytes(MessageContentLength).CopyTo(header, 2);
            return CombineBytes.ToArray(header, 0, 6, MessageContent, 0, MessageContent.Length);
        }

        public static MessageXieYi FromBytes(byte[] buffer)
        {
            MessageXieYi msg = new MessageXieYi();
            msg.XieYiFirstFlag = buffer[0];
            msg.XieYiSecondFlag = buffer[1];
            // The buffer needs at least six bytes, or ToInt32 throws.
            msg.MessageContentLength = BitConverter.ToInt32(buffer, 2);
            int rest = buffer.Length - 6 - msg.MessageContentLength;
            // If the whole payload has not arrived, the header fields are set but MessageContent
            // stays null. A reader can check for that null and wait for more bytes.
            if (rest < 0)
                return msg;
            msg.MessageContent = new byte[msg.MessageContentLength];
            Array.Copy(buffer, 6, msg.MessageContent, 0, msg.MessageContentLength);
            if (rest > 0)
            {
                msg.DuoYvBytes = new byte[rest];
                // The leftover bytes start right after the payload, at offset 6 plus the length.
                Array.Copy(buffer, buffer.Length - rest, msg.DuoYvBytes, 0, rest);
            }
            return msg;
        }
    }
}
