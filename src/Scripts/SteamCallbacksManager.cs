/*
 * Keeps one persistent object that connects Steam lobbies to Netcode sessions. Hosting creates a
 * lobby for up to five members; when creation succeeds, it starts a Netcode host and makes the
 * lobby friends-only, named and joinable. Joining, including from a friend's join request, points
 * the Facepunch transport at the given Steam id and joins the lobby, and entering a lobby starts a
 * Netcode client. Quitting leaves the current lobby and shuts Netcode down.
 */
using Steamworks;
using Steamworks.Data;
using System;
using System.Collections.Generic;
using Netcode.Transports.Facepunch;
using UnityEngine;

public class SteamCallbacksManager : MonoBehaviour
{
    public static SteamCallbacksManager Instance { get; private set; }
    public List<Lobby> Lobbies { get; private set; } = new List<Lobby>(100);
    public Lobby? CurrentLobby { get; private set; }

    private FacepunchTransport transport;

    private void Awake()
    {
        // A later instance destroys itself and returns before DontDestroyOnLoad, so only the first
        // one persists across scene loads.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
    private void OnEnable()
    {
        // Reads the transport from the NetworkManager singleton, so that singleton must already
        // exist when this component is enabled.
        transport = Unity.Netcode.NetworkManager.Singleton.GetComponent<FacepunchTransport>();

        SteamMatchmaking.OnLobbyCreated += OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;
    }

    void OnDestroy()
    {
        SteamMatchmaking.OnLobbyCreated -= OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
    }

    public async void StartHost()
    {
        // The awaited result is stored as CurrentLobby; starting the host and setting up the lobby
        // happen in OnLobbyCreated.
        CurrentLobby = await SteamMatchmaking.CreateLobbyAsync(5);
    }

    public void StartClient(Lobby lobby, SteamId id)
    {
        Debug.Log("I tried to enter");
        // The target Steam id is set before joining, so the Netcode client started on lobby entry
        // connects to that id.
        transport.targetSteamId = id;
        lobby.Join();
    }

    void OnApplicationQuit()
    {
        Disconnect();
    }

    void Disconnect()
    {
        // The lobby is left even when no NetworkManager remains to shut down.
        CurrentLobby?.Leave();
        if (Unity.Netcode.NetworkManager.Singleton == null)
        {
            return;
        }
        Unity.Netcode.NetworkManager.Singleton.Shutdown();
    }

    private void OnGameLobbyJoinRequested(Lobby lobby, SteamId id)
    {
        Debug.Log("I trend to connect");
        StartClient(lobby, id);
    }

    private void OnLobbyEntered(Lobby lobby)
    {
        Unity.Netcode.NetworkManager.Singleton.StartClient();
        CurrentLobby = lobby;
    }

    private void OnLobbyCreated(Result result, Lobby lobby)
    {
        if (result != Result.OK)
        {
            Debug.LogError($"Lobby couldn't be created!, {result}", this);
            return;
        }
        Unity.Netcode.NetworkManager.Singleton.StartHost();
        lobby.SetFriendsOnly();
        lobby.SetData("name", "Random Cool Lobby");
        lobby.SetJoinable(true);
    }

}
