using System;
using System.IO;
using System.Security.Cryptography;

namespace Branevik.Lib.Util
{
	/// <summary>
	/// Copies a stream into another through RC2 (CBC, PKCS7), reporting the input bytes read after each block.
	/// </summary>
	public class RC2EncryptedStreamCopier
	{
		private const int BLOCK_SIZE = 64 * 1024;

		public event EventHandler<CopyProgressEventArgs> UpdateStreamProgress;

		public void EncryptStream(Stream input, Stream output, byte[] iv, byte[] key)
		{
			using (RC2 rc2 = RC2.Create())
			{
				CopyStream(input, output, rc2.CreateEncryptor(key, iv));
			}
		}

		public void DecryptStream(Stream input, Stream output, byte[] iv, byte[] key)
		{
			using (RC2 rc2 = RC2.Create())
			{
				CopyStream(input, output, rc2.CreateDecryptor(key, iv));
			}
		}

		private void CopyStream(Stream input, Stream output, ICryptoTransform transform)
		{
			using (transform)
			{
				// The output stays open: it belongs to the caller.
				CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
				byte[] buffer = new byte[BLOCK_SIZE];
				long totalRead = 0;
				int read;
				while((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					cryptoStream.Write(buffer, 0, read);
					totalRead += read;
					EventHandler<CopyProgressEventArgs> handler = UpdateStreamProgress;
					if(handler != null)
						handler(this, new CopyProgressEventArgs(totalRead));
				}
				cryptoStream.FlushFinalBlock();
			}
		}
	}
}
