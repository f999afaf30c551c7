// Stand-in for Facepunch.Steamworks: in-process lobbies, no sign-in; delegates raise other users' acts.
using Steamworks.Data;

namespace Steamworks;

public enum Result
{
    OK,
    Fail
}

public record struct SteamId(ulong Value)
{
    public static implicit operator ulong(SteamId id) => id.Value;
    public static implicit operator SteamId(ulong value) => new SteamId(value);
}

public record struct Friend(string Name);

public static class SteamMatchmaking
{
    public static Action<Result, Lobby> OnLobbyCreated;
    public static Action<Lobby> OnLobbyEntered;
    public static Action<Lobby, Friend> OnLobbyMemberJoined, OnLobbyMemberLeave;
    public static Action<Friend, Lobby> OnLobbyInvite;
    public static Action<Lobby, Friend, string> OnChatMessage;
    private static ulong lastId;

    public static Task<Lobby?> CreateLobbyAsync(int maxMembers)
    {
        // Ignores maxMembers and finishes at once; Facepunch.Steamworks passes the limit to Steam
        // and awaits its reply.
        Lobby lobby = new Lobby(++lastId) { data = new() };
        OnLobbyCreated?.Invoke(Result.OK, lobby);
        OnLobbyEntered?.Invoke(lobby);
        return Task.FromResult<Lobby?>(lobby);
    }
}

public static class SteamFriends
{
    public static Action<Lobby, SteamId> OnGameLobbyJoinRequested;
}
