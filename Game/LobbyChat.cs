/*
 * Lobby chat: Enter sends the input text by RPC to every client, the sender included. Each client
 * appends "name: message" to its own history, keeps only the newest NumberOfMaxMessages entries
 * and rewrites the whole chat window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyChat : Photon.MonoBehaviour {
    private InputField ChatSender;
    private InputField ChatWindow;
    public int NumberOfMaxMessages = 20;
    private readonly List<string> chatMessages = new List<string>();

    private void Awake()
    {
        ChatSender = GameObject.Find("ChatSender").GetComponent<InputField>();
        ChatWindow = GameObject.Find("ChatWindow").GetComponent<InputField>();
    }

    private void Update () 
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            SendMessage();
        }
    }

    public void SendMessage()
    {
        // Empty input is ignored, so pressing Enter on an empty box sends nothing.
        if (string.IsNullOrEmpty(ChatSender.text))
        {
            return;
        }

        photonView.RPC("SyncMessage", PhotonTargets.All, PhotonNetwork.playerName, ChatSender.text);
        ChatSender.text = string.Empty;
    }

    private void UpdateChatContents() 
    {
        ChatWindow.text = string.Empty;

        foreach (var chatMessage in chatMessages) 
        {
            ChatWindow.text += chatMessage + "\n";
        }
    }

    [PunRPC]
    private void SyncMessage(string name, string msg) 
    {
        chatMessages.Add(name + ": " + msg);

        // Each call adds one message, so dropping the oldest one keeps the count at the limit.
        if (chatMessages.Count > NumberOfMaxMessages) 
            chatMessages.RemoveAt(0); 
        UpdateChatContents();
    }
}
