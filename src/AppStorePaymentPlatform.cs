/*
 * Payment platform subclass that adds nothing to what UnityPaymentPlatform provides.
 */
using UnityEngine.Purchasing;

public class AppStorePaymentPlatform : UnityPaymentPlatform {
}
