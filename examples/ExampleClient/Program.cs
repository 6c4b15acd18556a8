/*
 * Main picks one action from its arguments: a single word registers or unregisters GXCamera or
 * opens both setup dialogs, and two values take an image through TakeImage. Exit codes are 0 on
 * success, 2 on bad usage and 1 for any exception, whose message is printed. TakeImage connects
 * the wheel before the camera and disconnects both in its finally block.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ASCOM.RalvatroCCD;

namespace ExampleClient
{
    /// <summary>
    /// Does what an ASCOM client program does with the two drivers, since no client and no COM run
    /// here: registers them, opens their setup dialogs, or takes one light frame through a filter.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                // Any argument count other than one gives an empty command, so a two-argument run
                // falls through to the image branch.
                string command = (args.Length == 1) ? args[0] : "";
                if (command == "register")
                    GXCamera.RegisterASCOM(typeof(GXCamera));
                else if (command == "unregister")
                    GXCamera.UnregisterASCOM(typeof(GXCamera));
                else if (command == "setup")
                {
                    new GXCamera().SetupDialog();
                    new GxFilterWheel().SetupDialog();
                }
                else if (args.Length == 2)
                    TakeImage(short.Parse(args[0]), double.Parse(args[1], CultureInfo.InvariantCulture));
                else
                {
                    Console.Error.WriteLine("Usage: ExampleClient register | unregister | setup | <filter position> <exposure seconds>");
                    return 2;
                }
                return 0;
            }
            catch (Exception e)
            {
                // A malformed filter or exposure number throws FormatException in short.Parse or
                // double.Parse and ends here as exit code 1, not 2.
                Console.Error.WriteLine("The driver reported an error: " + e.Message);
                return 1;
            }
        }

        static void TakeImage(short filter, double seconds)
        {
            GxFilterWheel wheel = new GxFilterWheel();
            GXCamera camera = new GXCamera();
            // The wheel connects outside the try, so if it fails there is nothing to disconnect;
            // once it succeeds, the finally runs whatever the camera does.
            wheel.Connected = true;
            try
            {
                camera.Connected = true;
                Console.WriteLine("Camera: " + camera.Description);
                Console.WriteLine("Size: {0} x {1}, CCD temperature: {2:0.0} C", camera.CameraXSize, camera.CameraYSize, camera.CCDTemperature);
                Console.WriteLine("Filters: " + string.Join(", ", wheel.Names));
                wheel.Position = filter;
                // The loop below polls ImageReady every 100 ms until it turns true.
                camera.StartExposure(seconds, true);
                while (!camera.ImageReady) Thread.Sleep(100);
                int[,] image = (int[,])camera.ImageArray;
                // Cast<int> flattens the 2-D array in row-major order, so Min, Max and Average
                // cover every pixel.
                int[] pixels = image.Cast<int>().ToArray();
                Console.WriteLine("Image: {0} x {1}, min {2}, max {3}, mean {4:0.0}",
                    image.GetLength(0), image.GetLength(1), pixels.Min(), pixels.Max(), pixels.Average());
            }
            finally
            {
                // The camera disconnects first, the reverse of the connect order.
                camera.Connected = false;
                wheel.Connected = false;
            }
        }
    }
}
