/*
 * Runs the game and, if any exception escapes it, writes the exception's message and stack trace,
 * plus those of its inner exception when one exists, to errorlog.txt instead of letting the
 * exception propagate.
 */
using System;
using Microsoft.Xna.Framework;
using NTestGame;

namespace Ragu
{
	/// <summary>
	/// The main class.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			try {

                // The using block disposes the game whether Run returns or throws.
                using (var game = new TestGame())
                    game.Run();
            }
            catch(Exception ex){
                // CreateText overwrites any earlier log, so only the latest failure is kept.
                using (var writer = System.IO.File.CreateText("errorlog.txt"))
            {
                writer.WriteLine("message");
                writer.WriteLine(ex.Message);
                writer.WriteLine("stack");
                writer.WriteLine(ex.StackTrace);

                if (ex.InnerException != null)
                {
                    writer.WriteLine("inner message");
                    writer.WriteLine(ex.InnerException.Message);
                    writer.WriteLine("inner stack");
                    writer.WriteLine(ex.InnerException.StackTrace);
                }

            }
        }
		}
	}
}
