/*
 * Renders the Mandelbrot set in the console as one coloured block character per cell, then lets
 * the user move a cursor over the picture to pick a new centre and zoom in. Main asks for the
 * screen size and view settings, runs the escape-time loop for every cell and hands each count to
 * core2, which prints the block and records its colour name in ColourMap. zooming reads ColourMap
 * back through ColourChart to repaint cells the cursor leaves. On selection, zooming rewrites the
 * shared centre, zoom and iteration fields so the next pass of Main's loop redraws without
 * prompting. All state lives in static fields, so each method relies on the others having run in
 * that order.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System;
using System.Threading;

namespace Madelbrot
{
    /// <summary>
    /// Static module holding the whole program; its fields are the state shared by Main, core2,
    /// zooming and ColourChart.
    /// </summary>
    [StandardModule]
    internal sealed class Module1
    {
        /// <summary>
        /// Escape count of the cell just computed; Main writes it and core2 reads it, so core2 must
        /// run before the next cell resets it to zero.
        /// </summary>
        private static int iteration;

        /// <summary>
        /// Iteration cap; a cell that reaches it is treated as inside the set, and core2's colour
        /// bands are fractions of it.
        /// </summary>
        private static int maxIterations;

        /// <summary>
        /// Column in ColourMap where core2 writes next; core2 advances it, and it is reset to 0 at
        /// each row end and each redraw.
        /// </summary>
        private static int ColourX;

        /// <summary>
        /// Row in ColourMap, held as object and incremented with late-bound addition.
        /// </summary>
        private static object ColourY;

        /// <summary>
        /// True after a point was chosen in zooming, which makes Main skip its prompts and reuse
        /// the centre, zoom and iteration cap already set.
        /// </summary>
        private static bool zMode;

        /// <summary>
        /// Colour name of each drawn cell, indexed [column, row]; with its 1001 by 1001 size, a
        /// width or height above 1001 makes the writes go out of range.
        /// </summary>
        private static string[,] ColourMap;

        /// <summary>
        /// Real part of the image centre in the plane.
        /// </summary>
        private static double xCenter;

        /// <summary>
        /// Imaginary part of the centre, stored negated because screen rows grow downward; Main
        /// negates it again when printing. It is entered as a string and becomes a number through
        /// the late-bound multiply by -1.
        /// </summary>
        private static object yCenter;

        /// <summary>
        /// Zoom factor; the visible width and height each span 2 / zoom in the plane.
        /// </summary>
        private static double zoom;

        /// <summary>
        /// Console row where Main writes its prompts: 0 on the first pass, then height + 2, below
        /// the image and the coordinate line.
        /// </summary>
        private static object WritingPos;

        /// <summary>
        /// Sets the foreground colour from the name stored in ColourMap for a cell, so zooming can
        /// repaint that cell after the cursor moves off. Names compare case-sensitively, and a name
        /// matching none leaves the colour unchanged. A "Black" cell gets a black block in place of
        /// the space core2 first wrote.
        /// </summary>
        public static void ColourChart(int MidX, int MidY)
        {
            if (Operators.CompareString(ColourMap[MidX, MidY], "White", false) == 0)
            {
                Console.ForegroundColor = ConsoleColor.White;
            }
            else
            {
                if (Operators.CompareString(ColourMap[MidX, MidY], "Yellow", false) == 0)
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                }
                else
                {
                    if (Operators.CompareString(ColourMap[MidX, MidY], "Green", false) == 0)
                    {
                        Console.ForegroundColor = ConsoleColor.Green;
                    }
                    else
                    {
                        if (Operators.CompareString(ColourMap[MidX, MidY], "Cyan", false) == 0)
                        {
                            Console.ForegroundColor = ConsoleColor.Cyan;
                        }
                        else
                        {
                            if (Operators.CompareString(ColourMap[MidX, MidY], "Red", false) == 0)
                            {
                                Console.ForegroundColor = ConsoleColor.Red;
                            }
                            else
                            {
                                if (Operators.CompareString(ColourMap[MidX, MidY], "Blue", false) == 0)
                                {
                                    Console.ForegroundColor = ConsoleColor.Blue;
                                }
                                else
                                {
                                    if (Operators.CompareString(ColourMap[MidX, MidY], "DarkBlue", false) == 0)
                                    {
                                        Console.ForegroundColor = ConsoleColor.DarkBlue;
                                    }
                                    else
                                    {
                                        if (Operators.CompareString(ColourMap[MidX, MidY], "Black", false) == 0)
                                        {
                                            Console.ForegroundColor = ConsoleColor.Black;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entry point; reads the screen size once, then loops forever: prompt unless zMode is set,
        /// draw, show the coordinates, then either enter zooming or clear zMode.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            ColourMap = new string[1001, 1001];
            WritingPos = 0;
            zMode = false;
            checked
            {
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine("For this programme to work you MUST set the terminal font to a '4x6' raster font, if you can easily read this then your font size is probaly wrong. :)");
                Console.WriteLine();
                Console.WriteLine("Please enter the horizontal resolution of your monitor");
                // Cells per line: with a 4-pixel-wide font this is the resolution / 4, less 6
                // columns, so 1920 gives 1920 / 4 - 6 = 474. Non-numeric input throws in the
                // conversion, and a result beyond int range throws inside this checked block.
                int width = (int)(Conversions.ToLong(Console.ReadLine()) / 4L - 6L);
                Console.WriteLine("Please enter the vertial resolution of your monitor");
                // Rows: 6 pixels per cell, so 1080 gives 180 rows.
                int height = (int)(Conversions.ToLong(Console.ReadLine()) / 6L);
                Console.Clear();
                while (true)
                {
                    // Reset so ColourMap indices follow the cells drawn in this pass.
                    Module1.ColourX = 0;
                    Module1.ColourY = 0;
                    new Thread(new ThreadStart(Module1.core2));
                    new Thread(new ThreadStart(Module1.Main));
                    // Moves to the prompt row and blanks it, wiping the key prompt left by the
                    // previous pass.
                    Console.SetCursorPosition(0, Conversions.ToInteger(Module1.WritingPos));
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("                                                                                                      ");
                    // Skipped after a zooming selection, which has already set the zoom, centre
                    // and iteration cap.
                    if (!Module1.zMode)
                    {
                        Console.WriteLine("Enter Number of Interations");
                        Module1.maxIterations = Conversions.ToInteger(Console.ReadLine());
                        Console.WriteLine("Enter Zoom Level");
                        Module1.zoom = Conversions.ToDouble(Console.ReadLine());
                        Console.WriteLine("Enter x coord for image centre (-0.5 = default)");
                        Module1.xCenter = Conversions.ToDouble(Console.ReadLine());
                        Console.WriteLine("Enter y coord for image centre (0 = default)");
                        Module1.yCenter = Console.ReadLine();
                        // Negated on entry; see yCenter.
                        Module1.yCenter = Operators.MultiplyObject(Module1.yCenter, -1);
                    }
                    Console.Clear();
                    // xScale and yScale turn a cell offset from the centre into a plane offset, so
                    // the full width spans 2 / zoom. For example, with zoom 1 and width 474,
                    // xScale = 237, and column 0 maps to -1 + xCenter.
                    double centreColumn = width / 2.0;
                    double centreRow = height / 2.0;
                    double xScale = 0.5 * zoom * width;
                    double yScale = 0.5 * zoom * height;
                    // For each row and each column, maps the cell to c and iterates z = z² + c
                    // starting from 0.
                    for (int row = 0; row <= height - 1; row++)
                    {
                        for (int column = 0; column <= width - 1; column++)
                        {
                            double zReal = 0.0;
                            double zImaginary = 0.0;
                            double cReal = (column - centreColumn) / xScale + xCenter;
                            // The row offset is divided by yScale, the height scale, so the vertical
                            // span is also 2 / zoom. The character cell's shape, not this
                            // arithmetic, keeps the aspect looking even.
                            double cImaginary = Conversions.ToDouble(Operators.AddObject((row - centreRow) / yScale, yCenter));
                            Module1.iteration = 0;
                            // Stops when |z|² reaches 4, meaning |z| is at least 2 and the orbit
                            // escapes, or when the count hits maxIterations.
                            while (zReal * zReal + zImaginary * zImaginary < 4.0 & Module1.iteration < Module1.maxIterations)
                            {
                                // nextReal holds the new real part so that the imaginary update
                                // still uses the old zReal.
                                double nextReal = zReal * zReal - zImaginary * zImaginary + cReal;
                                zImaginary = 2.0 * zReal * zImaginary + cImaginary;
                                zReal = nextReal;
                                Module1.iteration++;
                            }
                            // Prints this cell and records its colour; it must run before the next
                            // cell resets iteration.
                            Module1.core2();
                        }
                        // Ends the console row; ColourY and ColourX then move to the start of the
                        // next ColourMap row.
                        Console.WriteLine();
                        Module1.ColourY = Operators.AddObject(Module1.ColourY, 1);
                        Module1.ColourX = 0;
                    }
                    Console.ForegroundColor = ConsoleColor.White;
                    // Shows the centre as entered by undoing the stored negation of yCenter.
                    Console.WriteLine(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("Re: " + Conversions.ToString(Module1.xCenter) + " Im: ", Operators.MultiplyObject(Module1.yCenter, -1)), " Zoom: "), Module1.zoom));
                    Console.WriteLine();
                    Console.WriteLine("Press Z to activate zooming tool (and deactivate) and any other key to continue with coordinate system");
                    ConsoleKeyInfo consoleKeyInfo = Console.ReadKey();
                    // Only lowercase 'z' matches; any other key, uppercase included, clears zMode
                    // so the next pass asks for every setting again. Leaving zooming with 'z'
                    // keeps zMode as it was, while choosing a point with space sets it.
                    if (Operators.CompareString(Conversions.ToString(consoleKeyInfo.KeyChar), "z", false) == 0)
                    {
                        zooming(width, height);
                    }
                    else
                    {
                        zMode = false;
                    }
                    // Later prompts go below the image rows 0 to height - 1, the coordinate line
                    // at height and the blank line at height + 1.
                    Module1.WritingPos = height + 2;
                }
            }
        }

        /// <summary>
        /// Turns the escape count into a colour band. With maxIterations 100, a count of 100 prints
        /// a space and records "Black", 76 to 99 gives DarkBlue, 51 to 75 Blue, 26 to 50 Cyan, 16
        /// to 25 Red, 11 to 15 Green, 6 to 10 Yellow, and 0 to 5 White. Each branch records the
        /// name at [ColourX, ColourY], advances ColourX and prints one cell, so each call fills
        /// exactly one column.
        /// </summary>
        public static void core2()
        {
            if (Module1.iteration == Module1.maxIterations)
            {
                Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "Black";
                Module1.ColourX = checked(Module1.ColourX + 1);
                Console.Write(" ");
            }
            else
            {
                if (Module1.iteration < Module1.maxIterations & Module1.iteration > Module1.maxIterations * 0.75)
                {
                    Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "DarkBlue";
                    Module1.ColourX = checked(Module1.ColourX + 1);
                    Console.ForegroundColor = ConsoleColor.DarkBlue;
                    Console.Write("█");
                }
                else
                {
                    if (Module1.iteration < Module1.maxIterations & Module1.iteration > Module1.maxIterations * 0.5)
                    {
                        Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "Blue";
                        Module1.ColourX = checked(Module1.ColourX + 1);
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.Write("█");
                    }
                    else
                    {
                        if (Module1.iteration < Module1.maxIterations & Module1.iteration > Module1.maxIterations * 0.25)
                        {
                            Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "Cyan";
                            Module1.ColourX = checked(Module1.ColourX + 1);
                            Console.ForegroundColor = ConsoleColor.Cyan;
                            Console.Write("█");
                        }
                        else
                        {
                            if (Module1.iteration < Module1.maxIterations & Module1.iteration > Module1.maxIterations * 0.15)
                            {
                                Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "Red";
                                Module1.ColourX = checked(Module1.ColourX + 1);
                                Console.ForegroundColor = ConsoleColor.Red;
                                Console.Write("█");
                            }
                            else
                            {
                                if (Module1.iteration < Module1.maxIterations & Module1.iteration > Module1.maxIterations * 0.1)
                                {
                                    Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "Green";
                                    Module1.ColourX = checked(Module1.ColourX + 1);
                                    Console.ForegroundColor = ConsoleColor.Green;
                                    Console.Write("█");
                                }
                                else
                                {
                                    if (Module1.iteration < Module1.maxIterations & Module1.iteration > Module1.maxIterations * 0.05)
                                    {
                                        Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "Yellow";
                                        Module1.ColourX = checked(Module1.ColourX + 1);
                                        Console.ForegroundColor = ConsoleColor.Yellow;
                                        Console.Write("█");
                                    }
                                    else
                                    {
                                        Module1.ColourMap[Module1.ColourX, Conversions.ToInteger(Module1.ColourY)] = "White";
                                        Module1.ColourX = checked(Module1.ColourX + 1);
                                        Console.ForegroundColor = ConsoleColor.White;
                                        Console.Write("█");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a magenta cursor over the drawn image with w, a, s and d, each clamped to the
        /// image. Lowercase z leaves without change, and space makes the cell under the cursor the
        /// new centre; control then returns to Main, which redraws.
        /// </summary>
        public static void zooming(int width, int height)
        {
            char key = '\0';
            checked
            {
                // Starts at the centre cell, so 474 by 180 gives (237, 90).
                int cursorX = (int)Math.Round(width / 2.0);
                int cursorY = (int)Math.Round(height / 2.0);
                Console.SetCursorPosition(cursorX, cursorY);
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.Write("█");
                // Runs until the last key is z or space; keys compare case-sensitively.
                while (Operators.CompareString(Conversions.ToString(key), "z", false) != 0 & Operators.CompareString(Conversions.ToString(key), " ", false) != 0)
                {
                    key = Console.ReadKey(true).KeyChar;
                    if (Operators.CompareString(Conversions.ToString(key), "w", false) == 0)
                    {
                        // Before moving, repaints the cell under the cursor from ColourMap so the
                        // magenta block leaves no trail.
                        Console.SetCursorPosition(cursorX, cursorY);
                        ColourChart(cursorX, cursorY);
                        Console.Write("█");
                        cursorY = Math.Max(cursorY - 1, 0);
                    }
                    else
                    {
                        if (Operators.CompareString(Conversions.ToString(key), "s", false) == 0)
                        {
                            Console.SetCursorPosition(cursorX, cursorY);
                            ColourChart(cursorX, cursorY);
                            Console.Write("█");
                            cursorY = Math.Min(cursorY + 1, height - 1);
                        }
                        else
                        {
                            if (Operators.CompareString(Conversions.ToString(key), "a", false) == 0)
                            {
                                Console.SetCursorPosition(cursorX, cursorY);
                                ColourChart(cursorX, cursorY);
                                Console.Write("█");
                                cursorX = Math.Max(cursorX - 1, 0);
                            }
                            else
                            {
                                if (Operators.CompareString(Conversions.ToString(key), "d", false) == 0)
                                {
                                    Console.SetCursorPosition(cursorX, cursorY);
                                    ColourChart(cursorX, cursorY);
                                    Console.Write("█");
                                    cursorX = Math.Min(cursorX + 1, width - 1);
                                }
                                else
                                {
                                    if (Operators.CompareString(Conversions.ToString(key), " ", false) == 0)
                                    {
                                        // Inverts Main's cell-to-plane mapping so the chosen cell
                                        // becomes the centre. With width 474, zoom 1 and cursorX
                                        // 300, xCenter grows by 63 * 2 / 474, about 0.266. The
                                        // yCenter shift uses height the same way and is added
                                        // directly because yCenter is stored negated.
                                        Module1.xCenter += (cursorX - width / 2.0) * (2.0 / zoom / width);
                                        Module1.yCenter = Operators.AddObject(Module1.yCenter, (cursorY - height / 2.0) * (2.0 / zoom / height));
                                        int multiplier = 1;
                                        Console.ForegroundColor = ConsoleColor.White;
                                        Module1.WritingPos = height + 2;
                                        Console.SetCursorPosition(0, Conversions.ToInteger(Module1.WritingPos));
                                        Console.WriteLine("                                                                                                      ");
                                        Console.WriteLine(" Please enter zoom multiplier.");
                                        // Whole numbers only; the zoom is multiplied by this
                                        // value, so 2 doubles it.
                                        multiplier = Conversions.ToInteger(Console.ReadLine());
                                        Console.WriteLine();
                                        Console.WriteLine(" Please enter number of iterations.");
                                        Module1.maxIterations = Conversions.ToInteger(Console.ReadLine());
                                        Module1.zoom *= multiplier;
                                        // Makes Main skip its prompts on the next pass; this loop
                                        // then ends because the key is space.
                                        zMode = true;
                                    }
                                }
                            }
                        }
                    }
                    // Redraws the cursor at its current position after every key.
                    Console.SetCursorPosition(cursorX, cursorY);
                    Console.ForegroundColor = ConsoleColor.Magenta;
                    Console.Write("█");
                }
            }
        }
    }
}
