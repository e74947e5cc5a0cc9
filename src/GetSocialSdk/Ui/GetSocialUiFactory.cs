/*
 * Returns the Android native bridge instance to every caller, with no platform check.
 */
namespace GetSocialSdk.Ui
{
    internal static class GetSocialUiFactory
    {
        internal static IGetSocialUiNativeBridge InstantiateGetSocialUi()
        {
            return GetSocialUiNativeBridgeAndroid.Instance;
        }
    }
}
