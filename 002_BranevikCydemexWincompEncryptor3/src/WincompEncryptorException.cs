/*
 * Program-specific exception for an unusable drive root or an invalid command line.
 */
using System;

namespace Branevik.Cydemex.WincompEncryptor32
{
	public class WincompEncryptorException : ApplicationException
	{
		public WincompEncryptorException()
		{
		}

		public WincompEncryptorException(string message) : base(message)
		{
		}
	}
}
