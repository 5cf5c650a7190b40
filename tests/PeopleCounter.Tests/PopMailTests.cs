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
            Assert.Equal("Gr\u00fc\u00dfe, a long line that is soft broken\r\n", Encoding.Default.GetString(mail[1].DecodedData));
            Assert.Equal("Hello", Encoding.Default.GetString(mail[2].DecodedData));
        }
    }
}
