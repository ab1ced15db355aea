using System;
using System.Collections.Generic;
using System.IO;
using ValraRio;
using Xunit;

namespace BrideLia.Tests
{
    public class RuleTests
    {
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

        [Fact]
        public void ReadIni_KeepsDefaultsForValuesOutOfRange()
        {
            SettingData setting = ReadIni("<GuideMode>2</GuideMode><GExtendedMode>-1</GExtendedMode>"
                + "<MaxResults>31</MaxResults><NumberOfRetry>-1</NumberOfRetry><SleepTime>-5</SleepTime>");

            Assert.Equal("0", setting.GuideMode);
            Assert.Equal("1", setting.GExtendedMode);
            Assert.Equal("2", setting.MaxResults);
            Assert.Equal("2", setting.NumberOfRetry);
            Assert.Equal("1000", setting.SleepTime);
            Assert.Equal("2", ReadIni("<MaxResults>0</MaxResults>").MaxResults);
        }

        [Fact]
        public void ReadIni_TakesValuesAtTheEdgesOfTheirRange()
        {
            SettingData setting = ReadIni("<GuideMode>1</GuideMode><GExtendedMode>0</GExtendedMode>"
                + "<MaxResults>30</MaxResults><NumberOfRetry>0</NumberOfRetry><SleepTime>0</SleepTime>");

            Assert.Equal("1", setting.GuideMode);
            Assert.Equal("0", setting.GExtendedMode);
            Assert.Equal("30", setting.MaxResults);
            Assert.Equal("0", setting.NumberOfRetry);
            Assert.Equal("0", setting.SleepTime);
            Assert.Equal("1", ReadIni("<MaxResults>1</MaxResults>").MaxResults);
        }

        [Fact]
        public void ReadIni_NonNumericValueThrows()
        {
            Assert.Throws<FormatException>(() => ReadIni("<SleepTime>on</SleepTime>"));
        }

        [Fact]
        public void Insert_SameUserTwiceKeepsOneEntryInPlace()
        {
            if (Directory.Exists(JobTests.DataDir))
            {
                Directory.Delete(JobTests.DataDir, true);
            }
            Directory.CreateDirectory(JobTests.DataDir);
            PsDataManager manager = new PsDataManager();
            var list = new List<string>();
            Assert.Equal(0, manager.Ps_Sample_Apl_CS_GetAllUserId(ref list));

            manager.Ps_Sample_Apl_CS_Insert("alice", "first.dat");
            manager.Ps_Sample_Apl_CS_Insert("bob", "bob.dat");
            manager.Ps_Sample_Apl_CS_Insert("alice", "second.dat");

            Assert.Equal(2, manager.Ps_Sample_Apl_CS_GetAllUserId(ref list));
            Assert.Equal(new[] { "alice", "bob" }, list);
        }
    }
}
