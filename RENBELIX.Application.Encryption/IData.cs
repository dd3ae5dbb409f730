/*
 * Declares one call that takes a certificate and AppParameters and returns DigitalData records.
 */
using RENBELIX.Application.Model;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace RENBELIX.Application.Encryption
{
	public interface IData
	{
		List<DigitalData> GetSignedData(X509Certificate2 useCertificate, AppParameters _appParameters);
	}
}
