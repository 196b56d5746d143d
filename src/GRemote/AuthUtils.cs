using System;
using System.Security.Cryptography;
using System.Text;

namespace GRemote
{
	public class AuthUtils
	{
		/// <summary>
		/// SHA-256 of the 32-byte challenge that follows the AuthReq command byte, then the
		/// password's UTF-8 bytes.
		/// </summary>
		public byte[] GenerateHashedPass(byte[] buff, string password)
		{
			byte[] pass = Encoding.UTF8.GetBytes(password);
			byte[] data = new byte[32 + pass.Length];
			Array.Copy(buff, 1, data, 0, 32);
			Array.Copy(pass, 0, data, 32, pass.Length);
			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(data);
			}
		}
	}
}
