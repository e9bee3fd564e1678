using System;
using System.IO;
using System.Reflection;

namespace Client.Logging
{
	/// <summary>
	/// Appends one line per call to TortavoLog.txt beside the executable. Any failure is
	/// swallowed, so logging never throws to the caller.
	/// </summary>
	public class Logger
	{
        public static void WriteLog(string logMessage)
        {
            StreamWriter w = null;
            try
            {
               

                w = File.AppendText(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TortavoLog.txt");
                

                WriteLog(logMessage, w);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closes the file even when writing throws, so the next call can open it again.
                if (w != null)
                    w.Close();
            }
        }


		private static void WriteLog(string logMessage, TextWriter w) 
		{
			// Placeholders are out of order on purpose: time, date, version, then the message ({3}
			// comes before {2}).
			w.WriteLine("Remote {0} {1} {3} Message :{2}",DateTime.Now.ToShortTimeString(),DateTime.Now.ToShortDateString(),logMessage,Assembly.GetExecutingAssembly().GetName().Version.ToString());
            w.Flush();
		}
	}
}
