/*
 * Decodes an embedded resource once, in the static constructor, into a shared byte table, then
 * serves interned strings from it by offset. Each entry is a big-endian length prefix of 1, 2 or 4
 * bytes followed by that many bytes of UTF-16LE text.
 */
using System;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Text;

namespace DORLAVIO.Localization
{
	static class EncodedStrings
	{
		static internal readonly byte[] data;
		static EncodedStrings()
		{
			if (data == null)
  		{
				// Base64-encoded name of the embedded string table resource.
				string name = "V1VMLkxvY2FsaXphdGlvbiQ=";
				byte[] bytes = Convert.FromBase64String(name);
				name = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				data = ResourceDecoder.Decode(97, stream);
			}
		}

		static internal string Get(int offset)
		{
			int length = 0;
			// Prefix forms: 0xxxxxxx gives a length of 0 to 127; 10xxxxxx adds one more byte (0x81
			// 0x02 gives 258); 11xxxxxx adds three more. The length counts bytes, not characters.
			if ((data[offset] & 0x80) == 0x00)
			{
				length = data[offset];
				offset++;
			}
			else
			{
				if ((data[offset] & 0x40) == 0x00)
				{
					length = ((data[offset] & 0x7F) << 8);
					length = length | data[offset + 1];
					offset += 2;
				}
				else
				{
					length = ((data[offset] & 0x3F) << 24);
					length = length | (data[offset + 1] << 16);
					length = length | (data[offset + 2] << 8);
					length = length | data[offset + 3];
					offset += 4;
				}
			}
			if (length < 1)
				return string.Empty;
			string text = Encoding.Unicode.GetString(data, offset, length);
			return string.Intern(text);
		}
	}
}
