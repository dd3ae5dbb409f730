/*
 * Drives certificate enrollment. The utility is started with a token, a certificate is picked from
 * comboBox1, purposes are added to the dgPurpose grid, and btnRENBELIXEnroll posts the enrollment,
 * whose answer appears as a message and in the portal's results.txt. The tests cover enrollment by
 * launch URL and by listener, the purpose grid's rules, choosing the second certificate on a
 * two-certificate token, and refusal when the root is not in the portal's list.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace RENBELIX.Tests
{
    /// <summary>
    /// Enrollment of the token certificate (job 2, and job 7's listener form). Only officer 1's
    /// token is enrolled: the portal keeps the enrolled serial the signing jobs are checked against.
    /// </summary>
    public class EnrollmentTests
    {
        /// <summary>
        /// Shared setup: clears the job's portal folder, starts the utility either directly with
        /// the launch URL or bare and then sends the job to the listener, checks that the
        /// certificate list holds the placeholder plus officer 1, and selects officer 1.
        /// </summary>
        private static UtilityRun StartWithCertificateChosen(string job, bool throughListener = false)
        {
            UtilityRun.PortalResults(job);
            UtilityRun run = throughListener ? new UtilityRun(UtilityRun.Token1) : new UtilityRun(UtilityRun.Token1, Portal.Portal.LaunchUrl(job));
            Assert.True(run.Window.WaitForWindow());
            if (throughListener)
                Assert.StartsWith("200", Portal.Portal.Send(job));
            // Item 0 is the placeholder text, so index 1 is the first certificate on the token.
            Assert.Equal(new[] { "Select certificate", "Officer One [ 5A1E0001 ]" }, run.Window.Items("comboBox1"));
            run.Window.Choose("comboBox1", 1);
            return run;
        }

        /// <summary>
        /// Returns null when the portal never wrote results.txt, which the failure tests use to
        /// prove nothing was enrolled.
        /// </summary>
        private static string Results(string job)
        {
            string file = Path.Combine(Portal.Portal.Store, job, "results.txt");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheChosenCertificateIsEnrolledWithTwoPurposesAndThePortalsAnswerIsShown(bool throughListener)
        {
            using (UtilityRun run = StartWithCertificateChosen("enroll", throughListener))
            {
                // Each named text box is read in turn and compared with the expected issuer,
                // serial, holder, unit and organization in the same order.
                string[] shown = new[] { "txtCertificateIssuingCompany", "txtCertificateSerialNumber", "txtCertificateIssuedTo", "txtOwnerOrganizationUnit", "txtOwnerOrganization" }.Select(run.Window.Text).ToArray();
                Assert.Equal(new[] { "RENBELIX Test", "5A1E0001", "Officer One", "Treasury", "RENBELIX Test" }, shown);
                Assert.NotEmpty(run.Window.Text("txtFromDate"));
                Assert.NotEmpty(run.Window.Text("txtToDate"));

                // The first add takes ddlPurpose's initial selection (Payment Batch Signing);
                // index 2 then adds Pension Order Signing, matching the two purposes in the
                // portal's answer.
                run.Window.Click("btnAddPurpose");
                run.Window.Choose("ddlPurpose", 2);
                run.Window.Click("btnAddPurpose");
                run.Window.Click("btnRENBELIXEnroll");

                string answer = run.Window.WaitForMessage("Verified: ");
                Assert.NotNull(answer);
                Assert.Contains("certificate 5A1E0001 (Officer One, issued by RENBELIX Test Root CA) enrolled for ddo.north with purposes Payment Batch Signing, Pension Order Signing", answer);
                // The message shown and the portal's results file must carry the same text.
                Assert.Contains(answer, Results("enroll"));
            }
        }

        [Fact]
        public void EnrollNeedsAPurposeAndTheGridTakesEachPurposeOnceAndDeletesOnAsking()
        {
            using (UtilityRun run = StartWithCertificateChosen("enroll"))
            {
                // With the grid still empty, enrolling is refused and the portal writes nothing.
                run.Window.Click("btnRENBELIXEnroll");
                Assert.NotNull(run.Window.WaitForMessage("Please add at least one purpose."));
                Assert.Null(Results("enroll"));

                run.Window.Click("btnAddPurpose");
                // Adding the same selection twice is rejected, so the grid keeps one row per
                // purpose.
                run.Window.Click("btnAddPurpose");
                Assert.NotNull(run.Window.WaitForMessage("Selected purpose 'Payment Batch Signing'  already added"));
                run.Window.Choose("ddlPurpose", 1);
                run.Window.Click("btnAddPurpose");
                // Column 1 holds the purpose names in the order they were added.
                Assert.Equal(new[] { "Payment Batch Signing", "E-Bill Signing" }, run.Window.Cells("dgPurpose", 1));

                // Column 2, row 0 is the first row's delete cell; the confirm question is answered
                // Yes by the stubbed message box, so the Payment row is removed.
                run.Window.ClickCell("dgPurpose", 2, 0);
                Assert.NotNull(run.Window.WaitForMessage("Do you want to Delete the Record?"));
                Assert.Equal(new[] { "E-Bill Signing" }, run.Window.Cells("dgPurpose", 1));

                // The header click reaches the handler as row -1, and the unchanged grid shows
                // that the handler ignores it.
                run.Window.ClickColumnHeader("dgPurpose", "DgPurpose_CellContentClick", 2);
                Assert.Equal(new[] { "E-Bill Signing" }, run.Window.Cells("dgPurpose", 1));
            }
        }

        // A token holding two certificates, the first one's key in the default container: the chosen certificate's own key signs.
        [Fact]
        public void OnATokenWithTwoCertificatesTheChosenOnesKeySigns()
        {
            UtilityRun.PortalResults("enroll");
            // The token image lists two pfx files joined by the path separator; the certificate
            // list shows them in that order.
            using (UtilityRun run = new UtilityRun(UtilityRun.Token2 + Path.PathSeparator + UtilityRun.Token1, Portal.Portal.LaunchUrl("enroll")))
            {
                Assert.True(run.Window.WaitForWindow());
                Assert.Equal(new[] { "Select certificate", "Officer Two [ 5A1E0002 ]", "Officer One [ 5A1E0001 ]" }, run.Window.Items("comboBox1"));
                // Index 2 is Officer One, the second certificate, so the enrollment must be signed
                // with its own key and not the first certificate's.
                run.Window.Choose("comboBox1", 2);
                run.Window.Click("btnAddPurpose");
                run.Window.Click("btnRENBELIXEnroll");

                // The wait matches on the serial, and the assertion requires that message to be a
                // verified answer.
                Assert.StartsWith("Verified: ", run.Window.WaitForMessage("certificate 5A1E0001"));
                Assert.Contains("certificate 5A1E0001 (Officer One", Results("enroll"));
            }
        }

        [Fact]
        public void ACertificateWhoseRootIsNotInThePortalsRootListIsNotEnrolled()
        {
            using (UtilityRun run = StartWithCertificateChosen("enrollnoroot"))
            {
                run.Window.Click("btnAddPurpose");
                run.Window.Click("btnRENBELIXEnroll");
                // The enrollment stops with this message and, as the null result below shows,
                // nothing reaches the portal.
                Assert.NotNull(run.Window.WaitForMessage("the root certificate is not found"));
                Assert.Null(Results("enrollnoroot"));
            }
        }
    }
}
