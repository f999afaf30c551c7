/*
 * Shows lobby events and chat as lines in a scrolling list, and sends typed text to the lobby
 * chat. Steam matchmaking and friends events are handled only while the component is enabled: they
 * become lines in the system colour, and incoming chat messages become lines in the player colour,
 * prefixed by the sender's name. Return toggles the input field. Opening it gives it focus;
 * closing it sends any non-empty text to the stored lobby, then clears and hides the field.
 */
using TMPro;
using Netcode.Transports.Facepunch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChatManager : MonoBehaviour
{
    [SerializeField]
    private Scrollbar Scrollbar;
    [SerializeField]
    private GameObject _messagesContainer;
    [SerializeField]
    private TMP_InputField _messageInputField;
    [SerializeField]
    private Color32 _systemTextcolor;
    [SerializeField]
    private Color32 _playerTextcolor;
    [SerializeField]
    private GameObject _messagePrefab;
    /// <summary>
    /// Assigned only in OnLobbyEntered; message sending in ToggleChatMessages goes to whatever
    /// lobby this holds at the time.
    /// </summary>
    private Steamworks.Data.Lobby currentLobby;

    private FacepunchTransport transport;

    private void OnEnable()
    {
        // Each subscription here has a matching removal in OnDisable, so a disabled or destroyed
        // instance stops getting Steam callbacks.
        Steamworks.SteamMatchmaking.OnLobbyCreated += OnLobbyCreated;
        Steamworks.SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        Steamworks.SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
        Steamworks.SteamMatchmaking.OnLobbyMemberLeave += OnLobbyMemberLeave;
        Steamworks.SteamMatchmaking.OnLobbyInvite += OnLobbyInvite;
        Steamworks.SteamMatchmaking.OnChatMessage += OnGameMessageReceived;
        Steamworks.SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;
    }

    private void OnDisable()
    {
        Steamworks.SteamMatchmaking.OnLobbyCreated -= OnLobbyCreated;
        Steamworks.SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        Steamworks.SteamMatchmaking.OnLobbyMemberJoined -= OnLobbyMemberJoined;
        Steamworks.SteamMatchmaking.OnLobbyMemberLeave -= OnLobbyMemberLeave;
        Steamworks.SteamMatchmaking.OnLobbyInvite -= OnLobbyInvite;
        Steamworks.SteamMatchmaking.OnChatMessage -= OnGameMessageReceived;
        Steamworks.SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
    }

    private void Start()
    {
        transport = Unity.Netcode.NetworkManager.Singleton.GetComponent<FacepunchTransport>();
        // Blanks the text on the prefab itself, so every instantiated line starts empty before its
        // text is set. The input field starts hidden until Return is first pressed.
        _messagePrefab.GetComponent<TextMeshProUGUI>().text = "";
        _messageInputField.gameObject.SetActive(false);
    }

    private void SendSystemMessage(string msg)
    {
        // Each message becomes a new child of the container, and the scrollbar is reset to 0 so
        // the view jumps to that end.
        var _message = Instantiate(_messagePrefab, _messagesContainer.transform);
        _message.GetComponent<TextMeshProUGUI>().text = msg;
        _message.GetComponent<TextMeshProUGUI>().color = _systemTextcolor;
        Scrollbar.value = 0;
    }

    private void SendPlayerMessage(string msg, Steamworks.Friend friend)
    {
        var _message = Instantiate(_messagePrefab, _messagesContainer.transform);
        _message.GetComponent<TextMeshProUGUI>().text = friend.Name + ": " + msg;
        _message.GetComponent<TextMeshProUGUI>().color = _playerTextcolor;
        Scrollbar.value = 0;
    }

    private void OnGameLobbyJoinRequested(Steamworks.Data.Lobby lobby, Steamworks.SteamId id)
    {
        SendSystemMessage(" You are trying to connect to a lobby.");
    }

    private void OnGameMessageReceived(Steamworks.Data.Lobby lobby, Steamworks.Friend friend, string msg)
    {
        SendPlayerMessage(msg, friend);
    }

    private void OnLobbyInvite(Steamworks.Friend friend, Steamworks.Data.Lobby lobby)
    {
        SendSystemMessage(friend.Name + " invited you to their lobby  ");
    }

    private void OnLobbyMemberLeave(Steamworks.Data.Lobby lobby, Steamworks.Friend friend)
    {
        SendSystemMessage(friend.Name + " Left the lobby");
    }

    private void OnLobbyMemberJoined(Steamworks.Data.Lobby lobby, Steamworks.Friend friend)
    {
        SendSystemMessage(friend.Name + " joined the lobby");
    }

    private void OnLobbyEntered(Steamworks.Data.Lobby lobby)
    {
        currentLobby = lobby;
        SendSystemMessage("You joined the lobby");
    }

    private void OnLobbyCreated(Steamworks.Result result, Steamworks.Data.Lobby lobby)
    {
        // A failed creation is ignored here and adds no line to the chat.
        if(result!=Steamworks.Result.OK)
        {
            return;
        }
        SendSystemMessage("Lobby has been created");
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Return))
        {
            ToggleChatMessages();
        }
    }

    private void ToggleChatMessages()
    {
        // If the field is open, Return submits: empty text only closes the field, while other text
        // is sent to currentLobby and cleared before the field hides.
        if(_messageInputField.gameObject.activeSelf)
        {
            if(!string.IsNullOrEmpty(_messageInputField.text))
            {
                currentLobby.SendChatString(_messageInputField.text);
                _messageInputField.text = "";
            }
            
            _messageInputField.gameObject.SetActive(false);
            // Clearing the selection takes keyboard focus off the field, so later key presses no
            // longer type into it.
            EventSystem.current.SetSelectedGameObject(null);
        }
        else
        {
            _messageInputField.gameObject.SetActive(true);
            // Selecting the field on open lets the player type at once without clicking it.
            EventSystem.current.SetSelectedGameObject(_messageInputField.gameObject);
        }

    }
}
