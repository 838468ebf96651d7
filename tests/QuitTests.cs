using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AirportAnarchy.Tests
{
    public class QuitTests
    {
        /// <summary>
        /// Runs the program itself on this display and plays it with keys (xdotool): Start, then
        /// Quit on the title menu.
        /// </summary>
        [Fact]
        public void QuitClosesTheProgram()
        {
            var start = new ProcessStartInfo("dotnet", "AirportAnarchy.dll") { WorkingDirectory = AppContext.BaseDirectory };
            start.Environment["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "aa-quit-" + Guid.NewGuid().ToString("N"));
            using (Process program = Process.Start(start))
            {
                try
                {
                    string window = Xdotool("search --sync --pid " + program.Id).Split('\n')[0];
                    Xdotool("windowfocus --sync " + window + " sleep 6");
                    Xdotool("keydown Return sleep 0.3 keyup Return sleep 2");
                    Xdotool("keydown Up sleep 0.3 keyup Up sleep 0.5");
                    Xdotool("keydown a sleep 0.3 keyup a");
                    Assert.True(program.WaitForExit(10000));
                }
                finally
                {
                    if (!program.HasExited) program.Kill();
                }
            }
        }

        static string Xdotool(string theArgs)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", theArgs) { RedirectStandardOutput = true }))
            {
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output.Trim();
            }
        }
    }
}
