/*
 * Runs the start window on the embedded index view until it closes.
 */
using System;
using System.Windows.Forms;

namespace ChipApp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1("res://ChipApp/Views/index.html"));
        }
    }
}
