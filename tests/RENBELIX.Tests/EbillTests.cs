using iTextSharp.text;
using iTextSharp.text.pdf;
using RENBELIX.UI.WinFormsApp;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace RENBELIX.Tests
{
    /// <summary>Jobs 3 and 4: the e-bill, PDF-mode and hash-mode launch URLs against the portal stand-in.</summary>
    public class EbillTests
    {
        private static UtilityRun Launch(string job, string token)
        {
            UtilityRun.PortalResults(job);
            UtilityRun run = new UtilityRun(token, RENBELIX.Portal.Portal.LaunchUrl(job));
            Assert.True(run.Window.WaitForWindow());
            return run;
        }

        private static string Stored(string job, string file)
        {
            string path = Path.Combine(RENBELIX.Portal.Portal.Store, job, file);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        // ebillscan: a scanned annexure makes the signed PDF's base64 longer than the serializer's default limit.
        [Theory]
        [InlineData("ebill", "3/4")]
        [InlineData("ebillscan", "3/5")]
        public void EbillLaunchUrlLeavesAVerifiedSignedPdfTests(string job, string page)
        {
            using (UtilityRun run = Launch(job, UtilityRun.Token1))
            {
                Assert.Equal("SAN-2024-25-118", run.Window.Text("lbl1"));
                run.Window.Click("btnEbillSign");
                string answer = run.Window.WaitForMessage("");
                Assert.StartsWith("Verified: e-bill EB-2024-25-00412 PDF signature Signature1 on page " + page + " verified", answer);
                Assert.Contains(answer, Stored(job, "results.txt"));
            }
        }

        // multiscan: each signed PDF within the serializer's default limit, all three together beyond it.
        [Theory]
        [InlineData("multipdf")]
        [InlineData("multiscan")]
        public void MultiplePdfModeSignsEveryPdfInOnePostTests(string job)
        {
            using (UtilityRun run = Launch(job, UtilityRun.Token1))
            {
                run.Window.Click("btnMultipleEsign");
                string answer = run.Window.WaitForMessage("");
                Assert.StartsWith("Verified: ", answer);
                Assert.Equal(3, answer.Split(';').Count(p => p.Contains("PDF signature") && p.Contains(" verified")));
            }
        }

        // One signature per sanction (131, 132, 140); of 132's two documents the first is signed.
        [Fact]
        public void MultipleHashModeSignsOneDocumentPerSanctionTests()
        {
            using (UtilityRun run = Launch("multihash", UtilityRun.Token1))
            {
                run.Window.Click("btnMultipleEsign");
                string answer = run.Window.WaitForMessage("");
                Assert.StartsWith("Verified: ", answer);
                Assert.Equal(3, answer.Split(';').Count(p => p.Contains("RSA signature of its SHA-512 hash verified")));
                Assert.Contains("SAN-2024-25-132_order.pdf (sanction 132): RSA", answer);
                Assert.Contains("SAN-2024-25-132_beneficiaries.pdf not signed", answer);
            }
        }

        // The second officer's token, the portal's PDF call giving no PDF or an error status: a message, nothing posted.
        [Theory]
        [InlineData("ebill", "token2.pfx", "btnEbillSign", "Inserted digital token device serial number :(")]
        [InlineData("ebillnopdf", "token.pfx", "btnEbillSign", "Server not responding. Please try after some time.")]
        [InlineData("ebillpdf503", "token.pfx", "btnEbillSign", "Server not responding. Please try after some time.")]
        [InlineData("multipdf503", "token.pfx", "btnMultipleEsign", "Server not responding. Please try after some time.")]
        public void EbillErrorShowsItsMessageAndPostsNothingTests(string job, string token, string button, string message)
        {
            using (UtilityRun run = Launch(job, Path.Combine(UtilityRun.Root, "stubs", ".out", token)))
            {
                run.Window.Click(button);
                Assert.NotNull(run.Window.WaitForMessage(message));
                Assert.Null(Stored(job, "received-SaveSignedPDF.json"));
            }
        }

        // Launch data of three parts (an address with no scheme): the utility still opens its window.
        [Fact]
        public void EbillLaunchDataInThreePartsOpensTheWindowTests()
        {
            string launch = "DSCSETUP:launch%5Eportal%5E" + CustomClass.Encrypt("ebill pdf sign") + "%5E" + CustomClass.Encrypt("S3001-8K1B:3001:localhost/RenbelixWinApi/api/Ebill/GetEbillDetails");
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, launch))
            {
                Assert.True(run.Window.WaitForWindow());
            }
        }

        // No page named (PageNo 0): the visible signature goes on the last page, bottom left.
        [Fact]
        public void PdfSignatureWithNoPageNamedGoesOnTheLastPageTests()
        {
            MemoryStream pdf = new MemoryStream();
            Document doc = new Document(PageSize.A4);
            PdfWriter.GetInstance(doc, pdf);
            doc.Open();
            for (int page = 1; page <= 3; page++)
            {
                doc.NewPage();
                doc.Add(new Paragraph("Page " + page));
            }
            doc.Close();
            byte[] signed = CustomClass.GetPDFSignedData(new X509Certificate2(UtilityRun.Token1, "1234"), pdf.ToArray(), "1", 0);
            Assert.Equal(new float[] { 3, 50, 10, 102, 105 }, new PdfReader(signed).AcroFields.GetFieldPositions("Signature1"));
        }
    }
}
