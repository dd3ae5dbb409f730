using System.IO;
using System.Threading;
using Xunit;

namespace RENBELIX.Tests
{
    public class CommonTests
    {
        [Fact]
        public void MonthlyAccountSignedByLaunchUrlIsVerifiedAndThePortalsTextShown()
        {
            string results = UtilityRun.PortalResults("monthly");
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, Portal.Portal.LaunchUrl("monthly")))
            {
                Assert.True(run.Window.WaitForWindow());
                // The amount must appear in one of the controls on tabPage3 before signing, which
                // proves the request's details were loaded into the window.
                Assert.Contains("2233334.50", run.Window.Texts("tabPage3"));
                run.Window.Click("btnAction");

                Assert.Contains(" 1~Verified: Monthly Account Consolidation MAC_PAO-CENTRAL_2024-06.xml token signature verified (Officer One, serial 5A1E0001)", File.ReadAllText(results));
                Assert.Contains(run.Window.Messages, m => m.StartsWith("Verified: Monthly Account Consolidation"));
            }
        }

        [Fact]
        public void MonthlyAccountSentToTheLocalListenerIsSignedAndVerified()
        {
            string results = UtilityRun.PortalResults("monthly");
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1))
            {
                Assert.True(run.Window.WaitForWindow());
                // Send returns the listener's answer beginning with its status code, so "200"
                // means the request was accepted.
                Assert.StartsWith("200", Portal.Portal.Send("monthly"));
                // The request reaches the window asynchronously, so the test polls for up to 30000
                // ms until btnAction becomes visible; SpinUntil returns false on timeout, and the
                // click would then act on a hidden button.
                Assert.True(SpinWait.SpinUntil(() => run.Window.Visible("btnAction"), 30000));
                run.Window.Click("btnAction");

                Assert.Contains(" 1~Verified: ", File.ReadAllText(results));
            }
        }

        // commonscan: a scanned annexure makes the PDF's base64 longer than the serializer's default limit.
        [Theory]
        [InlineData("commonpdf", "3/3")]
        [InlineData("commonscan", "4/4")]
        public void PdfRequestIsSignedAndVerified(string job, string page)
        {
            string results = UtilityRun.PortalResults(job);
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, Portal.Portal.LaunchUrl(job)))
            {
                Assert.True(run.Window.WaitForWindow());
                run.Window.Click("btnAction");

                // The page text ("3/3" or "4/4") comes from the theory data, so one assertion
                // covers both jobs.
                Assert.Contains(" Verified: Sanction Order Approval SO_2024-25-0144.pdf PDF signature Signature1 on page " + page + " verified (Officer One, serial 5A1E0001); Sanction Order Approval SO_2024-25-0144.pdf: RSA signature of its SHA-512 hash verified", File.ReadAllText(results));
                Assert.Contains(run.Window.Messages, m => m.StartsWith("Verified: Sanction Order Approval"));
            }
        }

        // A request the portal no longer serves: the message, then the utility ends.
        [Fact]
        public void WithdrawnRequestShowsTheMessageAndEnds()
        {
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, Portal.Portal.LaunchUrl("commongone")))
            {
                // WaitForMessage returns null after its default 60 s; HasEnded waits up to 30 s
                // for the thread that runs Program.Main to finish.
                Assert.NotNull(run.Window.WaitForMessage("Server not responding. Please try after some time."));
                Assert.True(run.Window.HasEnded(30));
            }
        }

        /// <summary>
        /// Row one expects a version rejection with officer 1's token. Row two uses officer 2's
        /// token, whose serial 5A1E0002 differs from the enrolled 5A1E0001.
        /// </summary>
        [Theory]
        [InlineData("commonver", false, "the utility is not valid please download the latest utility!")]
        [InlineData("monthly", true, "(5A1E0002) and enrolled serial number(5A1E0001) Is Mismatch")]
        public void SigningDoesNotStartForAnotherUtilityVersionOrAnotherToken(string job, bool secondToken, string message)
        {
            string results = UtilityRun.PortalResults(job);
            using (UtilityRun run = new UtilityRun(secondToken ? UtilityRun.Token2 : UtilityRun.Token1, Portal.Portal.LaunchUrl(job)))
            {
                Assert.True(run.Window.WaitForWindow());
                run.Window.Click("btnAction");

                // Only 5 s are allowed here; WaitForMessage returns null when no matching message
                // appears, which fails the assertion.
                Assert.NotNull(run.Window.WaitForMessage(message, 5));
                // PortalResults deleted the folder beforehand, so a missing results file means the
                // portal recorded no signed submission.
                Assert.False(File.Exists(results));
            }
        }
    }
}
