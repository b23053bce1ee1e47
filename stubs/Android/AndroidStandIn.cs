// Stand-in for the Android and Java bindings (Mono.Android) that the using lines of UT_PHY_BLE_MAUI name; the
// Android SDK is not served here. The types are empty: nothing calls them.
namespace Android.App
{
    /// <summary>
    /// Empty, unlike the Mono.Android and Java binding classes of these names, which carry members.
    /// </summary>
    public class Application
    {
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Telephony
{
    public class PhoneNumberUtils
    {
    }
}

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Nio.FileNio
{
    public class Files
    {
    }
}

namespace Java.Util.Jar
{
    public class Attributes
    {
    }
}
