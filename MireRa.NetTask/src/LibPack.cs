/*
 * Builds and parses the byte messages used for screen streaming, writing each field with
 * BitConverter in host byte order and joining the parts with LINQ Concat. The Pack methods put a
 * 4-byte total length first, and that length counts the 2-byte message type plus the body but not
 * itself. The matching Unpack methods take a buffer that begins at the message type, so their
 * field offsets start at 2. The UDP variants have no length prefix, and Pack_media puts two 8-byte
 * timestamps in front of a media payload. Every method is static and keeps no state.
 */
using System;
using System.Linq;

namespace MireRa.NetTask
{
    /// <summary>
    /// 打包/解包
    /// </summary>
    public class LibPack
    {
        /// <summary>
        /// Two bytes, the size of the ushort message type that starts every message.
        /// </summary>
        private const int protoLength = 2;

        /// <summary>
        /// 打包
        /// </summary>
        /// <returns></returns>
        public static byte[] Pack_2001(int screenWidth, int screenHeight, int extrasize, byte[] extradata)
        {
            // Layout is length(4) type(2) width(4) height(4) extrasize(4) extradata. The length is
            // 14 + extradata.Length, so 40 bytes of extradata give 54 and a 58-byte array.
            // extrasize is written as passed, while the length comes from extradata.Length.
            byte[] MsgType = BitConverter.GetBytes((ushort)2001);
            byte[] extrasizeBytes = BitConverter.GetBytes(extrasize);
            byte[] totalLength = BitConverter.GetBytes(14 + extradata.Length);
            byte[] screenWidthBytes = BitConverter.GetBytes(screenWidth);
            byte[] screenHeightBytes = BitConverter.GetBytes(screenHeight);
            return totalLength.Concat(MsgType)
                .Concat(screenWidthBytes)
                .Concat(screenHeightBytes)
                .Concat(extrasizeBytes)
                .Concat(extradata)
                .ToArray();
        }

        /// <summary>
        /// 与2001不同，取消了媒体流截屏宽高的传送，固定为16的倍数，服务器进行跳帧处理，首帧得到编码宽高，2011通知学生端，通知首帧的宽高，后续的视频切片不再通知宽高
        /// </summary>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        /// <param name="extrasize"></param>
        /// <param name="extradata"></param>
        /// <returns></returns>
        public static byte[] Pack_2011(int codecId, int screenWidth, int screenHeight, int extrasize, byte[] extradata)
        {
            byte[] MsgType = BitConverter.GetBytes((ushort)2011);
            byte[] extrasizeBytes = BitConverter.GetBytes(extrasize);
            byte[] codecIdBytes = BitConverter.GetBytes(codecId);
            byte[] widthBytes = BitConverter.GetBytes(screenWidth);
            byte[] heightBytes = BitConverter.GetBytes(screenHeight);
            // With extrasize 0 the extrasize field and extradata are left out: the message is 18
            // bytes and its length field is 14, and extradata is never touched. Otherwise the
            // length is 18 + extradata.Length, so 30 bytes of extradata give 48.
            if (extrasize != 0)
            {
                byte[] totalLength = BitConverter.GetBytes(18 + extradata.Length);              
                return totalLength.Concat(MsgType)
                .Concat(codecIdBytes)
                .Concat(widthBytes)
                .Concat(heightBytes)
                .Concat(extrasizeBytes)
                .Concat(extradata)
                .ToArray();
            }
            else
            {
                byte[] totalLength = BitConverter.GetBytes(14);               
                return totalLength.Concat(MsgType)
               .Concat(codecIdBytes)
               .Concat(widthBytes)
               .Concat(heightBytes)
               .ToArray();
            }
        }

        public static byte[] Pack_2002(byte[] avdataByte)
        {
            byte[] MsgType = BitConverter.GetBytes((ushort)2002);
            // The prefix counts the 2-byte type plus the payload, so a 1000-byte payload gives
            // 1002 in the prefix and a 1006-byte array.
            return BitConverter.GetBytes(2 + avdataByte.Length)
                .Concat(MsgType)
                .Concat(avdataByte)
                .ToArray();
        }

        /// <summary>
        /// 解包
        /// </summary>
        /// <param name="msgByte"></param>
        public static void Unpack_2001(byte[] msgByte, ref int width, ref int height, ref int extrasize, byte[] extradata)
        {
            // msgByte starts at the message type with no length prefix, so width, height and
            // extrasize sit at 2, 6 and 10 and the payload starts at 14.
            width = BitConverter.ToInt32(msgByte, 2);
            height = BitConverter.ToInt32(msgByte, 6);
            extrasize = BitConverter.ToInt32(msgByte, 10);
            // An extrasize that is negative, longer than the bytes after the header, or larger
            // than the caller's buffer is reset to 0 and nothing is copied, so the caller must
            // size extradata in advance.
            if (extrasize < 0 || extrasize > msgByte.Length - 14 || extrasize > extradata.Length)
            {
                extrasize = 0;
                return;
            }
            Buffer.BlockCopy(msgByte, 14, extradata, 0, extrasize);
        }

