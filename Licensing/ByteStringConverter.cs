/*
 * Converts between strings and bytes with UTF-8 in both directions, so a round trip gives back the
 * original text.
 */
using System.Text;

namespace Licensing
{
  public class ByteStringConverter
	{
		public byte[] GetByteArrayFromString(string aString)
		{
			Encoding encoding = Encoding.UTF8;
			return encoding.GetBytes(aString);
		}

		public string GetStringFromByteArray(byte[] anArray)
		{
			Encoding encoding = Encoding.UTF8;
			return encoding.GetString(anArray);
		}
	}
}
