/*
 * Launches the built program as its own process with a fresh XDG_DATA_HOME, and finds its window
 * with xdotool. It then types keys and checks that Quit on the title menu ends the process within
 * ten seconds. It needs xdotool and a display, and does not use GameFixture.
 */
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
            string data = Path.Combine(Path.GetTempPath(), "aa-quit-" + Guid.NewGuid().ToString("N"));
            start.Environment["XDG_DATA_HOME"] = data;
            using (Process program = Process.Start(start))
            {
                try
                {
                    // search --sync waits until a window of this process exists; when it finds
                    // several, the first line is used.
                    string window = Xdotool("search --sync --pid " + program.Id).Split('\n')[0];
                    Xdotool("windowfocus --sync " + window);
                    // Start until the first load has written the settings, so the title menu is up.
                    for (int i = 0; i < 60 && !File.Exists(Path.Combine(data, "AirportAnarchy", "AirportAnarchyTLR_SAVE", "AA_Settings.xml")); i++)
                    {
                        Xdotool("keydown Return sleep 0.3 keyup Return sleep 0.7");
                    }
                    Xdotool("sleep 1");
                    Xdotool("keydown Up sleep 0.3 keyup Up sleep 0.5");
                    Xdotool("keydown a sleep 0.3 keyup a");
                    Assert.True(program.WaitForExit(10000));
                }
                finally
                {
                    // The program is killed if it is still running, and its data directory is
                    // removed either way.
                    if (!program.HasExited) program.Kill();
                    if (Directory.Exists(data)) Directory.Delete(data, true);
                }
            }
        }

        static string Xdotool(string theArgs)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", theArgs) { RedirectStandardOutput = true }))
            {
                // Standard output is read to the end before waiting, so a full pipe cannot stall
                // xdotool.
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output.Trim();
            }
        }
    }
}
