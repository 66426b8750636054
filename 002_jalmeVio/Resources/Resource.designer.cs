// The C# form of the app's R, as Xamarin.Android generates it from the files in Resources.
namespace _jalmeVio.Android
{
    public partial class Resource
    {
        public static class Layout
        {
            public const int activate_lock = 0x7f0b0001;
            public const int assign_facility = 0x7f0b0002;
            public const int item_activate_lock = 0x7f0b0003;
            public const int item_onboard_lock = 0x7f0b0004;
            public const int login = 0x7f0b0005;
            public const int onboard_lock = 0x7f0b0006;
        }

        public static class Id
        {
            public const int toolbar = 0x7f080001;
            public const int listViewUserActivateLock = 0x7f080002;
            public const int btnActivateLockDone = 0x7f080003;
            public const int txtActivateLockActiveStatus = 0x7f080004;
            public const int txtActivateLockDeactiveStatus = 0x7f080005;
            public const int tvSerialCode = 0x7f080006;
            public const int tvUnlockCode = 0x7f080007;
            public const int tvFacilityName = 0x7f080008;
            public const int tvLockStatus = 0x7f080009;
            public const int tvFacilityAssigned = 0x7f08000a;
            public const int imgDelete = 0x7f08000b;
            public const int imgEdit = 0x7f08000c;
            public const int viewLockInfoBack = 0x7f08000d;
            public const int btnLockInfoChangeFacilityDone = 0x7f08000e;
            public const int btnLockInfoChangeFacilityCancel = 0x7f08000f;
            public const int txtLockInfoChangeFacilityLockSerialCode = 0x7f080010;
            public const int spinnerLockInfoChangeFacilityList = 0x7f080011;
            public const int txtLoginEmail = 0x7f080012;
            public const int txtLoginPassword = 0x7f080013;
            public const int chkLoginRememberMe = 0x7f080014;
            public const int btnLoginSignIn = 0x7f080015;
            public const int txtOnboardLockSerialCode = 0x7f080016;
            public const int btnOnboardLockAdd = 0x7f080017;
            public const int layoutOnboardLockListHead = 0x7f080018;
            public const int listViewOnboardLock = 0x7f080019;
            public const int btnOnboardLockActivate = 0x7f08001a;
        }

        public static class Style
        {
            public const int AlertDialogTheme = 0x7f0e0001;
            public const int Theme = 0x7f0e0002;
        }
    }
}
