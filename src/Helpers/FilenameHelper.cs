/*
 * Builds file paths: a logo file in the public Pictures folder and a marker file in the app's
 * personal folder. The path properties are recomputed on each read, so changing Logo or IsGcm
 * changes them.
 */
using Android.OS;
using System;
using System.IO;

namespace RalmeFen.Helpers
{
    public class FilenameHelper
    {
        public static string Logo = "logo.jpg";
        public static string IsGcm = "IsGcm.txt";
        public static string LogoPath => Path.Combine(PicturesFolder, Logo);
        public static string PicturesFolder => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
        public static string DocumentPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        public static string IsGcmPath => Path.Combine(DocumentPath, IsGcm);
    }
}
