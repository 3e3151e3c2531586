// Stand-in for the engine's social API namespace (UnityEngine.SocialPlatforms): three scripts
// import it and call nothing, so one empty type makes the namespace exist.
namespace UnityEngine.SocialPlatforms
{
    public interface ILeaderboard
    {
    }
}
