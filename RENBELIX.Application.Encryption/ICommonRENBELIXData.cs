/*
 * Declares two calls, each taking an X509 certificate and a clsWinRENBELIX object and returning a
 * list of RENBELIXCommonData.
 */
using RENBELIX.Application.Model;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace RENBELIX.Application.Encryption
{
	public interface ICommonRENBELIXData
	{
		List<RENBELIXCommonData> GetCommonSignedData(X509Certificate2 useCertificate, clsWinRENBELIX _clsWinRENBELIX);

		List<RENBELIXCommonData> GetPDFSignedData(X509Certificate2 userCertificate, clsWinRENBELIX _appParameters);
	}
}
