/*
 * Static permission helpers that act on the Activity stored in the shared activity field. That
 * field must be set before IsPermissionGranted or RequestPermission is called.
 */
using Android.App;
using Android.Support.V4.App;
using Android.Content.PM;

namespace _jalmeVio.Android.Helpers
{
    [Activity(Label = "Helper")]
    public static class ActivityHelper
    {
        public static Activity activity;

        public static bool IsPermissionGranted(string permission)
        {
            return activity.CheckSelfPermission(permission) == Permission.Granted;
        }

        public static void RequestPermission(string permission)
        {
            // Uses request code 99; the outcome arrives in the activity's permission-result
            // callback.
            ActivityCompat.RequestPermissions(activity, new string[] { permission }, 99);
        }

        public static bool WasResultGranted(string checkPermission, string[] permissions, Permission[] grantResults)
        {
            // permissions and grantResults are parallel arrays. The method returns true only when
            // checkPermission appears with Granted at the same index, and false for empty arrays.
            for (int i = 0; i < permissions.Length; i++)
            {
                if (checkPermission == permissions[i] && grantResults[i] == Permission.Granted)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
