/*
 * Tests the mcMMC100 controller and its mcMMC101 stages: axis discovery through querySystem,
 * decoding replies into stage values, terminal text, attribute lists, axis lists, configuration
 * files and the command reference. Before a reply is handed over, the helpers name the axis and
 * command it answers with setState, because decoding and painting read that pending state.
 * Discover joins the controller to an mcMMC100Device, whose axes answer queries with the values
 * each test gives them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SELNOVIA.COMM;
using SELNOVIA.Controller.MMC100;
using Xunit;

namespace SELNOVIA.Tests
{
    public class MMC100Tests
    {
        // an mcMMC100 that holds a stage for each axis, out of discovery
        static mcMMC100 Host(params int[] axes)
        {
            mcMMC100 host = new mcMMC100();
            // Builds the stages directly, without querySystem.
            foreach (int axis in axes)
                host.Stages.Add(new mcMMC101(axis, host));
            return host;
        }

        static void Decode(mcMMC100 host, int axis, string cmd, string reply)
        {
            // The false visible flag marks the reply as one to store in the stage, not to show.
            host.setState(axis, cmd, false);
            host.decodeStageResponse(reply);
        }

        static string Paint(mcMMC100 host, int axis, string cmd, string reply)
        {
            // PaintTerminal only produces text for a visible command; with the flag false it
            // returns an empty string.
            host.setState(axis, cmd, true);
            return host.ActiveStage.PaintTerminal(reply);
        }

        // joined as a program joins mcMMC100 to the serial link; the results of querySystem until it returns 10
        static List<int> Discover(mcMMC100 controller, mcMMC100Device port)
        {
            List<int> results = new List<int>();
            controller.Transmit += (msg, visible) =>
            {
                string cmd = msg.TrimStart("0123456789".ToCharArray());
                // The leading digits are the axis and the next three characters the command.
                // setState must run before TransmitCmd, because the device raises its reply inside
                // that call, and decodeStageResponse reads this state.
                controller.setState(Convert.ToInt32(msg.Substring(0, msg.Length - cmd.Length)), cmd.Substring(0, 3), visible);
                port.TransmitCmd(msg);
            };
            // A set command gets no reply, so only queries reach decodeStageResponse.
            port.event_OnMsgReceived += (sender, msg) => controller.decodeStageResponse(msg);
            port.Open("MMC-100", 38400);

            do
                results.Add(controller.querySystem());
            while (results.Last() != 10 && results.Count < 1000);
            return results;
        }

        [Fact]
        public void QuerySystemDiscoversTheAxesOnTheChainAndReadsTheirParameters()
        {
            // Axes 2 and 4 have no entry, so queries sent to them get no answer. A command with no
            // stored value answers "#" alone.
            mcMMC100Device port = new mcMMC100Device(1, 3);
            port.Axes[1]["VER"] = "Firmware Version 1.2";
            port.Axes[1]["PID"] = "1.5,0.2,0.05";
            port.Axes[1]["DBD"] = "5,0.25";
            port.Axes[1]["POS"] = "1.5,1.25";
            port.Axes[3]["VER"] = "Firmware Version 2.0";
            port.Axes[3]["TLN"] = "-25";
            port.Axes[3]["MPL"] = "1";
            mcMMC100 controller = new mcMMC100(4);

            List<int> results = Discover(controller, port);

            Assert.Equal(10, results.Last());
            Assert.Equal(opStates.ACTIVE, controller.OpMode);
            // Only axes that answered become stages, in axis order.
            Assert.Equal(new[] { 1, 3 }, controller.Stages.Select(s => s.Axis));
            mcMMC101 first = controller.Stages[0], second = controller.Stages[1];
            Assert.Equal("1.2", first.FirmwareVersion);
            Assert.Equal(1.5f, first.PIDkp);
            Assert.Equal(0.05f, first.PIDkd);
            Assert.Equal(0.25f, first.DeadbandTimeout);
            // POS answers with two values, and the second fills PositionEncoder.
            Assert.Equal(1.25, first.PositionEncoder);
            Assert.Equal("2.0", second.FirmwareVersion);
            Assert.Equal(-25f, second.SoftLimitNegative);
            Assert.Equal(1, second.MotorPolarity);
            // Axis 3 was given no PID value, so its gain stays at zero.
            Assert.Equal(0f, second.PIDkp);
        }

        [Fact]
        public void QuerySystemWithNoAxisAnsweringEndsInactive()
        {
            mcMMC100 controller = new mcMMC100(4);

            List<int> results = Discover(controller, new mcMMC100Device());

            // With no axis answering, the only non-zero results are 3 and then 10.
            Assert.Equal(new[] { 3, 10 }, results.Where(r => r != 0));
            Assert.Equal(opStates.INACTIVE, controller.OpMode);
            Assert.Empty(controller.Stages);
        }

        [Fact]
        public void DecodeStageResponseSetsTheValueOfTheActiveAxis()
        {
            mcMMC100 host = Host(1, 2);

            Decode(host, 2, "PID", "#1.5,0.2,0.05");
            Decode(host, 2, "DBD", "#5,0.25");
            Decode(host, 2, "VER", "#Firmware Version 1.2");
            Decode(host, 2, "ACC", "#200");
            // A reply that is not a number does not replace the stored 200.
            Decode(host, 2, "ACC", "#abc");

            mcMMC101 stage = host.Stages[1];
            Assert.Same(stage, host.ActiveStage);
            Assert.Equal(1.5f, stage.PIDkp);
            Assert.Equal(0.2f, stage.PIDki);
            Assert.Equal(0.05f, stage.PIDkd);
            Assert.Equal(5, stage.DeadbandCount);
            Assert.Equal(0.25f, stage.DeadbandTimeout);
            Assert.Equal("1.2", stage.FirmwareVersion);
            Assert.Equal(200f, stage.Acceleration);
            // Replies change only the stage chosen by setState.
            Assert.Equal(0f, host.Stages[0].PIDkp);

            Decode(host, 2, "PID", "#1.5,2,3");
            // A later reply overwrites all three PID values.
            Assert.Equal(2f, stage.PIDki);
            Assert.Equal(3f, stage.PIDkd);
        }

        [Fact]
        public void PaintTerminalShowsEachReplyInWords()
        {
            mcMMC100 host = Host(1);

            Assert.Equal("Axis #1 Version: Firmware Version 1.2", Paint(host, 1, "VER", "#Firmware Version 1.2"));
            Assert.Equal("Axis #1 In Open Loop Mode", Paint(host, 1, "FBK", "#0"));
            Assert.Equal("Axis #1 In Closed Loop Mode", Paint(host, 1, "FBK", "#3"));
            Assert.Equal("Axis #1 Motor current is on", Paint(host, 1, "MOT", "#1"));
            Assert.Equal("Axis #1 Encoder Resolution: 0.1 um", Paint(host, 1, "ENC", "#0.1"));
            Assert.EndsWith(" Ki: 2 Kd: 3", Paint(host, 1, "PID", "#1.5,2,3"));
            // Each reply line gets its own axis prefix and ends with Environment.NewLine.
            Assert.Equal("Axis #1 E1 Overrun" + Environment.NewLine + "Axis #1 E2 Limit" + Environment.NewLine,
                Paint(host, 1, "ERR", "#E1 Overrun\r\n#E2 Limit\r\n"));
            // A command with no text of its own shows the raw reply, and an empty reply shows "Bad
            // Response".
            Assert.Equal("Axis #1 ? Response: #7", Paint(host, 1, "XYZ", "#7"));
            Assert.Equal("Axis #1 ? Bad Response", Paint(host, 1, "MOT", ""));

            host.setState(1, "VER", false);
            Assert.Equal("", host.ActiveStage.PaintTerminal("#Firmware Version 1.2"));
        }

        [Fact]
        public void PaintTerminalShowsTheWholeCalculatedPosition()
        {
            mcMMC100 host = Host(1);

            // Both positions are shown with six decimals and joined by "\n", not by
            // Environment.NewLine.
            Assert.Equal("Axis #1 Calculated Position: 1.234567\nAxis #1 Encoder Position: 1.234600",
                Paint(host, 1, "POS", "#1.234567,1.234600"));
        }

        [Fact]
        public void UpdateAttributesGivesMmUnitsForALinearStageAndDegForARotaryOne()
        {
            mcMMC100 host = Host(1);
            Decode(host, 1, "ACC", "#200");
            Decode(host, 1, "POS", "#1.5,1.25");
            mcMMC101 stage = host.ActiveStage;

            stage.updateAttributes(true);
            // Each call rebuilds the list, so the count stays at 20 instead of growing.
            Assert.Equal(20, stage.DeviceAttributes.Count);
            ucMMCAttribute acc = stage.DeviceAttributes.Single(a => a.Name == "Acceleration");
            Assert.Equal("200 mm/s²", acc.Value);
            Assert.Equal("mm/s²", acc.Units);
            Assert.Equal("1.25 mm", stage.DeviceAttributes.Single(a => a.Name == "Position Encoder").Value);

            // The false flag switches the units from mm to Deg.
            stage.updateAttributes(false);
            Assert.Equal(20, stage.DeviceAttributes.Count);
            Assert.Equal("200 Deg/s²", stage.DeviceAttributes.Single(a => a.Name == "Acceleration").Value);
            Assert.Equal("1.25 Deg", stage.DeviceAttributes.Single(a => a.Name == "Position Encoder").Value);
        }

        [Fact]
        public void AxisListFollowsTheDiscoveredAxesAndTheActiveAxisItsNumber()
        {
            mcMMC100 host = Host(2, 5);
            ObservableCollection<string> hv = new ObservableCollection<string>();

            // While stages exist, poplulateAxis returns true and lists one entry per stage axis.
            Assert.True(host.poplulateAxis(hv, 4));
            Assert.Equal(new[] { "Axis 2", "Axis 5" }, hv);
            // setActiveStage takes an axis number, not an index into Stages.
            host.setActiveStage(5);
            Assert.Equal(5, host.ActiveStage.Axis);
            host.setActiveStage(2);
            Assert.Equal(2, host.ActiveStage.Axis);

            host.ClearStages(hv);
            Assert.Empty(hv);
            Assert.Null(host.ActiveStage);
            // With no stages, it returns false and fills "Axis 1" to "Axis 3" for a count of 4.
            Assert.False(host.poplulateAxis(hv, 4));
            Assert.Equal(new[] { "Axis 1", "Axis 2", "Axis 3" }, hv);
        }

        [Fact]
        public void AxisConfigurationSavedFromOneAxisLoadsOntoAnother()
        {
            string file = Path.GetTempFileName();
            mcMMC100 host = Host(1, 2);
            Decode(host, 1, "PID", "#1.5,0.2,0.05");
            Decode(host, 1, "DBD", "#5,0.25");
            Decode(host, 1, "TLN", "#-25");
            Decode(host, 1, "VEL", "#10");
            // AddressMode is set directly, not through a reply, and must still survive the file
            // round trip.
            host.ActiveStage.AddressMode = 1;

            try
            {
                host.SerializeActiveStageToFile(file);
                // Axis 2 becomes active before loading, so the saved values land on the second
                // stage.
                host.setActiveStage(2);
                host.DeserializeFileToActiveStage(file);
            }
            finally
            {
                // The finally block deletes the temp file even if saving or loading throws.
                File.Delete(file);
            }

            mcMMC101 stage = host.Stages[1];
            Assert.Equal(1.5f, stage.PIDkp);
            Assert.Equal(0.05f, stage.PIDkd);
            Assert.Equal(5, stage.DeadbandCount);
            Assert.Equal(0.25f, stage.DeadbandTimeout);
            Assert.Equal(-25f, stage.SoftLimitNegative);
            Assert.Equal(10f, stage.TravelVelocity);
            Assert.Equal(1, stage.AddressMode);
        }

        [Fact]
        public void CommandReferenceLoadsTheShippedCommandsAndKeepsHistoryWithoutRepeats()
        {
            // commands.xml is read from the test's output directory.
            mcInstruction instruction = new mcInstruction(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "commands.xml"));

            mcCommand pos = instruction.getCommand("POS");
            Assert.Equal("POS - Position", pos.CmdNName);
            Assert.Equal("1POS?", pos.Example);
            // An unknown command gives null.
            Assert.Null(instruction.getCommand("XYZ"));

            instruction.updateHistory("1POS?");
            instruction.updateHistory("1VEL?");
            // A repeated entry is not added again, and the first one keeps its place.
            instruction.updateHistory("1POS?");
            Assert.Equal(new[] { "1POS?", "1VEL?" }, instruction.History);
        }
    }
}
