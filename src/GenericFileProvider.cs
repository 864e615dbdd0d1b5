/*
 * Subclasses the support-library FileProvider without adding members, so all of its behaviour is
 * FileProvider's own.
 */
using Android.Content;
using Android.Support.V4.Content;
using Java.IO;
using Shared;

namespace RalmeFen
{
    public class GenericFileProvider : FileProvider
    {
         

    }
}
