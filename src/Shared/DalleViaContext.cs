/*
 * Holds one process-wide, settable DeviceId string, which stays null until something assigns it.
 */
namespace Shared
{
    public static class DalleViaContext
    {
        public static string DeviceId { get; set; }
    }
}
