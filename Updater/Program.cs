using System;
using System.Windows.Forms;

namespace Updater
{
static class Program
{
        /// <summary>
        /// The arguments go to the form as they are: the first one, if any, is the camera type
        /// (0 = ADC, 2 = MCA), and the status scan then runs on load.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Form1(args));
        }
}
}
