using System;
using System.Runtime.CompilerServices;
using PluginAPI;
using SmartSenseHsaRpcClient;
using UIZeroTouch.ViewModels;
using Xunit;

namespace SmartEngine.Tests
{
    public class UIZeroTouchTests
    {
        /// <summary>
        /// The view model looks for the client library among the loaded assemblies with GetTypes,
        /// which throws under Mono on the first assembly it meets that uses WPF; loaded with the
        /// tests, before any of those, the client is met first.
        /// </summary>
        [ModuleInitializer]
        internal static void LoadPresenceClientFirst()
        {
            typeof(HumanPresenceDetection).ToString();
        }

        [Fact]
        public void PanelShowsTheSensorSettingsAndSendsWhatTheUserChanges()
        {
            var sensor = new HumanPresenceDetection();
            sensor.SetPresenceLeaveEnabled(false);
            sensor.SetEnabledYogaMode(HumanPresenceDetection.YogaModeType.Normal);

            var panel = ZeroTouchViewModel.Instance;

            Assert.False(panel.PresenceLeaveEnabled);
            Assert.True(panel.IsSupportYogaMode);
            Assert.True(panel.NormalMode);

            panel.NormalMode = false;
            panel.StandMode = true;
            panel.TentMode = true;
            panel.YogaModeChangeCommand.Execute("tent");
            Assert.Equal(HumanPresenceDetection.YogaModeType.Stand | HumanPresenceDetection.YogaModeType.Tent, sensor.GetAllSetting().EnabledYogaMode);

            var service = new AgentModule(PCMMessageModule.PcmMessageModuleService);
            panel.ApproachEnabled = true;
            panel.ApproachEnabledCommand.Execute(null);
            Assert.True(sensor.GetAllSetting().ApproachEnabled);
            Assert.Equal(new[] { "ability_server_rep", "[{\"ability\":1,\"id\":\"F4001\",\"items\":{\"F40011\":2,\"F40012\":1},\"plugin\":\"ZeroTouch\"}]" }, service.Received[0]);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Not in .NET Framework 4.8; the compiler needs it by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
