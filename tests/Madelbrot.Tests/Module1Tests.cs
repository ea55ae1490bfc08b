/*
 * Drives Module1 through reflection, setting its private static fields and invoking Main and core2
 * with the console swapped for in-memory readers and writers. One test checks the size, centre and
 * corner of the picture Main draws and the prompt after it; the other checks the colour names
 * core2 records and the characters it prints.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Madelbrot.Tests
{
    /// <summary>
    /// Runs Module1 in this process. Its state is static and it writes to the console, so these
    /// tests stay in one class and never run side by side.
    /// </summary>
    public class Module1Tests
    {
        private static readonly Type Module = Type.GetType("Madelbrot.Module1, Madelbrot", true);

        /// <summary>
        /// Looks up private static fields only; a wrong name gives null, and the SetValue or
        /// GetValue after it throws.
        /// </summary>
        private static FieldInfo Field(string name)
        {
            return Module.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        [Fact]
        public void MainAsksTheResolutionDrawsThePictureAndPromptsAgainAfterAnyOtherKey()
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            // With input redirected, ReadKey returns no key at once, which counts as any other key.
            Console.SetIn(new StringReader("200\n120\n100\n1\n-0.5\n0\nstop\n"));
            Console.SetOut(output);
            Exception ended;
            try
            {
                // Reflection wraps what Main throws in TargetInvocationException; the seventh
                // input, "stop", is read where a number is expected, which ends the run here.
                ended = Assert.Throws<TargetInvocationException>(() => Module.GetMethod("Main").Invoke(null, null));
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            Assert.IsType<InvalidCastException>(ended.InnerException);

            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // IndexOf gives -1 for a missing line, so firstRow is then 0 and the check below
            // fails.
            int firstRow = Array.IndexOf(lines, "Enter y coord for image centre (0 = default)") + 1;
            int status = Array.IndexOf(lines, "Re: -0.5 Im: 0 Zoom: 1");
            Assert.True(firstRow > 0 && status > 0);
            string[] picture = lines.Skip(firstRow).Take(status - firstRow).ToArray();
            // 200 / 4 - 6 columns by 120 / 6 rows.
            Assert.Equal(20, picture.Length);
            Assert.All(picture, row => Assert.Equal(44, row.Length));
            // Row 10, column 22 is the centre cell at -0.5 + 0i, inside the set, while the
            // top-left corner lies outside it.
            Assert.Equal(' ', picture[10][22]);
            Assert.Equal('█', picture[0][0]);
            // Two lines after the Press Z prompt the program asks for the iteration count again.
            Assert.Equal("Enter Number of Interations", lines.Skip(status).SkipWhile(line => !line.StartsWith("Press Z")).ElementAt(2));
        }

        [Fact]
        public void Core2ColoursEachCountByItsShareOfTheMaximumAndRecordsIt()
        {
            // Pairs sit on both sides of each boundary: with a maximum of 100 each count is its
            // own percentage, so 76 is still DarkBlue and 75 already Blue.
            var bands = new[]
            {
                Tuple.Create(100, "Black"), Tuple.Create(80, "DarkBlue"), Tuple.Create(76, "DarkBlue"), Tuple.Create(75, "Blue"),
                Tuple.Create(60, "Blue"), Tuple.Create(50, "Cyan"), Tuple.Create(30, "Cyan"), Tuple.Create(25, "Red"),
                Tuple.Create(20, "Red"), Tuple.Create(15, "Green"), Tuple.Create(12, "Green"), Tuple.Create(10, "Yellow"),
                Tuple.Create(7, "Yellow"), Tuple.Create(5, "White"), Tuple.Create(0, "White"),
            };
            // core2 writes map[ColourX, ColourY] and moves ColourX one to the right, so the
            // fifteen calls fill row 3 from column 0 to 14.
            string[,] map = new string[1001, 1001];
            Field("ColourMap").SetValue(null, map);
            Field("maxIterations").SetValue(null, 100);
            Field("ColourX").SetValue(null, 0);
            Field("ColourY").SetValue(null, 3);
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (var band in bands)
                {
                    // core2 takes no arguments and reads the count from this static field.
                    Field("iteration").SetValue(null, band.Item1);
                    Module.GetMethod("core2").Invoke(null, null);
                }
            }
            finally
            {
                Console.SetOut(oldOut);
            }
            for (int x = 0; x < bands.Length; x++)
            {
                Assert.Equal(bands[x].Item2, map[x, 3]);
            }
            Assert.Equal(bands.Length, Field("ColourX").GetValue(null));
            // Only the points inside the set are written as a space.
            Assert.Equal(" " + new string('█', bands.Length - 1), output.ToString());
        }
    }
}
