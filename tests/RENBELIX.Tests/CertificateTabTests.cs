/*
 * Checks the certificate details tab. It starts the utility with officer 1's token and expects the
 * details text box to show the officer certificate's subject, serial, start date, thumbprint and
 * public key, the CA's subject as issuer, the CA's thumbprint and no missing-token message. It
 * then starts the utility with the token image "none" and expects selecting the tab to add exactly
 * one missing-token message and leave the box empty.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace RENBELIX.Tests
{
    using Portal = RENBELIX.Portal.Portal;

    /// <summary>Job 8, the certificate details tab (tabPage1).</summary>
    public class CertificateTabTests
    {
        [Fact]
        public void CertificateTabShowsTheTokenCertificateAndWarnsWithoutTokenTests()
        {
            string launch = Portal.LaunchUrl("batch1");
            // Expected values are read from the certificate files themselves, so the assertions
            // follow whatever the stub certificates hold.
            X509Certificate2 officer = new X509Certificate2(Path.Combine(UtilityRun.Root, "stubs", ".out", "officer1.crt"));
            X509Certificate2 ca = new X509Certificate2(Path.Combine(UtilityRun.Root, "stubs", ".out", "ca.crt"));
            // Dispose closes the window and unloads its AppDomain before the second run, so the
            // second run starts with its own, empty message list.
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, launch))
            {
                Assert.True(run.Window.WaitForWindow());
                run.Window.SelectTab("tabPage1");
                string details = run.Window.Text("txtRENBELIXDetails");
                Assert.Contains("Subject : " + officer.Subject, details);
                Assert.Contains("Issuer : " + ca.Subject, details);
                Assert.Contains("SerialNumber : " + officer.SerialNumber, details);
                // The format uses a 12-hour clock with an AM/PM marker in the current culture: a
                // start at 13:05:00 on 2024-03-01 must appear as "2024-03-01 01:05:00 PM".
                Assert.Contains("From Date : " + officer.NotBefore.ToString("yyyy-MM-dd hh:mm:ss tt"), details);
                Assert.Contains("Thumbprint : " + officer.Thumbprint, details);
                Assert.Contains("Public Key : " + officer.GetPublicKeyString(), details);
                Assert.Contains("Root Certificate Count : 2", details);
                Assert.Contains(ca.Thumbprint, details);
                Assert.DoesNotContain("Invalid/Missing RENBELIX Token.", run.Window.Messages);
            }
            using (UtilityRun run = new UtilityRun("none", launch))
            {
                Assert.True(run.Window.WaitForWindow());
                // The missing-token message may already have appeared at startup, so it is counted
                // first; before + 1 then proves that selecting the tab showed it exactly once
                // more.
                int before = run.Window.Messages.Count(m => m == "Invalid/Missing RENBELIX Token.");
                run.Window.SelectTab("tabPage1");
                Assert.Equal(before + 1, run.Window.Messages.Count(m => m == "Invalid/Missing RENBELIX Token."));
                Assert.Equal(string.Empty, run.Window.Text("txtRENBELIXDetails"));
            }
        }
    }
}
