// Stand-in for Unity Analytics: the scripts only import the namespace, so one empty placeholder lets it compile.
namespace UnityEngine.Analytics
{
    public static class Analytics { }
}
