using ChipApp.Pages;
using DSkin.Forms;
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChipApp.Tests
{
    /// <summary>
    /// Opens the windows as the program does, runs lines on their pages as typed ones are run, and
    /// reads the scripts that the pages print.
    /// </summary>
    static class Pages
    {
        /// <summary>
        /// The bytes that end every reply; the start and device pages cut them off before parsing.
        /// </summary>
        public static readonly byte[] Trailer = { 0, 0, 0, 0, 0, 0, 0, 0x01, 0xFF, 0x08, 0x11 };
        static readonly StringWriter output = new StringWriter();
        static readonly TextWriter printed = TextWriter.Synchronized(output);

        static Pages()
        {
            Console.SetOut(printed);
        }

        public static string Port => SerialPort.GetPortNames()[0];

        public static Form1 StartWindow() => new Form1("res://ChipApp/Views/index.html");

        public static Form2 CallWindow() => new Form2("res://ChipApp/Views/callpage.html") { Port = Port };

        public static Form2 DeviceWindow()
        {
            Form2 window = CallWindow();
            window.Run("mainpage.html");
            window.Run("GetProductInfo()");
            return window;
        }

        public static T Field<T>(MiniBlinkForm window, string name)
        {
            return (T)window.Page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window.Page);
        }

        /// <summary>
        /// Puts a reply into the port's queue and hands it on, as Sp_DataReceived does.
        /// </summary>
        public static void Reply(SerialOperation so, params byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                so.resultBytes.Enqueue(b);
            }
            so.OnReceiveProductInfo(so);
        }

        /// <summary>
        /// Whether the script was sent to the view within five seconds.
        /// </summary>
        public static bool Sent(string script)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(50))
            {
                lock (printed)
                {
                    if (output.ToString().Contains("js: " + script))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