        public static void Unpack_2011(byte[] msgByte, ref int codecId, ref int width, ref int height, ref int extrasize, byte[] extradata)
        {
            // This matches Pack_2011 without its 4-byte prefix. Exactly 14 bytes means no
            // extradata; a longer buffer carries the extrasize field at 14 and the payload at 18.
            if (msgByte.Length > 14)
            {
                codecId = BitConverter.ToInt32(msgByte, 2);
                width = BitConverter.ToInt32(msgByte, 6);
                height = BitConverter.ToInt32(msgByte, 10);
                extrasize = BitConverter.ToInt32(msgByte, 14);
                if (extrasize < 0 || extrasize > msgByte.Length - 18 || extrasize > extradata.Length)
                {
                    extrasize = 0;
                    return;
                }
                Buffer.BlockCopy(msgByte, 18, extradata, 0, extrasize);
            }
            else
            {
                codecId = BitConverter.ToInt32(msgByte, 2);
                width = BitConverter.ToInt32(msgByte, 6);
                height = BitConverter.ToInt32(msgByte, 10);
                extrasize = 0;
            }
        }

        public static bool Unpack_2012(byte[] msgByte, ref ushort width, ref ushort height, ref byte fps)
        {
            // Only a 7-byte message is accepted: type(2), ushort width at 2, ushort height at 4
            // and the fps byte at 6. Null or any other length returns false and leaves the ref
            // values untouched.
            if (msgByte != null && msgByte.Length == 7)
            {
                width = BitConverter.ToUInt16(msgByte, 2);
                height = BitConverter.ToUInt16(msgByte, 4);
                fps = msgByte[6];
                return true;
            }

            return false;
        }

        /// <summary>
        /// 解包
        /// </summary>
        /// <param name="msgByte"></param>
        public static byte[] Unpack_2002(byte[] msgByte)
        {
            // Drops the 2-byte type and returns the rest in a new array; a 2-byte message gives an
            // empty array.
            byte[] avdataByte = new byte[msgByte.Length - 2];
            Buffer.BlockCopy(msgByte, 2, avdataByte, 0, msgByte.Length-2);
            return avdataByte;
        }

        /// <summary>
        /// 
        /// UDP 打包 
        /// </summary>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        /// <param name="extrasize"></param>
        /// <param name="extradata"></param>
        /// <returns></returns>
        public static byte[] Pack_UDP_2001(int screenWidth, int screenHeight, int extrasize, byte[] extradata)
        {
            // Same fields as Pack_2001, but with no length prefix: the array starts directly with
            // the type.
            byte[] MsgType = BitConverter.GetBytes((ushort)2001);
            byte[] extrasizeBytes = BitConverter.GetBytes(extrasize);
            byte[] screenWidthBytes = BitConverter.GetBytes(screenWidth);
            byte[] screenHeightBytes = BitConverter.GetBytes(screenHeight);
            return MsgType.Concat(screenWidthBytes)
                .Concat(screenHeightBytes)
                .Concat(extrasizeBytes)
                .Concat(extradata)
                .ToArray();
        }

        /// <summary>
        /// udp 2002
        /// </summary>
        public static void Pack_UDP_2002(byte[] dst, int sendSeq, int isEnd, int flags)
        {
            // Writes an 8-byte header in place at the start of dst: type at 0, sendSeq at 2, and
            // the low bytes of isEnd and flags at 6 and 7. dst must hold at least 8 bytes, and the
            // bytes after the header are left to the caller.
            System.Buffer.BlockCopy(BitConverter.GetBytes((ushort)2002), 0, dst, 0, 2);
            System.Buffer.BlockCopy(BitConverter.GetBytes(sendSeq), 0, dst, 2, 4);
            dst[6] = (byte)isEnd;
            dst[7] = (byte)flags;
        }

        public static byte[] Pack_media(long pts, long dts, byte[] avdataByte)
        {
            // The result is pts(8) dts(8) payload, so the payload starts at offset 16.
            byte[] ptsBytes = BitConverter.GetBytes(pts);
            byte[] dtsBytes = BitConverter.GetBytes(dts);
            return ptsBytes.Concat(dtsBytes).Concat(avdataByte).ToArray();
        }
    }
}
