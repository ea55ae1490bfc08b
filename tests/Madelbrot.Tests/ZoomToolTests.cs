/*
 * Runs the built program under mono in a private tmux server, answers its startup prompts, moves
 * the cursor with keys, zooms on a cell and presses z twice. Tmux wraps each tmux call, WaitFor
 * polls capture-pane until a screen condition holds, and Cursor reads the terminal cursor
 * position.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.VisualBasic.CompilerServices;
using Xunit;

namespace Madelbrot.Tests
{
    /// <summary>
    /// The zoom tool reads single keys, so the built program runs under mono in a terminal of its
    /// own: a detached tmux session on a private server, driven with send-keys and read back with
    /// capture-pane.
    /// </summary>
    public class ZoomToolTests
    {
        /// <summary>
        /// Matches the SGR codes for magenta and bright magenta foreground, which appear only in
        /// captures taken with -e.
        /// </summary>
        private static readonly Regex Magenta = new Regex("\u001b\\[[39]5m");

        /// <summary>
        /// The process id keeps this socket apart from other tmux servers, so kill-server at the
        /// end stops only this one.
        /// </summary>
        private readonly string server = "madelbrot-test-" + Process.GetCurrentProcess().Id;

        private string Tmux(params string[] args)
        {
            // Each argument is quoted so one with spaces, such as the mono command, stays whole.
            ProcessStartInfo info = new ProcessStartInfo("tmux", "-L " + server + " " + string.Join(" ", args.Select(arg => "\"" + arg + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process tmux = Process.Start(info))
            {
                string output = tmux.StandardOutput.ReadToEnd();
                tmux.WaitForExit();
                return output;
            }
        }

        private string[] WaitFor(Func<string[], bool> done, bool colours = false)
        {
            string[] screen = null;
            // 300 tries 100 ms apart allow about thirty seconds; the last capture becomes the
            // timeout message.
            for (int tries = 0; tries < 300; tries++)
            {
                screen = Tmux("capture-pane", "-p", colours ? "-e" : "-J", "-t", "zoom").Split('\n');
                if (done(screen))
                {
                    return screen;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException(string.Join("\n", screen));
        }

        private string Cursor()
        {
            return Tmux("display-message", "-p", "-t", "zoom", "#{cursor_x},#{cursor_y}").Trim();
        }

        private void Answer(string prompt, string answer)
        {
            WaitFor(screen => screen.Any(line => line.Contains(prompt)));
            // -l sends the text literally and -- stops "-0.5" being read as an option; Enter then
            // goes as a key name.
            Tmux("send-keys", "-t", "zoom", "-l", "--", answer);
            Tmux("send-keys", "-t", "zoom", "Enter");
        }

        [Fact]
        public void SpaceZoomsOnTheCursorCellAndZLeavesTheViewAsItWas()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Madelbrot.exe");
            Tmux("new-session", "-d", "-s", "zoom", "-x", "200", "-y", "60", "-e", "LANG=C.UTF-8", "mono '" + exe + "'");
            try
            {
                // 200 and 120 give a picture of 44 columns by 20 rows, with the cursor at (22, 10).
                Answer("horizontal resolution", "200");
                Answer("vertial resolution", "120");
                Answer("Number of Interations", "100");
                Answer("Zoom Level", "1");
                Answer("x coord", "-0.5");
                Answer("y coord", "0");
                WaitFor(screen => screen.Any(line => line.StartsWith("Press Z")));
                Tmux("send-keys", "-t", "zoom", "z", "a", "w");
                // The cursor ends on row 9; the cells it left on row 10 get their own colour back.
                string[] coloured = WaitFor(screen => Magenta.IsMatch(screen[9]), true);
                Assert.DoesNotMatch(Magenta, coloured[10]);

                // Held keys stop the cursor at the picture's edges; the terminal cursor sits just
                // after the block it draws.
                Tmux("send-keys", "-t", "zoom", "-l", new string('a', 25) + new string('w', 15));
                WaitFor(screen => Cursor() == "1,0");
                Tmux("send-keys", "-t", "zoom", "-l", new string('d', 50) + new string('s', 30));
                WaitFor(screen => Cursor() == "44,19");
                Tmux("send-keys", "-t", "zoom", "-l", new string('a', 22) + new string('w', 10));
                WaitFor(screen => Cursor() == "22,9");

                Tmux("send-keys", "-t", "zoom", "Space");
                Answer("zoom multiplier", "2");
                Answer("number of iterations", "50");
                // Cell (21, 9) maps to real -0.5 + (21 - 22) * 2/44 and imaginary -(9 - 10) * 2/20
                // = 0.1, formatted with the VB runtime conversion.
                string centre = "Re: " + Conversions.ToString(-0.5 + (21 - 44 / 2.0) * (2.0 / 1 / 44)) + " Im: " + Conversions.ToString(-((9 - 20 / 2.0) * (2.0 / 1 / 20))) + " Zoom: 2";
                string[] zoomed = WaitFor(screen => screen.Any(line => line.StartsWith("Press Z")) && screen.Contains(centre));
                // The status line sits on row 20, just under the 20 picture rows.
                Assert.Equal(centre, zoomed[20]);
                // The redraw asks for neither resolution nor centre, and no earlier prompt is left
                // on screen.
                Assert.DoesNotContain(zoomed, line => line.Contains("enter") || line.Contains("Enter"));

                Tmux("send-keys", "-t", "zoom", "z");
                // The first z shows a line holding just "z"; the second z is sent only once that
                // line is on screen.
                WaitFor(screen => screen.Contains("z"));
                Tmux("send-keys", "-t", "zoom", "z");
                string[] after = WaitFor(screen => screen.Any(line => line.StartsWith("Press Z")) && !screen.Contains("z"));
                // Rows 0 to 20, the picture and status line, must match the zoomed view.
                Assert.Equal(zoomed.Take(21), after.Take(21));
            }
            finally
            {
                Tmux("kill-server");
            }
        }
    }
}
