/*
 * Tests how settings are read from an XML body and how user entries are inserted. The helper
 * writes the body to a temporary file, runs the reader, and returns the settings object that the
 * reader leaves in the static g_clSetting field. The last test shares its data directory with
 * JobTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValraRio;
using Xunit;

namespace BrideLia.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Wraps the body in a SettingData root element. The finally block deletes the temporary
        /// file even when reading throws.
        /// </summary>
        private static SettingData ReadIni(string body)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<SettingData>" + body + "</SettingData>");
            try
            {
                new PsFileAccessor().Ps_Sample_Apl_CS_ReadIni(path);
                return PsFileAccessor.g_clSetting;
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The first row shows the defaults: 0, 1, 2, 2 and 1000. For example, MaxResults 31 is
        /// rejected and keeps 2, while 30 and 1 are taken.
        /// </summary>
        [Theory]
        // Out of range: each value keeps its default.
        [InlineData("2", "-1", "31", "-1", "-5", "0", "1", "2", "2", "1000")]
        [InlineData("-1", "2", "0", "-1", "-1", "0", "1", "2", "2", "1000")]
        // At the edges of the range: each value is taken.
        [InlineData("1", "0", "30", "0", "0", "1", "0", "30", "0", "0")]
        [InlineData("0", "1", "1", "9", "5", "0", "1", "1", "9", "5")]
        public void ReadIni_TakesOnlyValuesInRange(string guideMode, string extendedMode, string maxResults,
            string numberOfRetry, string sleepTime, string expGuideMode, string expExtendedMode,
            string expMaxResults, string expNumberOfRetry, string expSleepTime)
        {
            SettingData setting = ReadIni(string.Format("<GuideMode>{0}</GuideMode><GExtendedMode>{1}</GExtendedMode>"
                + "<MaxResults>{2}</MaxResults><NumberOfRetry>{3}</NumberOfRetry><SleepTime>{4}</SleepTime>",
                guideMode, extendedMode, maxResults, numberOfRetry, sleepTime));

            Assert.Equal(new[] { expGuideMode, expExtendedMode, expMaxResults, expNumberOfRetry, expSleepTime },
                new[] { setting.GuideMode, setting.GExtendedMode, setting.MaxResults, setting.NumberOfRetry, setting.SleepTime });
        }

        [Fact]
        public void ReadIni_NonNumericValueKeepsDefaultAndReadsTheRest()
        {
            // "on" is not a number, so GuideMode keeps its default of 0. SleepTime 0 is still
            // read, so one bad value does not stop the rest from loading.
            SettingData setting = ReadIni("<GuideMode>on</GuideMode><SleepTime>0</SleepTime>");

            Assert.Equal(new[] { "0", "0" }, new[] { setting.GuideMode, setting.SleepTime });
        }

        [Fact]
        public void Insert_SameUserTwiceKeepsOneEntryInPlace()
        {
            // Recreating an empty directory makes the user count start at 0, as the next check
            // requires.
            if (Directory.Exists(JobTests.DataDir))
            {
                Directory.Delete(JobTests.DataDir, true);
            }
            Directory.CreateDirectory(JobTests.DataDir);
            PsDataManager manager = new PsDataManager();
            var list = new List<string>();
            // The count comes back as the return value, and the list is filled through ref.
            Assert.Equal(0, manager.Ps_Sample_Apl_CS_GetAllUserId(ref list));

            manager.Ps_Sample_Apl_CS_Insert("alice", "first.dat");
            manager.Ps_Sample_Apl_CS_Insert("bob", "bob.dat");
            // After the repeat insert there are still two users, and alice keeps her first
            // position ahead of bob. Which file name is kept is not checked.
            manager.Ps_Sample_Apl_CS_Insert("alice", "second.dat");

            Assert.Equal(2, manager.Ps_Sample_Apl_CS_GetAllUserId(ref list));
            Assert.Equal(new[] { "alice", "bob" }, list);
        }
    }
}
