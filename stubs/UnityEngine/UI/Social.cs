// Stand-in for UnityEngine.SocialPlatforms (Unity is not on this machine): the type src names; no sign-in service.
namespace UnityEngine.SocialPlatforms
{
    public interface ILeaderboard { }
}
