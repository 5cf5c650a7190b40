/*
 * PopMail parses a raw message as POP3 returns it, ending in the line with a single dot, into
 * paragraphs. Index 0 holds the headers, and each MIME part follows in order. Each part's
 * DecodedData undoes its Content-Transfer-Encoding, and header values such as the subject are
 * decoded from encoded words.
 */
using System.Text;
using PopEngine;
using Xunit;

namespace PeopleCounter.Tests
{
    public class PopMailTests
    {
        [Fact]
        public void QuotedPrintableAndBase64PartsAreDecoded()
        {
            string source = "Subject: report\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n"
                + "--b1\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n"
                + "Gr=C3=BC=C3=9Fe, a long line that is =\r\nsoft broken\r\n"
                + "--b1\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: base64\r\n\r\nSGVsbG8=\r\n"
                + "--b1--\r\n\r\n.\r\n";

            PopMail mail = new PopMail(source);

            Assert.Equal(3, mail.ParagraphCount);
            // The "=" at the end of a line is a soft break, so the two pieces join into one line
            // without the break.
            Assert.Equal("Gr\u00fc\u00dfe, a long line that is soft broken\r\n", Encoding.Default.GetString(mail[1].DecodedData));
            Assert.Equal("Hello", Encoding.Default.GetString(mail[2].DecodedData));
        }

        [Fact]
        public void UnquotedParametersEncodedSubjectWordsAndBinaryPartsAreRead()
        {
            string source = "Subject: =?utf-8?Q?Gr=C3=BC=C3=9Fe?= from the shop in =?utf-8?B?TcO8bmNoZW4=?=\r\nContent-Type: multipart/mixed; boundary=b1\r\n\r\n"
                + "--b1\r\nContent-Type: text/plain; charset=iso-8859-1\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\nGr=FC=DFe\r\n"
                + "--b1\r\nContent-Type: image/png\r\nContent-Transfer-Encoding: base64\r\n\r\niVBOR/8A\r\n"
                + "--b1--\r\n\r\n.\r\n";

            PopMail mail = new PopMail(source);

            // Headers are looked up by lower-case name. The Q and B encoded words are decoded, and
            // the plain words between them are kept.
            Assert.Equal("Gr\u00fc\u00dfe from the shop in M\u00fcnchen", mail[0]["subject"].Value);
            Assert.Equal(3, mail.ParagraphCount);
            Assert.Equal("Gr\u00fc\u00dfe\r\n", Encoding.Default.GetString(mail[1].DecodedData));
            // Compared byte for byte, so the binary part keeps bytes such as 0xFF and 0x00
            // unchanged.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0xFF, 0x00 }, mail[2].DecodedData);
        }
    }
}
