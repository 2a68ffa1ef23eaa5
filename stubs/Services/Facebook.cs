// Stand-in for the Facebook SDK (Facebook.Unity): the scripts only import the namespace; nothing is called.
namespace Facebook.Unity
{
    internal static class FB
    {
    }
}
