using System.Security.Cryptography;
using System.Text;

namespace EventCodeCrypt
{
	/// <summary>
	/// Encrypts event codes with DES under an 8-byte key (the key is also the CBC vector); the
	/// result is written as lowercase hex so it can go into a URL as it is.
	/// </summary>
	public class EventCodeCrypt
	{
		private readonly byte[] key_;

		public EventCodeCrypt( byte[] key )
		{
			key_ = (byte[])key.Clone();
		}

		public string EventCodeEncrypt( string plain )
		{
			using ( DES des = DES.Create() )
			{
				des.Key = key_;
				des.IV = key_;
				des.Mode = CipherMode.CBC;
				des.Padding = PaddingMode.PKCS7;
				byte[] bytes = Encoding.UTF8.GetBytes( plain );
				byte[] encrypted = des.CreateEncryptor().TransformFinalBlock( bytes, 0, bytes.Length );
				StringBuilder hex = new StringBuilder( encrypted.Length * 2 );
				foreach ( byte b in encrypted )
				{
					hex.Append( b.ToString( "x2" ) );
				}
				return hex.ToString();
			}
		}
	}
}
