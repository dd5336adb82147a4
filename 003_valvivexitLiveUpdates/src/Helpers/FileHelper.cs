/*
 * Builds the local path for a downloaded update file and deletes files without raising errors.
 * ComposeFilename creates the per-user folder under roaming application data when it is missing,
 * then names the file from product code, publish date and the link's extension.
 */
using System;
using System.IO;
using valvivex.it.LiveUpdates.Model;

namespace valvivex.it.LiveUpdates.Helpers
{
    public static class FileHelper
    {
        public readonly static string Folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Per-user update files live under the roaming application data folder, in
        /// VALVIVEX\LiveUpdates.
        /// </summary>
        public readonly static string SpecificFolder = Path.Combine(Folder, string.Format("VALVIVEX\\LiveUpdates\\"));

        public static string ComposeFilename(CheckSettings request, CheckSettingsResponse response)
        {
            string Extension = Path.GetExtension(response.Link);

            // Only the text after the last colon of UserID names the folder, so "x:u1" and "y:u1"
            // share one folder.
            string directory = Path.Combine(SpecificFolder, UserHelper.GetValue(request.UserID));

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return Path.Combine(directory, $"{request.ProductCode}_{response.publishdate}{Extension}");
        }

        /// <summary>
        /// Any exception is swallowed, so a delete that fails leaves the file in place and the
        /// caller is not told.
        /// </summary>
        public static void TryDelete(this string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
