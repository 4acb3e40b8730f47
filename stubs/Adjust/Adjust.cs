// Stand-in for the Adjust SDK (com.adjust.sdk.Adjust): this Android device has no advertising id to give.
namespace com.adjust.sdk
{
    public static class Adjust
    {
        public static string getIdfa()
        {
            return null;
        }
    }
}
