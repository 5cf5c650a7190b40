// Stand-in for the Blowfish_NET library, which no package registry serves. Written from its
// callers: text in, text out. Encrypt gives Base64 of a random IV and the Blowfish-CBC cipher
// text (BouncyCastle's Blowfish engine, PKCS7 padding); Decrypt with the same key gives the input
// back, and with a wrong key or damaged text it gives "" (or, rarely, garbage), never the plaintext.
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Blowfish_NET
{
    public class BlowfishSimple
    {
        const int BlockSize = 8;
        static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        readonly byte[] key;

        public BlowfishSimple(string key)
        {
            // Blowfish takes 4 to 56 key bytes; any password, even an empty one, is hashed to 32.
            using (SHA256 sha = SHA256.Create())
                this.key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
        }

        public string Encrypt(string plainText)
        {
            byte[] iv = new byte[BlockSize];
            random.GetBytes(iv);
            byte[] cipher = Process(true, iv, Encoding.UTF8.GetBytes(plainText ?? ""), 0);
            byte[] result = new byte[BlockSize + cipher.Length];
            Buffer.BlockCopy(iv, 0, result, 0, BlockSize);
            Buffer.BlockCopy(cipher, 0, result, BlockSize, cipher.Length);
            return Convert.ToBase64String(result);
        }

        public string Decrypt(string cipherText)
        {
            try
            {
                byte[] data = Convert.FromBase64String((cipherText ?? "").Trim());
                if (data.Length < 2 * BlockSize || data.Length % BlockSize != 0)
                    return "";
                byte[] iv = new byte[BlockSize];
                Buffer.BlockCopy(data, 0, iv, 0, BlockSize);
                return Encoding.UTF8.GetString(Process(false, iv, data, BlockSize));
            }
            catch (FormatException)
            {
                return "";
            }
            catch (CryptoException)
            {
                return "";
            }
        }

        byte[] Process(bool encrypt, byte[] iv, byte[] input, int offset)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
            cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
            return cipher.DoFinal(input, offset, input.Length - offset);
        }
    }
}
