using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValraRio;
using Xunit;

// The jobs share the result file, the database and the palm variable, so no two run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrideLia.Tests
{
    /// <summary>
    /// Runs the real window as Program does, with the sensor stand-in reading the palm file, and
    /// reads what the logon side reads. The C:\ProgramData paths lie below the working folder.
    /// </summary>
    public class JobTests
    {
        internal static readonly string OutputDir = Path.Combine(Environment.CurrentDirectory, "C:", "ProgramData", "CydaLix", "Credential Provider");
        internal static readonly string DataDir = Path.Combine(OutputDir, "Biometric", "PalmSecure", "Data");
        private static readonly string PalmDir = Path.Combine(Path.GetTempPath(), "bridelia-palms");

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with the output tree
        /// removed and an empty data folder; the palm files are kept.
        /// </summary>
        public JobTests()
        {
            if (Directory.Exists(OutputDir))
            {
                Directory.Delete(OutputDir, true);
            }
            Directory.CreateDirectory(DataDir);
            Directory.CreateDirectory(PalmDir);
        }

        private static string Palm(string content)
        {
            string path = Path.Combine(PalmDir, content + ".palm");
            File.WriteAllText(path, content + " palm veins");
            return path;
        }

        /// <summary>
        /// Runs one job to its end; onGuidance sees each guidance text shown.
        /// </summary>
        private static string Run(string palm, string[] args, Action<PsWindowMain, string> onGuidance = null)
        {
            Environment.SetEnvironmentVariable("PALMSECURE_HAND", palm);
            PsWindowMain window = new PsWindowMain(args);
            Control guidance = window.Controls["m_LabelGuidance"];
            if (onGuidance != null)
            {
                // The handler runs on the UI thread, since the label is only written there.
                guidance.TextChanged += (s, e) => onGuidance(window, guidance.Text);
            }
            // A message box that the job shows is closed, as a user presses its OK.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != window).ToList())
                {
                    box.BeginInvoke(new MethodInvoker(box.Close));
                }
            };
            closer.Start();
            // Blocks until the dialog closes, which End does when the job finishes.
            Application.Run(window);
            closer.Dispose();
            return File.ReadAllText(Path.Combine(OutputDir, "safe_space.swi"));
        }

        private static List<string> RegisteredUsers()
        {
            var list = new List<string>();
            new PsDataManager().Ps_Sample_Apl_CS_GetAllUserId(ref list);
            return list;
        }

        [Fact]
        public void Enroll_WritesTemplateAndDatabaseEntry()
        {
            Assert.Equal("SUCCESS", Run(Palm("alice"), new[] { "ENROLL", "alice" }));

            // The template name is sensor type, data type, '_', ID and '.dat', from the static
            // values the run set; sensor type 9 and data type 0 give "90_alice.dat".
            string template = string.Format("{0}{1}_alice.dat", PsDataManager.m_sensorType, PsDataManager.m_dataType);
            Assert.True(File.Exists(Path.Combine(DataDir, template)));
            Assert.Equal(new[] { "alice" }, RegisteredUsers());
        }

        [Fact]
        public void Identify_FindsWhosePalmItIs()
        {
            Run(Palm("alice"), new[] { "ENROLL", "alice" });
            Run(Palm("bob"), new[] { "ENROLL", "bob" });

            Assert.Equal("alice", Run(Palm("alice"), new[] { "IDENTIFY" }));
            Assert.Equal("bob", Run(Palm("bob"), new[] { "IDENTIFY" }));
        }

        [Fact]
        public void Identify_UnknownPalmFailsAfterEveryRetry()
        {
            Run(Palm("alice"), new[] { "ENROLL", "alice" });
            int retries = 0;

            string result = Run(Palm("stranger"), new[] { "IDENTIFY" }, (window, text) =>
            {
                if (text == PsFileAccessor.g_clLang.Guidance.RetryTransaction)
                {
                    retries++;
                }
            });

            Assert.Equal("ERROR", result);
            // One retry guidance is expected for each retry the settings allow.
            Assert.Equal(int.Parse(PsFileAccessor.g_clSetting.NumberOfRetry), retries);
        }

        [Fact]
        public void Identify_TwoCloseCandidatesFail()
        {
            // The same palm enrolled under two names gives two candidates with equal scores.
            Run(Palm("alice"), new[] { "ENROLL", "alice" });
            Run(Palm("alice"), new[] { "ENROLL", "carol" });

            Assert.Equal("ERROR", Run(Palm("alice"), new[] { "IDENTIFY" }));
        }

        [Fact]
        public void Enroll_TemplateThatCannotBeWrittenRecordsError()
        {
            // Without the data folder the template cannot be written, so the job ends with ERROR.
            Directory.Delete(DataDir, true);

            Assert.Equal("ERROR", Run(Palm("alice"), new[] { "ENROLL", "alice" }));
        }

        [Fact]
        public void Identify_MissingTemplateLeavesOthersIdentifiable()
        {
            Run(Palm("alice"), new[] { "ENROLL", "alice" });
            Run(Palm("bob"), new[] { "ENROLL", "bob" });
            // Only the template goes; the database still lists alice.
            File.Delete(Path.Combine(DataDir, string.Format("{0}{1}_alice.dat", PsDataManager.m_sensorType, PsDataManager.m_dataType)));

            Assert.Equal("bob", Run(Palm("bob"), new[] { "IDENTIFY" }));
        }

        [Theory]
        [InlineData("IDENTIFY", null)]
        [InlineData("ENROLL", "dave")]
        public void Cancel_WhileWaitingForPalm_WritesErrorAndCloses(string job, string user)
        {
            string[] args = user == null ? new[] { job } : new[] { job, user };

            string result = Run(Path.Combine(PalmDir, "no-such.palm"), args, (window, text) =>
            {
                if (text == PsFileAccessor.g_clLang.Guidance.NOTIFY_CAP_GUID_NO_HANDS)
                {
                    ((Button)window.Controls["m_ButtonCancel"]).PerformClick();
                }
            });

            Assert.Equal("ERROR", result);
            // Cancelling before any palm was read leaves nothing registered.
            Assert.Empty(RegisteredUsers());
        }

        [Fact]
        public void Cancel_DuringSecondEnrollmentTest_WritesError()
        {
            // The first test verification has matched when the retry guidance shows.
            string result = Run(Palm("erin"), new[] { "ENROLL", "erin" }, (window, text) =>
            {
                if (text == PsFileAccessor.g_clLang.Guidance.RetryTransaction)
                {
                    ((Button)window.Controls["m_ButtonCancel"]).PerformClick();
                }
            });

            Assert.Equal("ERROR", result);
            Assert.Empty(RegisteredUsers());
        }
    }
}
