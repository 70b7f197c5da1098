using System;
using System.Threading;
using System.Windows.Forms;

namespace BxLib
{
    /// <summary>File dialogs for the add-on's jobs. They run on a thread of their own (STA), as the host's event thread is not one.</summary>
    public static class BxFileDialog
    {
        /// <summary>Asks for an existing file; filter as for a file dialog ("CSV files (*.csv)|*.csv"). "" when cancelled.</summary>
        public static string PickAFile(BxApplication app, string filter)
        {
            return ShowDialog(app, new OpenFileDialog { Filter = filter, CheckFileExists = true });
        }

        /// <summary>Asks for a file to write. "" when cancelled.</summary>
        public static string SaveAFile(BxApplication app, string filter)
        {
            return ShowDialog(app, new SaveFileDialog { Filter = filter, OverwritePrompt = true });
        }

        private static string ShowDialog(BxApplication app, FileDialog dialog)
        {
            string fileName = "";
            Thread thread = new Thread(() =>
            {
                try
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                        fileName = dialog.FileName;
                }
                catch (Exception ex)
                {
                    app.HandleException(ex);
                }
                finally
                {
                    dialog.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return fileName;
        }
    }
}
