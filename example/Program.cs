// The start: builds the scene in code; each typed line runs as frames.
using System.Reflection;
using Cinemachine;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Reads commands from the console until the line "quit" or the end of input, and hands each one to
// a Scene, which builds the game's objects on the stub engine and turns the line into one action
// and one or more frames. After each line it prints the player's position and yaw, each bullet's
// position and velocity, the network and lobby state, and any new chat lines. `shown` counts the
// chat lines already printed, so each pass prints only the lines past that index.
Scene scene = new Scene();
int shown = 0;
string line;
do
{
    scene.Run(line = Console.ReadLine() ?? "quit");
    // Null until a host or client has spawned the player, because the inactive prefab is skipped
    // by FindObjectsOfType.
    if (scene.Player?.transform is Transform player)
    {
        Console.WriteLine($"player at {player.position} facing {player.eulerAngles.y:F0}");
    }
    foreach (BulletScript bullet in scene.Bullets)
    {
        Console.WriteLine($"bullet at {bullet.transform.position} velocity {bullet.GetComponent<Rigidbody>().velocity}");
    }
    foreach (TextMeshProUGUI text in scene.Lines[shown..])
    {
        Console.WriteLine($"chat {text.color}: {text.text}");
        shown++;
    }
    // With no lobby, CurrentLobby is null and the id prints as empty.
    Console.WriteLine($"network {(scene.Network.IsHost ? "host" : scene.Network.IsClient ? "client" : "off")}, lobby {scene.Steam.CurrentLobby?.Id.Value}");
}
while (line != "quit");

/// <summary>
/// Private script fields are filled by reflection through Set, and every prefab is left inactive so
/// that only its spawned copies take part in frames.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each frame is 0.02 s, which is 50 frames a second; "wait" converts seconds into frames with
    /// this value.
    /// </summary>
    public const float DeltaTime = 0.02f, BulletSpeed = 20f;
    public static readonly Color32 SystemColor = new(255, 200, 0, 255), PlayerColor = new(255, 255, 255, 255);
    public readonly NetworkManager Network;
    public readonly FacepunchTransport Transport;
    public readonly CinemachineFreeLook FreeLook;
    public readonly SteamCallbacksManager Steam;
    public readonly TMP_InputField Field;
    private readonly GameObject mainCamera, container;

    public Scene()
    {
        // Engine state is static, so the objects left by an earlier Scene are destroyed first.
        Engine.Clear();
        Network = new GameObject().AddComponent<NetworkManager>();
        Transport = Network.gameObject.AddComponent<FacepunchTransport>();
        mainCamera = new GameObject { tag = "MainCamera" };
        FreeLook = new GameObject().AddComponent<CinemachineFreeLook>();

        GameObject bullet = Prefab();
        bullet.AddComponent<NetworkObject>();
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<BulletScript>();
        GameObject player = Prefab();
        player.AddComponent<CharacterController>();
        player.AddComponent<NetworkObject>();
        // Field names must match exactly and be non-public; a name that is not found makes
        // GetField return null and SetValue throw.
        Set(player.AddComponent<PlayerScript>(), "myCamera", FreeLook);
        BulletsSpawner spawner = player.AddComponent<BulletsSpawner>();
        Set(spawner, "BullerPrefab", bullet);
        Set(spawner, "speed", BulletSpeed);
        Network.PlayerPrefab = player;

        Field = new GameObject().AddComponent<TMP_InputField>();
        GameObject message = Prefab();
        message.AddComponent<TextMeshProUGUI>();
        ChatManager chat = new GameObject().AddComponent<ChatManager>();
        Set(chat, "Scrollbar", new GameObject().AddComponent<Scrollbar>());
        Set(chat, "_messagesContainer", container = new GameObject());
        Set(chat, "_messageInputField", Field);
        Set(chat, "_systemTextcolor", SystemColor);
        Set(chat, "_playerTextcolor", PlayerColor);
        Set(chat, "_messagePrefab", message);

        Steam = new GameObject().AddComponent<SteamCallbacksManager>();
        new GameObject().AddComponent<EventSystem>();
        // Runs one frame so each active behaviour gets its Start before the first command.
        Engine.Step(DeltaTime);
    }

    public PlayerScript Player => UnityEngine.Object.FindObjectsOfType<PlayerScript>().FirstOrDefault();
    public BulletScript[] Bullets => UnityEngine.Object.FindObjectsOfType<BulletScript>();
    public TextMeshProUGUI[] Lines => container.transform.Cast<Transform>().Select(t => t.GetComponent<TextMeshProUGUI>()).ToArray();

    public void Run(string line)
    {
        // Splits into at most three parts, so "say Ann hi there" gives word[^1] == "hi there".
        string[] word = line.Split(' ', 3);
        // While the input field is active, every line except "enter" or "quit" counts as typed
        // text; for example, "hello" gives the key "text".
        string key = Field.gameObject.activeSelf && line is not ("enter" or "quit") ? "text" : word[0];
        // With no argument, "w" moves for one frame.
        string arg = word.Length > 1 ? word[1] : "1";
        Lobby lobby = Steam.CurrentLobby ?? default;
        Friend friend = new Friend(arg);
        // "w 30" runs 30 frames. Any other key runs one frame after its action, unless "wait"
        // changes the count.
        int frames = key is "w" or "a" or "s" or "d" ? int.Parse(arg) : 1;
        switch (key)
        {
            // Returns before any frame is stepped.
            case "quit": Application.Quit(); return;
            case "text": Field.text = line; break;
            case "host": Steam.StartHost(); break;
            case "look": mainCamera.transform.rotation = Quaternion.Euler(0f, float.Parse(arg), 0f); break;
            // "wait 4.9" gives round(4.9 / 0.02) = 245 frames.
            case "wait": frames = (int)MathF.Round(float.Parse(arg) / DeltaTime); break;
            case "joined": SteamMatchmaking.OnLobbyMemberJoined(lobby, friend); break;
            case "left": SteamMatchmaking.OnLobbyMemberLeave(lobby, friend); break;
            case "invite": SteamMatchmaking.OnLobbyInvite(friend, lobby); break;
            case "say": SteamMatchmaking.OnChatMessage(lobby, friend, word[^1]); break;
            // "join 7 42" joins lobby 7 and asks for Steam id 42. "join 7" alone would use 7 for
            // both values.
            case "join": SteamFriends.OnGameLobbyJoinRequested(new Lobby(ulong.Parse(arg)), ulong.Parse(word[^1])); break;
        }
        for (int i = 0; i < frames; i++)
        {
            // GetAxisRaw reads "Vertical" as +1 and "-Vertical" as -1. "shoot" presses mouse
            // button 1, and "enter" is the Return key name. Other commands step with no input.
            Engine.Step(DeltaTime, key switch { "w" => "Vertical", "s" => "-Vertical", "d" => "Horizontal", "a" => "-Horizontal", "shoot" => "Mouse1", "enter" => "Return", _ => "" });
        }
    }

    // Inactive, so that only its copies run.
    private static GameObject Prefab()
    {
        GameObject prefab = new GameObject();
        prefab.SetActive(false);
        return prefab;
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
