/*
 * Checks three behaviours of SmartVideoPauseService. Pausing and playing with no matching player
 * both return false yet still move GlobalVar.HPDServiceStatus. A running process whose name is not
 * on the special list shows up among the matched background video processes. A pause record
 * written through the service's non-public registry methods reads back with its flag and a fresh
 * timestamp.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using PelviDex;
using PelviDex.Models;
using PelviDex.SmartVideoPause;
using Xunit;

namespace SmartEngine.Tests
{
    public class PelviDexTests
    {
        [Fact]
        public void PauseAndPlayWithNoPlayerRunningReportFalse()
        {
            var service = new SmartVideoPauseService();

            // The two calls run in this order because each assert reads the status the preceding
            // call left: LeaveDetect after the pause, then PresentDetect after the play.
            Assert.False(service.SetAllMatchedVideoPause());
            Assert.Equal(HPDServiceStatusType.LeaveDetect, GlobalVar.HPDServiceStatus);
            Assert.False(service.SetAllMatchedVideoPlay());
            Assert.Equal(HPDServiceStatusType.PresentDetect, GlobalVar.HPDServiceStatus);
        }

        [Fact]
        public void RunningPlayerThatIsNotSpecialIsMatched()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A copy of /bin/sleep named "realplay" gives a process with a chosen name without
            // needing a real player; WaitForExit makes sure chmod has set the execute bit before
            // the copy is started.
            string player = Path.Combine(dir, "realplay");
            File.Copy("/bin/sleep", player);
            Process.Start("chmod", "+x " + player).WaitForExit();
            // The argument 30 keeps the process alive long enough for the lookup; the finally
            // kills it and removes the folder even when the assert fails.
            using (Process process = Process.Start(player, "30"))
            {
                try
                {
                    var matched = new SmartVideoPauseService().GetMatchedBackgroundVideoProcessList();

                    // Matching on the process id as well as the name means an unrelated process
                    // that happens to be called realplay cannot satisfy the assert.
                    Assert.Contains(matched, c => c.ProcessName == "realplay" && c.Process.Id == process.Id);
                }
                finally
                {
                    process.Kill();
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void PauseRecordRoundTripsThroughTheRegistry()
        {
            var service = new SmartVideoPauseService();
            var type = typeof(SmartVideoPauseService);
            // Both record methods are non-public instance methods, so they are reached by
            // reflection; false is the value expected back in IsLastSetSuccessed.
            type.GetMethod("WriteRegVideoPauseStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { false });

            var record = (VideoOptionStatus)type.GetMethod("GetRegVideoPauseStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);

            Assert.False(record.IsLastSetSuccessed);
            // LastPauseTime is stored as text, so it must parse with DateTime.TryParse and lie
            // between 0 and 60 seconds before now; a time in the future also fails.
            Assert.True(DateTime.TryParse(record.LastPauseTime, out DateTime paused));
            Assert.InRange((DateTime.Now - paused).TotalSeconds, 0, 60);
        }
    }
}
