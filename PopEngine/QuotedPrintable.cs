using System;
using System.IO;
using System.Text;

namespace PopEngine
{
	/// <summary>
	/// Quoted-printable text as PopMail reads it: Decode(string) joins the soft line breaks,
	/// Decode(string, Encoding) turns the =XX escapes into the bytes of text in the given charset and
	/// hands them back in Encoding.Default, as the base64 branch of MailParagraph does for a part that names its charset.
	/// </summary>
	public class QuotedPrintable
	{
		public static string Decode(string Text)
		{
			return Text.Replace("=\r\n", "").Replace("=\n", "");
		}

		public static byte[] Decode(string Text, Encoding enc)
		{
			MemoryStream raw = new MemoryStream();
			Text = Decode(Text);
			for(int i=0;i<Text.Length;i++)
			{
				if(Text[i] == '=' && i + 2 < Text.Length && Uri.IsHexDigit(Text[i+1]) && Uri.IsHexDigit(Text[i+2]))
				{
					raw.WriteByte(Convert.ToByte(Text.Substring(i+1, 2), 16));
					i += 2;
				}
				else
				{
					raw.WriteByte((byte)Text[i]);
				}
			}
			return Encoding.Default.GetBytes(enc.GetString(raw.ToArray()));
		}
	}
}
