/*
 * Drives the game's front end through the host's typed commands and checks the screens, the
 * network room and the music after each step. Each test begins with a fresh host start and then
 * runs commands in order. A "frames N" step advances the game so that queued work has happened
 * before the asserts. The text returned by "show" and "click" is the host's report, and tests
 * match it by prefix or substring. The lobby test relies on the player name outlasting a second
 * start.
 */
using System.Linq;
using FrigateFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Loading, menus, rooms, lobby, chat, launching and music, through the host.
/// </summary>
public class MenuTests
{
    [Fact]
    public void LoadingStepsTheBarLogsTheHashAndOpensTheMainMenu()
    {
        Play.Log.Clear();
        Host.Start();
        // After one frame, the bar should name its current step and be filled to a quarter.
        Play.Do("frames 1");
        var bar = Play.Get<Bar>("LoadBar");
        Assert.Equal("Character", bar.Label.text);
        Assert.Equal(0.25f, bar.Fill.anchorMax.x);

        // One frame plus fourteen makes fifteen, the same count Play.Start uses to reach the main
        // menu.
        Play.Do("frames 14");
        Assert.Contains("Log: Loaded with hash: " + GameData.Hash.ToString("X"), Play.Log);
        Assert.StartsWith("Screens: MainMenu\n", Play.Do("show"));
    }

