// Part of the outside servers' stand-ins: the TLS certificate that the HTTPS and mail stand-ins present.
// stubs/Servers/certificate.sh makes it for the host names of start/hosts and has this machine trust the
// authority that signed it, so the game and the engine stand-in check it as they check any server's.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

public static class StandInCertificate
{
	public const string FOLDER = "/etc/ssl/stand-in-servers";

	static X509Certificate2 s_certificate;

	/// <summary>The certificate with its key; null where it has not been made on this machine.</summary>
	public static X509Certificate2 load()
	{
		if (s_certificate == null) {
			try {
				s_certificate = X509Certificate2.CreateFromPemFile(Path.Combine(FOLDER, "server.pem"), Path.Combine(FOLDER, "server.key"));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is CryptographicException) {
				return null;
			}
		}
		return s_certificate;
	}
}
