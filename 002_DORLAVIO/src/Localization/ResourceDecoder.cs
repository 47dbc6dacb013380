/*
 * Turns a packed resource stream into a byte array, applying DES decryption and then Deflate
 * decompression as the header flags require. The locked Decode overload wraps DecodeUnlocked
 * because both steps reuse the static decryptBuffer and inflateBuffer streams, and the
 * two-argument Decode falls back to the unlocked path on HostProtectionException. When decryption
 * is flagged and the stored key is all zero, GetPublicKeyToken supplies the key from the executing
 * assembly's full name.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;

namespace DORLAVIO.Localization
{
	static class ResourceDecoder
	{
		static private readonly object syncRoot;
		static private readonly int decryptCapacity;
		static private readonly int inflateCapacity;
		static private readonly MemoryStream decryptBuffer;
		static private readonly MemoryStream inflateBuffer;
		static ResourceDecoder()
		{
			decryptBuffer = null;
			inflateBuffer = null;
			// These sentinels select, in DecodeUnlocked, a capacity taken from the input length.
			decryptCapacity = int.MaxValue;
			inflateCapacity = int.MinValue; 
			decryptBuffer = new MemoryStream(0);
			inflateBuffer = new MemoryStream(0);
			syncRoot = new object();
		}

		/// <summary>
		/// Returns public key token for the declaring code assembly.
		/// </summary>
		static private byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string fullName = assembly.FullName;
				int position =  fullName.IndexOf("PublicKeyToken=");
				if (position < 0)
				{
					position = fullName.IndexOf("publickeytoken=");
				}
				if (position < 0)
				{
					return null; ;
				}
				// Steps past the 15 characters of "PublicKeyToken=", so a name ending in
				// "PublicKeyToken=null" yields null.
				position += 15;
				if (fullName[position] == 'n' || fullName[position] == 'N')
				{
					return null;
				}
				string token = fullName.Substring(position, 16);
				long value = long.Parse(token, NumberStyles.HexNumber);
				// Parses 16 hex digits, and on a little-endian host the reversal puts the bytes in
				// text order, so 0123456789abcdef gives 01 23 45 67 89 AB CD EF.
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Reverse(bytes);
				return bytes;
			}
			catch
			{
			}
			return null;
		}

		static internal byte[] Decode(Stream stream)
		{
			lock (syncRoot)
			{
				return DecodeUnlocked(97, stream);
			}
		}
		static internal byte[] Decode(long reserved, Stream stream)
		{
			try
			{
				return ResourceDecoder.Decode(stream);
			}
			catch (HostProtectionException)
			{
				return ResourceDecoder.DecodeUnlocked(97, stream);
			}
		}


		static internal byte[] DecodeUnlocked(long reserved, Stream stream)
		{
			Stream source = stream;
			MemoryStream result;
			int index;
			result = null;
			// Skips three leading bytes (index 1 to 3) before the flag byte.
			for (index = 1; index < 4; index++)
			{
				stream.ReadByte();
			}
			ushort flags = (ushort)stream.ReadByte();
			// The flags are stored complemented: a stored 0xF5 becomes 0xFF0A, which sets 0x02
			// (decrypt) and 0x08 (inflate), while end of stream (-1) sets no flags.
			flags = (ushort)~flags;
			if ((flags & 0x02) != 0)
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] iv = new byte[8];
				stream.Read(iv, 0, 8);
				des.IV = iv;
				byte[] key = new byte[8];
				stream.Read(key, 0, 8);
				bool emptyKey = true;
				foreach (byte value in key)
				{
					if (value != 0)
					{
						emptyKey = false;
						break;
					}
				}
				if (emptyKey)
				{
					key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}
				des.Key = key;
				if (decryptBuffer == null)
				{
					if (ResourceDecoder.decryptCapacity == int.MaxValue)
					{
						ResourceDecoder.decryptBuffer.Capacity = (int)stream.Length;
					}
					else
					{
						ResourceDecoder.decryptBuffer.Capacity = ResourceDecoder.decryptCapacity;
					}
				}
				ResourceDecoder.decryptBuffer.Position = 0;
				ICryptoTransform decryptor = des.CreateDecryptor();
				int blockSize = decryptor.InputBlockSize;
				byte[] output = new byte[decryptor.OutputBlockSize];
				byte[] input = new byte[decryptor.InputBlockSize];
				// By here the header has used 20 bytes: 3 skipped, 1 flag, 8 IV and 8 key.
				int position = (int)stream.Position;
				// Stops before the last block so that TransformFinalBlock can strip the padding;
				// with length 44, position 20 and 8-byte blocks, bytes 20 to 36 are transformed
				// here and 36 to 44 as the final block.
				while (position + blockSize < stream.Length)
				{
					stream.Read(input, 0, blockSize);
					int written = decryptor.TransformBlock(input, 0, blockSize, output, 0);
					ResourceDecoder.decryptBuffer.Write(output, 0, written);
					position += blockSize;
				}
				stream.Read(input, 0, (int)(stream.Length - (long)position));
				byte[] last = decryptor.TransformFinalBlock(input, 0, (int)(stream.Length - (long)position));
				ResourceDecoder.decryptBuffer.Write(last, 0, last.Length);
				source = ResourceDecoder.decryptBuffer;
				// Rewinds so the inflate step reads the decrypted bytes from the start.
				source.Position = 0;
				result = ResourceDecoder.decryptBuffer;
			}
			if ((flags & 0x08) != 0)
			{
				if (inflateBuffer == null)
				{
					if (inflateCapacity == int.MinValue)
					{
						ResourceDecoder.inflateBuffer.Capacity = (int)source.Length * 2;
					}
					else
					{
						ResourceDecoder.inflateBuffer.Capacity = ResourceDecoder.inflateCapacity;
					}
				}
				ResourceDecoder.inflateBuffer.Position = 0;
				System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress);
				int bufferSize = 1000;
				byte[] buffer = new byte[bufferSize];
				int read;
				// Reads 1000-byte chunks and ends at the first read shorter than the buffer.
				do
				{
					read = inflater.Read(buffer, 0, bufferSize);
					if (read > 0)
					{
						ResourceDecoder.inflateBuffer.Write(buffer, 0, read);
					}
				} while (read >= bufferSize);
				result = ResourceDecoder.inflateBuffer;
			}
			if (result != null)
			{
				return result.ToArray();
			}
			// With neither flag set, the bytes after the flag byte are returned unchanged.
			byte[] rest = new byte[(int)(stream.Length - stream.Position)];
			stream.Read(rest, 0, rest.Length);
			return rest;
		}
	}
}
