using System.IO;
using Xunit;

namespace RENBELIX.Tests
{
    using Portal = RENBELIX.Portal.Portal;

    /// <summary>Job 1, batch signing of a payment file, by launch URL and through the local listener (job 7).</summary>
    public class BatchTests
    {
        // batch1: the file comes through GetbytexmlApi (signed destination folder and file set);
        // batch2: through the fixed training GetSignXMLbyte address, a file signed once before;
        // batchsample: the portal names the file as SampleXML "folder/file"; batchnoapi: no GetbytexmlApi, the file comes from InternalApiBaseAdd.
        [Theory]
        [InlineData("batch1", "PB-2024-25-0017", "4", "PAY_PB-2024-25-0017_L1.xml", "(1 signature(s)) signature verified")]
        [InlineData("batchsample", "PB-2024-25-0017", "4", "PAY_PB-2024-25-0017_L1.xml", "(1 signature(s)) signature verified")]
        [InlineData("batchnoapi", "PB-2024-25-0017", "4", "PAY_PB-2024-25-0017_L1.xml", "(1 signature(s)) signature verified")]
        [InlineData("batch2", "PB-2024-25-0021", "3", "signed-PAY_PB-2024-25-0021.xml", "(2 signature(s)) signature verified")]
        public void BatchByLaunchUrlIsSignedAndVerifiedAtThePortalTests(string job, string batchNo, string bills, string signedFile, string found)
        {
            string results = UtilityRun.PortalResults(job);
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, Portal.LaunchUrl(job)))
            {
                Assert.True(run.Window.WaitForWindow());
                Assert.Equal(batchNo, run.Window.Text("txtBatchNo"));
                Assert.Equal(bills, run.Window.Text("txtNumberbills"));
                SignAndCheck(run, results, signedFile, found);
            }
        }

        [Fact]
        public void BatchSentToTheLocalListenerIsSignedAndVerifiedAtThePortalTests()
        {
            string results = UtilityRun.PortalResults("batch1");
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1))
            {
                Assert.True(run.Window.WaitForWindow());
                Assert.StartsWith("200", Portal.Send("batch1"));
                Assert.Equal("PB-2024-25-0017", run.Window.Text("txtBatchNo"));
                Assert.Equal("4", run.Window.Text("txtNumberbills"));
                Assert.Equal("599630.50", run.Window.Text("txtTotalNetAmnt"));
                SignAndCheck(run, results, "PAY_PB-2024-25-0017_L1.xml", "(1 signature(s)) signature verified");
            }
        }

        // A withdrawn batch sent after another: the earlier batch is not shown again as if it were the new one.
        [Fact]
        public void WithdrawnBatchSentAfterAnotherIsRefusedTests()
        {
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1))
            {
                Assert.True(run.Window.WaitForWindow());
                Assert.StartsWith("200", Portal.Send("batch1"));
                Assert.Equal("PB-2024-25-0017", run.Window.Text("txtBatchNo"));
                Assert.StartsWith("200", Portal.Send("batchgone"));
                Assert.NotNull(run.Window.WaitForMessage("MIVIVO Session and RequestID is not valid", 10));
            }
        }

        // A payment file that does not parse: the error is shown and no empty submission is posted.
        [Fact]
        public void BrokenPaymentFileIsNotSubmittedTests()
        {
            string results = UtilityRun.PortalResults("batchbroken");
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, Portal.LaunchUrl("batchbroken")))
            {
                Assert.True(run.Window.WaitForWindow());
                run.Window.Click("btnDigitalSign");
                Assert.NotNull(run.Window.WaitForMessage("Error :"));
                Assert.Null(run.Window.WaitForMessage("Response Message :", 5));
                Assert.False(File.Exists(results));
            }
        }

        // The second officer's token, the file changed after the portal hashed it (either branch),
        // an empty owner name: the message is shown and nothing reaches the portal.
        [Theory]
        [InlineData("batch1", "token2.pfx", "Inserted digital token device serial number :(5A1E0002) and enrolled serial number(5A1E0001) Is Mismatch,Please connect correct Digital Signature USB Device..!")]
        [InlineData("batchmod", "token.pfx", "Payment File Modified. Can Not Apply Digital Signature.")]
        [InlineData("batch2mod", "token.pfx", "File Modified. Can Not Apply Digital Signature.")]
        [InlineData("batchnoowner", "token.pfx", "RENBELIX Owner Name Required.")]
        public void BatchErrorIsShownAndNothingIsPostedTests(string job, string token, string message)
        {
            string results = UtilityRun.PortalResults(job);
            using (UtilityRun run = new UtilityRun(Path.Combine(UtilityRun.Root, "stubs", ".out", token), Portal.LaunchUrl(job)))
            {
                Assert.True(run.Window.WaitForWindow());
                run.Window.Click("btnDigitalSign");
                Assert.Equal(message, run.Window.WaitForMessage(message));
                Assert.False(File.Exists(results));
            }
        }

        private static void SignAndCheck(UtilityRun run, string results, string signedFile, string found)
        {
            Assert.Equal("5A1E0001", run.Window.Text("txtSrNo"));
            run.Window.Click("btnDigitalSign");
            string answer = run.Window.WaitForMessage("Response Message :");
            Assert.Contains("Verified: ", answer);
            Assert.Contains(found, answer);
            Assert.StartsWith("Verified: ", run.Window.Text("lblProcessing2"));
            Assert.Contains("Verified: ", File.ReadAllText(results));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(results), signedFile)));
        }
    }
}