    [Fact]
    public void MenusShowCreditsSetTheVolumeAndQuit()
    {
        Play.Start();
        Play.Do("click Credits");
        Assert.Contains("Nobody - Placeholder Shanty\n", Play.Get<Text>("Credits").text);
        Assert.Equal(Jukebox.ST.GetMusicCreditsString(), Play.Get<Text>("Credits").text);

        var music = Play.Get<AudioSource>("ScriptMaster");
        var volume = music.volume;
        // The volume setting scales the music's own base volume, so 0.5 halves it.
        Play.Do("click CreditsBack", "click Options", "set Volume 0.5");
        Assert.Equal(volume * 0.5f, music.volume, 4);
        // Going through zero and back to one must restore the base volume, so the scaling cannot
        // be lost or applied twice.
        Play.Do("set Volume 0", "set Volume 1");
        Assert.Equal(volume, music.volume, 4);

        // The hash explanation opens on top of the browser, so both screens are listed.
        Assert.StartsWith("Screens: ServerBrowser, HashExplanation\n", Play.Do("click OptionsBack", "click Play", "click Hash", "show"));
        Assert.StartsWith("Screens: MainMenu\n", Play.Do("click HashOk", "click Back", "show"));
        Play.Do("click Quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BrowserListsAPeersRoomAndJoinsItOnClick()
    {
        Play.Start();
        // The 150 frames let the browser pick up the peer's room before it is shown.
        Play.Do("click Play", "peer room Bay Anne", "frames 150");
        var shown = Play.Do("show");
        Assert.Contains("Name: Bay\nPlayers: 1/3\n", shown);

        shown = Play.Do("click ServerEntry(Clone)", "frames 2", "show");
        Assert.StartsWith("Screens: Lobby\n", shown);
        // Two players: the peer who made the room and this player.
        Assert.Equal(2, PhotonNetwork.room.playerCount);
        // Only the room's creator gets a Launch button.
        Assert.DoesNotContain("Launch", shown);
    }

    [Fact]
    public void RoomsAreCreatedHiddenOrJoinedByName()
    {
        Play.Start();
        Play.Do("click Play", "click OpenCreateRoom", "type RoomName Hidden", "set IsVisible false", "click Create", "frames 2");
        Assert.Equal("Hidden", PhotonNetwork.room.name);
        Assert.False(PhotonNetwork.room.visible);

        Play.Do("click Leave", "peer room Bay Anne", "click OpenJoinRoom", "type JoinRoomName Bay", "click Join", "frames 2");
        Assert.Equal("Bay", PhotonNetwork.room.name);
        Assert.StartsWith("Screens: Lobby\n", Play.Do("show"));
    }

    [Fact]
    public void LobbyNamesThePlayerAndLaunchesOnlyWithThree()
    {
        PlayerPrefs.DeleteAll();
        Play.Start();
        Play.Lobby();
        // With PlayerPrefs cleared, the default name is letters followed by three digits.
        Assert.Matches("^[A-Za-z]+[0-9]{3}$", PhotonNetwork.playerName);
        Play.Do("type NewName Ahab", "click ChangeName");
        // A room with one player shows Launch but will not act on a click.
        Assert.Contains("Launch (not interactable)", Play.Do("show"));
        Assert.Equal("Launch is not interactable\n", Play.Do("click Launch"));

        // With two peers the room holds three players, listed in join order, and Launch loses its
        // "not interactable" mark.
        var shown = Play.Do("peer join Cove P2", "peer join Cove P3", "frames 2", "show");
        Assert.Contains("PlayerEntry(Clone): Ahab\nPlayerEntry(Clone): P2\nPlayerEntry(Clone): P3\n", shown);
        Assert.Contains("Launch,", shown);

        Assert.StartsWith("Screens: ServerBrowser\n", Play.Do("click Leave", "frames 2", "show"));
        Assert.False(PhotonNetwork.inRoom);
        // The name chosen earlier must survive a fresh start.
        Play.Start();
        Play.Lobby();
        Assert.Equal("Ahab", PhotonNetwork.playerName);
    }

    [Fact]
    public void ChatPostsNamedLinesIgnoresEmptyOnesAndKeepsTheNewestTwenty()
    {
        Play.Start();
        Play.Lobby();
        // Return with an empty sender posts nothing.
        Play.Do("type NewName Ahab", "click ChangeName", "press Return");
        var chat = Play.Get<InputField>("ChatWindow");
        Assert.Equal("", chat.text);

        Play.Do("type ChatSender ahoy there", "press Return");
        Assert.Equal("Ahab: ahoy there\n", chat.text);
        Assert.Equal("", Play.Get<InputField>("ChatSender").text);

        // Twenty more lines make twenty-one in all; only the newest twenty stay, so "ahoy there"
        // drops and m1 comes first. Twenty newline-ended lines split into twenty-one parts, hence
        // the minus one.
        for (var i = 1; i <= 20; i++) Play.Do("type ChatSender m" + i, "click Send");
        Assert.Equal(20, chat.text.Split('\n').Length - 1);
        Assert.StartsWith("Ahab: m1\n", chat.text);
    }

    [Fact]
    public void LaunchingSpawnsShipCrewAndMapInAClosedHiddenRoom()
    {
        Play.Start();
        var music = Play.Get<AudioSource>("ScriptMaster");
        var track = music.clip;
        Play.Match();

        Assert.StartsWith("Screens: Game\n", Play.Do("show"));
        Assert.False(PhotonNetwork.room.open);
        Assert.False(PhotonNetwork.room.visible);
        Assert.True(Play.Ship.IsPlayerShip);
        Assert.Same(Play.Ship.transform, Play.Me.transform.parent);
        Assert.NotNull(GameObject.Find("goal(Clone)"));
        // The generated map puts between 60 and 140 objects under World.
        Assert.InRange(GameObject.Find("World").transform.childCount, 60, 140);
        // Within 34 units of the player's ship, the only World-layer collider is the ship itself.
        var near = Physics2D.OverlapCircleAll(Play.Ship.transform.position, 34f, LayerMask.GetMask("World"));
        Assert.Equal(new[] { Play.Ship.gameObject }, near.Select(c => c.gameObject));
        Assert.NotSame(track, music.clip);
    }

    [Fact]
    public void MusicMovesToTheNextTrackAfterEachClipKeepingItsOwnVolume()
    {
        Play.Start();
        Play.Do("click Options", "set Volume 0.5");
        var music = Play.Get<AudioSource>("ScriptMaster");
        // Skips the first Music entry and maps each remaining track's clip to its own volume.
        var tracks = GameData.GetType("Music").Skip(1).ToDictionary(p => p.Get<AudioClip>("Sound"), p => p.Get<float>("Volume"));
        var first = music.clip;

        Play.Do("frames 150");
        Assert.NotSame(first, music.clip);
        Assert.True(music.isPlaying);
        // The played volume is the track's own volume times the 0.5 setting.
        Assert.Equal(tracks[music.clip] * 0.5f, music.volume, 4);
    }
}
