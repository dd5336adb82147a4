/*
 * Passes messages between processes through files in a per-user application-data folder. A sender
 * writes each message as a new timestamped file. The receiving side clears the folder when it
 * connects, then takes messages one at a time, oldest first, and deletes each one after reading
 * it. Session ids play no part, so all senders share one queue.
 */
using System;
using System.IO;
using System.Linq;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Connector.Model;

namespace valvivex.it.AIS.Connector.IPC.FileSystem
{
    public class FileSystemProcessComunication : ProcessComunicationBase
    {
        /// <summary>
        /// Senders and the reader share this path. Both sides see the same folder only when they
        /// run under the same user profile.
        /// </summary>
        internal static string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VALVIVEX\Connector\Messages\";

        public override void Connect(AISRequestQueue store)
        {
            // Connecting deletes the folder together with every message still pending, so anything
            // written before the reader starts is lost.
            this.DelTree();
        }

        public override bool Send(string message)
        {
            return WriteMessage("Message", message);
        }

        public override bool Send(string message, string sessionId)
        {
            return this.Send(message);
        }

        #region ServerSide

        private void DelTree()
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DelTree");
            }
        }

        public static string GetMessage()
        {
            string message = "";
            try
            {
                if (Directory.Exists(folder))
                {
                    string[] files = System.IO.Directory.GetFiles(folder);
                    // Names begin with a fixed-width timestamp, so an ordinal sort puts the
                    // earliest file first. At most one message is returned per call.
                    Array.Sort(files, StringComparer.Ordinal);

                    if (files.Count() > 0)
                    {
                        System.IO.StreamReader streamreader = new System.IO.StreamReader(files[0]);
                        message = streamreader.ReadToEnd();
                        streamreader.Close();
                        // The file is deleted only after a full read. If reading or deleting
                        // throws, an empty string is returned and the file may remain to be read
                        // again.
                        System.IO.File.Delete(files[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetMessage");
            }
            return message;
        }

        #endregion

        #region ClientSide

        internal static bool WriteMessage(string Title, string message)
        {
            try
            {
                StreamWriter sw = null;

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Un file nuovo per messaggio: se il nome di questo millisecondo c'è già, si prende quello del successivo.
                string file;
                do
                {
                    file = Path.Combine(folder, string.Format("{0}_{1}.msg", DateTime.Now.ToString("yyyy_MM_ddTHH_mm_ss_fffZ", System.Globalization.CultureInfo.InvariantCulture), Title));
                }
                while (File.Exists(file));
                // CreateNew throws if another writer created the same name between the existence
                // check and this line. That case is logged and returned as false, which leaves any
                // retry to the caller.
                sw = new StreamWriter(new FileStream(file, FileMode.CreateNew));
                sw.WriteLine(message);
                sw.Flush();
                if (sw != null)
                {
                    sw.Dispose();
                    sw.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "WriteMessage");
                return false;
            }
        }
        #endregion
           

    }
}
