/*
 * Switches the UI panels by key. Start finds each panel object once and stores it under a short
 * key, then calls ShowThese. ShowThese deactivates every panel before activating the requested
 * ones, so each call leaves exactly those visible. ST holds the last started instance as a static
 * handle. Some transitions also act on the network by leaving the current Photon room, or fill in
 * text such as the music credits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuChanger : MonoBehaviour
{
    public static MenuChanger ST;

    private Dictionary<string, GameObject> MenuDictionary;

    private void Start()
    {
        ST = this;
        // GameObject.Find returns only active objects, so each panel must be active in the scene
        // when Start runs; a panel not found is stored as null.
        MenuDictionary = new Dictionary<string, GameObject>
        {
            {"mainMenu", GameObject.Find("MainMenu")},
            {"serverBrowser", GameObject.Find("ServerBrowser")},
            {"currentLobby", GameObject.Find("Lobby")},

            {"createRoom", GameObject.Find("Create Room Win")},
            {"youWin", GameObject.Find("YouWin")},
            {"youLost", GameObject.Find("YouLost")},
            {"game", GameObject.Find("Game")},
            {"disconnected", GameObject.Find("Disconnected")},
            {"joinRoom",  GameObject.Find("JoinRoom")},
            {"hashExplanation",  GameObject.Find("HashExplanation")},
            {"creditsMenu", GameObject.Find("CreditsMenu")},
            {"optionsMenu", GameObject.Find("OptionsMenu")}
        };

        ShowThese("mainMenu");
    }

    // Hide all UI elements.
    private void HideAll()
    {
        foreach (var menu in MenuDictionary)
        {
            menu.Value.SetActive(false);
        }
    }

    // Shows the UI elemements from the list 
    private void ShowThese(params string[] elems)
    {
        HideAll();
        foreach (var name in elems)
        {
            // Unknown keys are skipped without error, so a misspelled key leaves every panel
            // hidden.
            if (MenuDictionary.ContainsKey(name))
            {
                MenuDictionary[name].SetActive(true);
            }
        }
    }

    public void BackToMainMenu()
    {
        
        ShowThese("mainMenu");
    }

    public void BackToServerBrowser()
    {
        ShowThese("serverBrowser");
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    public void StartedGame()
    {
        ShowThese("game");
    }

    public void ShowWonGame()
    {
        ShowThese("currentLobby", "youWin");
    }

    public void ShowLostGame()
    {
        ShowThese("currentLobby", "youLost");
    }

    public void ShowLobby()
    {
        ShowThese("currentLobby");
    }

    public void ShowCreateRoom()
    {
        ShowThese("serverBrowser", "createRoom");
    }
    public void ShowJoinRoom()
    {
        ShowThese("serverBrowser", "joinRoom");
    }

    public void DisconnectedMessage()
    {
        ShowThese("serverBrowser", "disconnected");
        PhotonNetwork.LeaveRoom();
    }

    // explains how the hash number work
    public void ShowHashExplanation()
    {
        ShowThese("serverBrowser", "hashExplanation");
    }

    public void CreditsMenu()
    {
        ShowThese("creditsMenu");
        // The Text is looked up after the panel is activated, because GetComponentInChildren skips
        // inactive objects by default.
        MenuDictionary["creditsMenu"].GetComponentInChildren<Text>().text = Jukebox.ST.GetMusicCreditsString();
    }

    public void OptionsMenu()
    {
        ShowThese("optionsMenu");
    }
}
