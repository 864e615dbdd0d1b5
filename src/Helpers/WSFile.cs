/*
 * Saves file bytes twice, once through FileService and once into the public Downloads folder, then
 * offers to open the FileService copy in another app through a FileProvider URI and a chooser. The
 * bytes are passed in directly, downloaded from a URL, or decoded from a base64 string. The MIME
 * type comes from the file name's extension.
 */
using Android.App;
using Android.Widget;
using Shared.Helpers;
using System;
using System.IO;

namespace RalmeFen.Helpers
{
    public class WSFile
    {
        /// <summary>
        /// Declared async void, so callers cannot await it and its exceptions are not returned to
        /// them.
        /// </summary>
        public async static void SaveAndOpen(Android.App.Activity activity, byte[] fileBytes, string fileName)
        {
            var file = await FileService.Current.SaveFile(fileBytes, fileName);
            SaveToDownloads(activity, fileBytes, fileName);

            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);

            var javaFile = new Java.IO.File(file.Path);

            var packageName = "com.ralronia.gtd";
            // The authority is the package name plus ".GenericFileProvider" and must match a
            // provider declared in the manifest, or GetUriForFile throws.
            var uri = Android.Support.V4.Content.FileProvider
                .GetUriForFile(activity,
                               packageName + ".GenericFileProvider",
                               javaFile);

            intent.SetDataAndType(uri, GetMimeDataTypeFromFileName(fileName));
            // GrantReadUriPermission lets the chosen app read the content URI; NoHistory keeps
            // that app's activity out of the back stack.
            intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.NoHistory);

            activity.StartActivity(Android.Content.Intent.CreateChooser(intent, "Open With"));
        }

        static void SaveToDownloads(Android.App.Activity activity, byte[] fileBytes, string fileName)
        {
            var downloadsDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            var filePath = Path.Combine(downloadsDirectory.ToString(), fileName);
            // WriteAllBytes overwrites any file with the same name.
            File.WriteAllBytes(filePath, fileBytes);

            // The toast goes through RunOnUiThread, so it is shown on the UI thread whatever
            // thread this runs on.
            activity.RunOnUiThread(() =>
            {
                Toast.MakeText(activity, "Файл сохранен в папку Загрузки", ToastLength.Long).Show();
            });
        }

        public static async void SaveAndOpenFromUrl(Android.App.Activity activity, string fileUrl, Action beforeFileDownloaded, Action afterFileDownloaded)
        {
            // beforeFileDownloaded runs before the download, and afterFileDownloaded runs once the
            // bytes arrive but before saving; either may be null.
            beforeFileDownloaded?.Invoke();
            var fileBytes = await FileService.Current.DownloadFileFromUrl(fileUrl);

            // The file name is everything after the last '/', so .../docs/report.pdf gives
            // report.pdf; with no '/' the index is -1 and the whole string is used.
            int lastIndex = fileUrl.LastIndexOf('/');
            var fileName = fileUrl.Substring(lastIndex + 1);

            afterFileDownloaded?.Invoke();
            SaveAndOpen(activity, fileBytes, fileName);
        }

        public static void SaveAndOpenFromBase64String(Android.App.Activity activity, string base64String, string fileName)
        {
            var fileBytes = Convert.FromBase64String(base64String);
            SaveAndOpen(activity, fileBytes, fileName);
        }

        public static string GetMimeDataTypeFromFileName(string fileName)
        {
            fileName = fileName.ToLower();
            if (fileName.EndsWith(".doc") || fileName.EndsWith(".docx"))
                return "application/msword";
            if (fileName.EndsWith(".pdf"))
                return "application/pdf";
            if (fileName.EndsWith(".ppt") || fileName.EndsWith(".pptx"))
                return "application/vnd.ms-powerpoint";
            if (fileName.EndsWith(".xls") || fileName.EndsWith(".xlsx"))
                return "application/vnd.ms-excel";
            if (fileName.EndsWith(".zip") || fileName.EndsWith(".rar"))
                return fileName.EndsWith(".zip") ? "application/zip" : "application/rar";
            if (fileName.EndsWith(".rtf"))
                return "application/rtf";
            if (fileName.EndsWith(".wav") || fileName.EndsWith(".mp3"))
                return "audio/x-wav";
            if (fileName.EndsWith(".gif"))
                return "image/gif";
            if (fileName.EndsWith(".jpg") || fileName.EndsWith(".jpeg") || fileName.EndsWith(".png"))
                return "image/jpeg";
            if (fileName.EndsWith(".txt"))
                return "text/plain";
            if (fileName.EndsWith(".3gp") || fileName.EndsWith(".mpg") ||
                fileName.EndsWith(".mpeg") || fileName.EndsWith(".mpe") ||
                fileName.EndsWith(".mp4") || fileName.EndsWith(".avi"))
                return "video/*";

            return "*/*";
        }
    }
}
