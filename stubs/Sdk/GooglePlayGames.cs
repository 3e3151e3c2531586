// Stand-in for the Google Play Games plugin: declarations only, for the types that the files in
// src/GooglePlayGames/ name but do not define. Nothing calls into them.
using System;

namespace GooglePlayGames.BasicApi
{
    public interface OnStateLoadedListener
    {
    }

    public enum ResponseStatus
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class TurnBasedMatch
    {
    }

    public class Invitation
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
    }
}
