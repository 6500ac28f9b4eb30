/*
 * Loads one embedded manifest resource, decodes it once, and serves length-prefixed UTF-16 strings
 * out of the resulting bytes. StringTable's static constructor fetches the resource stream and
 * hands it to ResourceDecoder.DecodeResource, which reads a small header whose inverted first byte
 * holds flags, then may DES-decrypt and Deflate-decompress the rest into shared memory streams.
 * Because those buffers are shared, decoding normally runs under a Monitor lock on syncRoot.
 * ReadEmbeddedString then reads a 1-, 2- or 4-byte length at a caller's byte offset.
 */
namespace EmbeddedResources
    {
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Text;
    using System.Reflection;
    using System.Globalization;
    using System.Threading;
    using System.Security.Cryptography;
    
#region StringTable
internal class StringTable
{
	static StringTable()
	{
		if (stringData == null)
		{
			// The resource name is stored as Base64 and turned back into UTF-8 text before the
			// lookup.
			string resourceName = "TmF2YUNlcnR1cy5MaWNlbnNlcyQ=";
			byte[] bytes = Convert.FromBase64String(resourceName);
			resourceName = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
			stringData = ResourceDecoder.DecodeResource(97, stream);
		}
	}
	/// <summary>
	/// Top bit clear means a one-byte length (0 to 127); top bits 10 mean a 14-bit length over two
	/// bytes; top bits 11 mean a 30-bit length over four bytes. The length counts bytes, so 0x0A
	/// yields 5 UTF-16 characters, and 0x81 0x04 yields 260 bytes.
	/// </summary>
	internal static string ReadEmbeddedString(int offset)
	{
		int len = 0;
		if ((stringData[offset] & 0x80) == 0)
		{
			len = stringData[offset];
			offset++;
		}
		else if ((stringData[offset] & 0x40) == 0)
		{
			len = (stringData[offset] & ~0x80) << 8;
			len |= stringData[offset + 1];
			offset += 2;
		}
		else
		{
			len = (stringData[offset] & ~0xc0) << 24;
			len |= stringData[offset + 1] << 16;
			len |= stringData[offset + 2] << 8;
			len |= stringData[offset + 3];
			offset += 4;
		}
		if (len < 1)
			return string.Empty;
		string s = Encoding.Unicode.GetString(stringData, offset, len);
		// Interning makes repeated reads of the same string share one instance.
		return string.Intern(s);
	}


	internal static readonly byte[] stringData;
}
#endregion
#region ResourceDecoder
internal class ResourceDecoder 
{
    static ResourceDecoder() 
	{
		decryptBuffer = null;
		decompressBuffer = null;
		decryptBufferCapacity = int.MaxValue;
		decompressBufferCapacity = int.MinValue;
		decryptBuffer = new MemoryStream(0);
		decompressBuffer = new MemoryStream(0);
		syncRoot = new object();
	}

	/// <summary>
	/// Takes the 16 hex digits after "PublicKeyToken=" and reverses the little-endian bytes from
	/// BitConverter so they follow the order of the hex text; a "null" token or any parse failure
	/// gives null.
	/// </summary>
	private static byte[] GetPublicKeyToken(Assembly assembly) {
		try {
			string s = assembly.FullName;
			int i = s.IndexOf("PublicKeyToken=");
			if (i < 0)
				i = s.IndexOf("publickeytoken=");
			if (i < 0)
				return null;
			i += 15;
			if (s[i] is 'n' or 'N')
				return null;
			string u = s.Substring(i, 16);
			long l = long.Parse(u, NumberStyles.HexNumber);
			byte[] bytes = BitConverter.GetBytes(l);
			Array.Reverse(bytes);
			return bytes;
		}
		catch {
		}
		return null;
	}
    [Obfuscation(Exclude = true)]
    internal static byte[] DecodeStreamLocked(Stream stream) 
	{
		byte[] result;
		// The try/finally releases the lock even when decoding throws.
		Monitor.Enter(syncRoot);
		try
		{
			result = DecodeStream(97, stream);
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
		return result;
    }
	internal static byte[] DecodeResource(long key, Stream stream) {
		try {
			return DecodeStreamLocked(stream);
		}
		catch (System.Security.HostProtectionException) {
			// When the host forbids the locked path, the stream is decoded without the lock.
			return DecodeStream(97, stream);
		}
	}
	[Obfuscation(Exclude = true)]
    internal static byte[] DecodeStream(long key, Stream stream) 
	{
        Stream source = stream;
        MemoryStream decompress = null;
        // The flags byte is stored inverted and two more header bytes are skipped; bit 2 marks
        // encryption and bit 8 compression. Example: stored 0xF5 inverts to low byte 0x0A, setting
        // both bits.
        ushort flags = (ushort)stream.ReadByte();
        flags = (ushort)~flags;
        for (int i = 1; i < 3; i++) stream.ReadByte();
        if ((flags & 2) != 0) 
		{
            DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
            byte[] iv = new byte[8];
            int dummy = stream.Read(iv, 0, 8);
            desCryptoServiceProvider.IV = iv;
            byte[] desKey = new byte[8];
            int dummy2 = stream.Read(desKey, 0, 8);
            bool zero = true;
            foreach (byte b in desKey)
                if (b != 0) 
				{
                    zero = false;
                    break;
                }
            // An all-zero stored key is replaced with the assembly's public key token.
            if (zero) desKey = GetPublicKeyToken(Assembly.GetExecutingAssembly());
            desCryptoServiceProvider.Key = desKey;
            if (decryptBuffer == null) 
			{
                if (decryptBufferCapacity == int.MaxValue)
                    decryptBuffer.Capacity = (int)stream.Length;
                else
                    decryptBuffer.Capacity = decryptBufferCapacity;
            }
            decryptBuffer.Position = 0;
            ICryptoTransform decryptor = desCryptoServiceProvider.CreateDecryptor();
            int inputBlockSize = decryptor.InputBlockSize;
            int outputBlockSize = decryptor.OutputBlockSize;
            byte[] outputBlock = new byte[decryptor.OutputBlockSize];
            byte[] inputBlock = new byte[decryptor.InputBlockSize];
            // Whole blocks are decrypted while more than one block remains, leaving the last for
            // TransformFinalBlock, which removes padding. Example: position 19, length 43: blocks
            // at 19 and 27, then the final 8 bytes from 35.
            int max = (int)stream.Position;
            while (max + inputBlockSize < stream.Length) 
			{
                int read = stream.Read(inputBlock, 0, inputBlockSize);
                int outputSize = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                decryptBuffer.Write(outputBlock, 0, outputSize);
                max += inputBlockSize;
            }
            int finalRead = stream.Read(inputBlock, 0, (int)(stream.Length - max));
            byte[] finalBytes = decryptor.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - max));
            decryptBuffer.Write(finalBytes, 0, finalBytes.Length);
            source = decryptBuffer;
            source.Position = 0;
            decompress = decryptBuffer;
        }
        if ((flags & 8) != 0) 
		{
            try 
			{
                if (decompressBuffer == null) 
				{
                    if (decompressBufferCapacity == int.MinValue)
                        decompressBuffer.Capacity = (int)source.Length * 2;
                    else
                        decompressBuffer.Capacity = decompressBufferCapacity;
                }
                decompressBuffer.Position = 0;
                // The source is the decrypted buffer when bit 2 was set, otherwise the original
                // stream past the header.
                DeflateStream g = new DeflateStream(source, CompressionMode.Decompress);
                int bufferSize = 1000;
                byte[] buffer = new byte[bufferSize];
                int dummy;
                do 
				{
                    dummy = g.Read(buffer, 0, bufferSize);
                    if (dummy > 0) decompressBuffer.Write(buffer, 0, dummy);
                } while (dummy >= bufferSize);
                decompress = decompressBuffer;
            }
            catch (Exception) 
			{ //This catch intentionally left blank.
            }
        }
        // Returns decompressed or decrypted bytes; with neither flag, the remaining bytes after
        // the header are returned unchanged.
        if (decompress != null) return decompress.ToArray();
        byte[] data00 = new byte[stream.Length - stream.Position];
        stream.Read(data00, 0, data00.Length);
        return data00;
    }
	private static readonly object syncRoot;
	private static readonly int decryptBufferCapacity;
	private static readonly int decompressBufferCapacity;
	private static readonly MemoryStream decryptBuffer;
	private static readonly MemoryStream decompressBuffer;
}
#endregion
}
