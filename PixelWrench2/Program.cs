using System;
using System.Windows.Forms;

namespace PixelWrench2
{
	static class Program
	{
		/// <summary>
		/// The main entry point. The files named on the command line are handed to the main
		/// window through its args field.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Form1 main_form = new Form1();
			main_form.args = args;
			Application.Run(main_form);
		}
	}
}
