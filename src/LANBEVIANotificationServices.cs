using UnityEngine;

#if UNITY_IPHONE
using LANBEVIANotifications;
#endif

public class LANBEVIANotificationServices
{
}
