// Unity's state is static: one test at a time.
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// xUnit builds a new JobTests for each test, so each test starts from a new Scene, whose
    /// constructor clears the static engine.
    /// </summary>
    private readonly Scene scene = new Scene();

    private string[] Lines(Color32 color) => scene.Lines.Where(l => l.color == color).Select(l => l.text).ToArray();

    [Fact]
    public void HostMakesTheLobbyAndSpawnsTheOwnedPlayer()
    {
        // Invoked without ?., so the Scene's objects must already have subscribed a handler or
        // this throws. A failed creation is expected to leave the network off and print nothing.
        SteamMatchmaking.OnLobbyCreated(Result.Fail, new Lobby(7));
        Assert.False(scene.Network.IsClient);
        Assert.Empty(scene.Lines);
        scene.Run("host");
        Assert.Equal("Random Cool Lobby", scene.Steam.CurrentLobby.Value.GetData("name"));
        Assert.True(scene.Network.IsHost && scene.Player.IsOwner);
        Assert.Equal(100, scene.FreeLook.Priority);
    }

    [Fact]
    public void JoinRequestEntersTheLobbyAsClient()
    {
        // Run reads lobby id 7 from the second word and Steam id 42 from the last.
        scene.Run("join 7 42");
        Assert.Equal(42ul, scene.Transport.targetSteamId);
        Assert.Equal(7ul, scene.Steam.CurrentLobby.Value.Id.Value);
        Assert.True(scene.Network.IsClient && !scene.Network.IsHost);
    }

    [Fact]
    public void QuitShutsTheNetworkDown()
    {
        Array.ForEach(["host", "quit"], scene.Run);
        Assert.False(scene.Network.IsClient);
    }

    [Fact]
    public void ReturnOpensTheChatAndSendsWhatIsTyped()
    {
        Array.ForEach(["host", "enter"], scene.Run);
        Assert.Same(scene.Field.gameObject, EventSystem.current.currentSelectedGameObject);
        // With the field active, "hello" becomes its text, and "enter" steps a frame holding
        // Return. The next pair opens and then closes the field, so "say Ann hi" is read as a
        // command again.
        Array.ForEach(["hello", "enter"], scene.Run);
        Assert.Equal("", scene.Field.text);
        Array.ForEach(["enter", "enter", "say Ann hi"], scene.Run);
        Assert.False(scene.Field.gameObject.activeSelf);
        Assert.Equal([Environment.UserName + ": hello", "Ann: hi"], Lines(Scene.PlayerColor));
    }

    [Fact]
    public void LobbyNoticesShowInTheSystemColour()
    {
        Array.ForEach(["host", "joined Ann", "left Ann", "invite Ann", "join 7 42"], scene.Run);
        Assert.Equal(["Lobby has been created", "You joined the lobby", "Ann joined the lobby", "Ann Left the lobby",
            "Ann invited you to their lobby  ", " You are trying to connect to a lobby.", "You joined the lobby"], Lines(Scene.SystemColor));
    }

    [Fact]
    public void VerticalMovesTheOwnedPlayerAlongTheCameraFacing()
    {
        scene.Run("host");
        // This copy is never spawned, so IsOwner is false for its scripts; it must stay at the
        // origin.
        GameObject neverSpawned = UnityEngine.Object.Instantiate(scene.Network.PlayerPrefab, default, default);
        scene.Run("w 30");
        Vector3 forward = scene.Player.transform.position;
        // 30 frames of 0.02 s make 0.6 s, so 3.60 along z means 6 units a second along (0, 0, 1).
        Assert.Equal("(0.00, 0.00, 3.60)", forward.ToString());
        Array.ForEach(["look 90", "w 60"], scene.Run);
        Vector3 side = scene.Player.transform.position;
        Assert.True(side.x > 6f && side.z - forward.z < 1f, side.ToString());
        Assert.Equal(default, neverSpawned.transform.position);
    }

    [Fact]
    public void RightMouseShootsOneBulletForward()
    {
        Array.ForEach(["host", "look 90", "w 30", "shoot"], scene.Run);
        Transform player = scene.Player.transform;
        BulletScript bullet = Assert.Single(scene.Bullets);
        Assert.Equal(player.position, bullet.transform.position);
        Assert.Equal(player.forward * Scene.BulletSpeed, bullet.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void BulletIsDespawnedAfterFiveSeconds()
    {
        // "shoot" steps one frame and "wait 4.9" steps 245 more, which is 4.92 s. "wait 0.2" adds
        // 10 frames and reaches 5.12 s.
        Array.ForEach(["host", "shoot", "wait 4.9"], scene.Run);
        BulletScript bullet = Assert.Single(scene.Bullets);
        scene.Run("wait 0.2");
        // The stub's == reports a destroyed object as null.
        Assert.True(bullet == null);
    }

    [Fact]
    public void SecondSteamCallbacksManagerDestroysItself()
    {
        SteamCallbacksManager second = new GameObject().AddComponent<SteamCallbacksManager>();
        // Attach skips OnEnable once Awake has destroyed the component.
        Assert.True(second == null);
        Assert.Same(scene.Steam, SteamCallbacksManager.Instance);
    }
}
