/*
 * Opens the photo sheet window with any command-line paths added to its source list, or shows a
 * usage message when the first argument asks for help. If an exception escapes the try, the user
 * is offered a plain-text report of that exception and every inner exception, saved to a file they
 * choose.
 */
#region

using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

#endregion

namespace PhotoUtils
{
	public class TheApp
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.DoEvents();

			try
			{
				if (args.Length > 0)
				{
					// Only the first argument is tested. -? and /? must match exactly, while /HELP
					// and -HELP match in any letter case. A match ignores all other arguments.
					if (args[0] == "-?" || args[0] == "/?" || args[0].ToUpper() == "/HELP" ||
					    args[0].ToUpper() == "-HELP")
					{
						string helpMessage =
							"PhotoSheet Usage:\n\n" +
							"PhotoSheet [-?] [file1 file2 ...fileN]\n\n" +
							"\t -? = show this help message\n" +
							"\t file1...N = list of files to generate sheets for.\n" +
							"\t\tIf any file name contains spaces, enclose in quotes.\n" +
							"\t\tIf one file is given, a single sheet containing 4 copies of that file will be generated.\n" +
							"\t\tIf multiple files are given, files will be used in sets of 4.\n";
						MessageBox.Show(helpMessage, "PhotoSheet");
						return;
					}
				}
				var frm = new PhotoSheetGeneratorForm();
				foreach (string s in args)
				{
					frm.AddToSourceImagesList(s);
				}
				frm.ShowDialog();
			}
			catch (Exception ex)
			{
				if (DialogResult.Yes ==
				    MessageBox.Show(String.Format("Error: {0}. Save information for debugging?", ex.Message), "PhotoSheet",
				                    MessageBoxButtons.YesNo))
				{
					// Defaults to a .txt file in the user's documents folder and asks before
					// overwriting an existing file.
					var dlg = new SaveFileDialog();
					dlg.CheckPathExists = true;
					dlg.DefaultExt = ".txt";
					dlg.DereferenceLinks = true;
					dlg.FileName = "PhotoSheet Bug Report";
					dlg.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
					dlg.FilterIndex = 0;
					dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					dlg.OverwritePrompt = true;
					dlg.Title = "PhotoSheet Bug Information Capture";
					if (DialogResult.OK == dlg.ShowDialog())
					{
						var sb = new StringBuilder();
						sb.AppendFormat("Date: {0} {1}\r\n\r\n", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
						// Walks the InnerException chain from the outer exception inward. Data is
						// reported only as a count of items.
						for (Exception inner = ex; inner != null; inner = inner.InnerException)
						{
							sb.AppendFormat("Exception: {0}\r\nSource: {1}\r\nStack Trace: {2}\r\nData: {3} items...\r\n", inner.Message,
							                inner.Source, inner.StackTrace, inner.Data.Count);
							sb.AppendLine();
							sb.AppendLine();
						}
						using (StreamWriter writer = File.CreateText(dlg.FileName))
						{
							writer.Write(sb.ToString());
							writer.Flush();
							writer.Close();
						}
					}
				}
			}
		}
	}
}
