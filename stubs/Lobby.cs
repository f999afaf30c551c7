// Stand-in for Facepunch.Steamworks' Lobby: see Steamworks.cs.

namespace Steamworks.Data;

public struct Lobby(SteamId id)
{
    // Only a lobby made or joined here has data.
    internal Dictionary<string, string> data;

    public SteamId Id => id;
    public void Leave() => data = null;
    /// <summary>
    /// Always true here; in Facepunch.Steamworks the result comes from Steam.
    /// </summary>
    public bool SetFriendsOnly() => true;
    public bool SetJoinable(bool joinable) => true;
    public string GetData(string key) => data?.GetValueOrDefault(key);

    public void Join()
    {
        data ??= new();
        SteamMatchmaking.OnLobbyEntered?.Invoke(this);
    }

    public void SetData(string key, string value) => data[key] = value;

    public void SendChatString(string message)
    {
        if (data != null)
        {
            SteamMatchmaking.OnChatMessage?.Invoke(this, new Friend(Environment.UserName), message);
        }
    }
}
