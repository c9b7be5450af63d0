/*
 * Serializes a cross-promo request into a length-prefixed packet. The packet holds the total size,
 * then the version, command type and application ID as single bytes, then the banner ID's length
 * and its UTF-16 big-endian bytes.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CrossPromoRequestStruct
    {
        public int VersionNum;
        public byte CmdType;
        public int ApplicationID;
        public string BannerID;

        public byte[] CreateData()
        { 
            return CreateMemoryStream().GetBuffer();
        }
        
        public MemoryStream CreateMemoryStream()
        {
            byte[] BannerIDBuffer = Encoding.BigEndianUnicode.GetBytes(BannerID);
            // The size is two ShortStruct sizes plus three bytes plus the text; for example,
            // BannerID "ab" encodes to 4 bytes, so the size is two ShortStruct sizes plus 7.
            int packSize = Marshal.SizeOf(typeof(ShortStruct)) + Marshal.SizeOf(typeof(byte)) * 3 + BannerIDBuffer.Length + Marshal.SizeOf(typeof(ShortStruct));
            MemoryStream mStream = new MemoryStream(packSize);
            mStream.Write(NetworkConversions.StructToBytes(new ShortStruct {Value = (short)packSize}), 0,
                Marshal.SizeOf(typeof(ShortStruct)));
            // Casting to byte keeps only the low 8 bits, so values above 255 wrap.
            mStream.WriteByte((byte)VersionNum);
            mStream.WriteByte(CmdType);
            mStream.WriteByte((byte)ApplicationID);
            mStream.Write(NetworkConversions.StructToBytes(new ShortStruct {Value = (short)BannerIDBuffer.Length}), 0,
                Marshal.SizeOf(typeof(ShortStruct)));
            mStream.Write(BannerIDBuffer, 0, BannerIDBuffer.Length);
            
            return mStream;
        }
    }
