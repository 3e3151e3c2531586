// Stand-in for the Facebook SDK's namespace: src/FacebookController.cs only writes `using Facebook;`
// and calls nothing, so one empty type makes the namespace exist.
namespace Facebook
{
    public static class FB
    {
    }
}
