/*
 * Runs the demo once against a temporary device file and shares the captured output among the
 * facts that read Out or Demo, while the two failure facts launch their own runs. FindStubDir
 * fixes the library folder when the type loads. The lazy Demo writes the Device text to a file,
 * calls RunDemo and deletes the file. Each fact then matches exact lines, often through After,
 * which returns the lines that follow a header.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DAQDemo.Tests
{
    /// <summary>
    /// Runs the built demo as a user does (dotnet DAQDemo.dll, standard input empty) against the
    /// driver stand-in in stubs/daq, and checks what it prints.
    /// </summary>
    public class DemoTests {
        private const string Prompt = "Please enter any key to exit.";

        // Calibration for channels 1 and 8 in mode 2; channel 6 only in mode 1, so it stays raw.
        private const string Device =
            "calib 2 7 2 0.5\n" +
            "calib 2 0 3 -1\n" +
            "calib 1 5 10 10\n" +
            "adc 7 1.25 2.5 -0.75\n" +
            "adc 5 4\n" +
            "adc 3 9\n" +
            "dgt 9 7\n" +
            "dgt 0 1\n" +
            "dgt 2 0\n" +
            "cnt 0 17\n" +
            "cnt 1 42\n";

        /// <summary>
        /// Set during type initialization, so if no folder is found every fact fails with a type
        /// initializer error instead of a per-test message.
        /// </summary>
        private static readonly string StubDir = FindStubDir();

        /// <summary>
        /// Lazy runs the process at most once for all facts that share it. With the default
        /// thread-safety mode a thrown exception is cached and rethrown to every later reader.
        /// </summary>
        private static readonly Lazy<(string[] Out, string[] Err)> Demo = new(() => {
            string device = Path.GetTempFileName();
            File.WriteAllText(device, Device);
            try {
                return RunDemo(device, StubDir);
            } finally {
                // The finally deletes the temporary file even when RunDemo throws or an assertion
                // inside it fails.
                File.Delete(device);
            }
        });

        private static string FindStubDir() {
            // Walks from the test output folder up to the file system root and takes the nearest
            // ancestor that holds stubs/daq.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
                string stubs = Path.Combine(dir.FullName, "stubs", "daq");
                if (Directory.Exists(stubs)) {
                    return stubs;
                }
            }
            throw new DirectoryNotFoundException("stubs/daq");
        }

        private static (string[] Out, string[] Err) RunDemo(string device, string libraryPath) {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "DAQDemo.dll")) {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Invariant globalization makes numbers print culture-independently, so the exact
            // matches on "0.5" and "-1" hold on any machine.
            start.Environment["DOTNET_SYSTEM_GLOBALIZATION_INVARIANT"] = "1";
            // A null device leaves DAQ_DEVICE unset rather than inheriting a value from the
            // runner. An empty library path means the driver cannot be found.
            start.Environment["LD_LIBRARY_PATH"] = libraryPath;
            start.Environment.Remove("DAQ_DEVICE");
            if (device != null) {
                start.Environment["DAQ_DEVICE"] = device;
            }
            using var process = Process.Start(start)!;
            // Closing input at once gives the demo the empty standard input the summary describes.
            process.StandardInput.Close();
            // Standard error is drained asynchronously while standard output is read to its end,
            // so neither pipe can fill and block the child.
            var err = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            // Fails the test if the process is still running after 60 seconds.
            Assert.True(process.WaitForExit(60000));
            // Output keeps empty entries so indexes match printed lines. The last element is
            // whatever follows the final newline. Error lines drop empties, so a trailing newline
            // adds nothing.
            return (output.Split('\n'), err.Result.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        private static string[] Out => Demo.Value.Out;

        private static string[] After(string header, int count) {
            // Only the first exact match counts. If fewer than count lines follow, the shorter
            // array makes the caller's Assert.Equal fail.
            int at = Array.IndexOf(Out, header);
            Assert.True(at >= 0, header);
            return Out.Skip(at + 1).Take(count).ToArray();
        }

        [Fact]
        public void ConnectsFirstAndDisconnectsLast() {
            Assert.Equal("DAQ_Open succeeded, now device is connected.", Out[0]);
            // The Prompt must be the last element, so it is printed without a trailing newline.
            Assert.Equal(new[] { "DAQ_Close succeeded, now device is disconnected.", Prompt }, Out[^2..]);
        }

        [Fact]
        public void CalibratedChannelsPrintTheirPairAndOthersFailOnTheirOwnLine() {
            Assert.Contains("DAQ_ReadCalibrator succeeded, ADC channel 1, gain: 3, offset: -1", Out);
            Assert.Contains("DAQ_ReadCalibrator succeeded, ADC channel 8, gain: 2, offset: 0.5", Out);
            Assert.Equal(12, Out.Count(line => line == "DAQ_ReadCalibrator failed."));
            Assert.Contains("voltage of ADC channel 6 is 4 volts.", Out);
        }

        [Fact]
        public void ConfiguresAdcAndReadsChannel8Calibrated() {
            Assert.Contains("DAQ_SetADCConf succeeded, now ADC channel 6 is on and its range is -10~+10V.", Out);
            Assert.Contains("DAQ_SetADCConf succeeded, now ADC channel 8 is on and its range is -10~+10V.", Out);
            Assert.Contains("DAQ_SetADCRate succeeded, now ADC sampling rate is 100 Hz.", Out);
            // 3 is channel 8's first raw reading, 1.25, times gain 2 plus offset 0.5.
            Assert.Contains("DAQ_ReadADC succeeded, voltage of ADC channel 8 is 3 Volts.", Out);
        }

        [Fact]
        public void ReadsDigitalInputsOneAndAll() {
            Assert.Contains("DAQ_ReadDgt success, status of digit input channel 1 is high.", Out);
            // The trailing spaces are part of the exact match. Channels 10, 1 and 3 come from the
            // dgt lines for 9, 0 and 2.
            Assert.Equal(new[] {
                "status of digit input channel 10 is high ",
                "status of digit input channel 1 is high ",
                "status of digit input channel 3 is low ",
            }, After("DAQ_ReadDgts succeeded.", 3));
        }

        [Fact]
        public void ReadsBothCountersOneAndAll() {
            Assert.Contains("DAQ_SetCnterConf succeeded, now counter 1 is on.", Out);
            Assert.Contains("DAQ_SetCnterConf succeeded, now counter 2 is on.", Out);
            Assert.Contains("DAQ_ReadCnter succeeded, counter 1 counted 17 failing edges.", Out);
            Assert.Equal(new[] {
                "number of failing edges counted by counter 1 is 17.",
                "number of failing edges counted by counter 2 is 42.",
            }, After("DAQ_ReadCnters succeeded.", 2));
        }

        [Fact]
        public void ReadAllAndReadAdcsListOnlySwitchedOnChannelsCalibrated() {
            Assert.Equal(new[] {
                "voltage of ADC channel 6 is 4 volts.",
                "voltage of ADC channel 8 is 3 volts.",
                "status of digit input channel 10 is high.",
                "status of digit input channel 1 is high.",
                "status of digit input channel 3 is low.",
                "number of failing edges counted by counter 1 is 17.",
                "number of failing edges counted by counter 2 is 42.",
                "DAQ_ReadADCs succeeded.",
                "voltage of ADC channel 6 is 4 volts.",
                "voltage of ADC channel 8 is 3 volts.",
                "DAQ_WriteDACVolt succeeded, DAC channel 1 outputs max voltage",
            }, After("DAQ_ReadAll succeeded.", 11));
        }

        [Fact]
        public void OutputsReachTheDeviceAndAreReported() {
            // The device side reports zero-based channels, so DAC channel 0 here is the one stdout
            // calls channel 1.
            Assert.Equal(new[] {
                "DAQ_WriteDACVolt: channel 0, value 65535",
                "DAQ_WriteDACWave: channel 1, interval 1000, wave 4",
                "DAQ_WriteDgtStatus: channel 1, status 0",
                "DAQ_WriteDgtPWM: channel 0, interval 1, duty ratio 50",
            }, Demo.Value.Err);
            Assert.Equal(new[] {
                "DAQ_WriteDACWave succeeded, DAC channel 2 outputs sine waveform, period 1000 micro second(s).",
                "DAQ_WriteDgtStatus succeeded, digit output channel 2 is low.",
                "DAQ_WriteDgtPWM succeeded, digit output channel 1 PWM waveform, period 1 micro second(s), duty ratio 50%.",
            }, After("DAQ_WriteDACVolt succeeded, DAC channel 1 outputs max voltage", 3));
        }

        [Fact]
        public void BlockReadGives1000CalibratedPointsInTheFilesOrder() {
            // Channel 8's readings 1.25, 2.5 and -0.75 give 3, 5.5 and -1 after calibration. They
            // repeat by i % 3, so point 999 is "3".
            string[] expected = { "3", "5.5", "-1" };
            Assert.Equal(
                Enumerable.Range(0, 1000).Select(i => $"arrBlockVolts[{i}]: {expected[i % 3]}"),
                After("DAQ_ReadADCEx succeeded, 1000 data points read from ADC channel 8 with sampling interval 1000 micro seconds.", 1000));
        }

        [Fact]
        public void WithoutDeviceOpenFailsAndTheDemoEnds() {
            // With no device the whole output is exactly two lines, the failure and the prompt.
            Assert.Equal(new[] { "DAQ_Open failed.", Prompt }, RunDemo(null, StubDir).Out);
        }

        [Fact]
        public void WithoutDriverTheLoadFailureIsReported() {
            string[] output = RunDemo(null, "").Out;
            // The load failure text comes from the runtime's native library loader when
            // DAQDriver.dll is not on the empty search path.
            Assert.StartsWith("Unable to load shared library 'DAQDriver.dll'", output[0]);
            Assert.Equal(Prompt, output[^1]);
        }
    }
}
