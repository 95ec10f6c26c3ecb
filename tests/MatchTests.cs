/*
 * Drives whole matches through the host: each test calls Play.Start and Play.Match, then moves
 * time and input with Play.Do commands (frames, press, hold, release, click, type, peer, show).
 * Results are read straight from scene objects, their components and the game's singletons. Frame
 * counts in the commands set the timings the assertions rely on, so changing one shifts which
 * state is seen. The helpers spawn cannon balls through PhotonNetwork.Instantiate and add a second
 * crew member, owned by another peer, to hold a station.
 */
using System.Linq;
using FrigateFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The match (crew, sails, rudder, navigator, cannons, fires, enemy ships, losing, winning, a player leaving)
/// and sound effects, through the host's scenes and prefabs.
/// </summary>
public class MatchTests
{
    /// <summary>
    /// Counts by exact name, so "X(Clone)" matches only copies made by Instantiate, which
    /// Engine.Clone names that way.
    /// </summary>
    static int Count(string name) => Engine.Objects.Count(o => o.name == name);

    /// <summary>
    /// The tests pass true for a ball meant to hit an enemy ship and false for one meant to hit the
    /// player's own ship.
    /// </summary>
    static GameObject Bullet(bool player, Vector3 position) =>
        PhotonNetwork.Instantiate("Prefabs/Game/Ship/CannonBullet", position, Quaternion.identity, 0, new object[] { player });

    /// <summary>Another crew member's character, owned by the peer P2.</summary>
    static CharacterBrain OtherCrew()
    {
        var other = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Game/Ship/Character"));
        other.GetComponent<PhotonView>().ownerId = 2;
        Play.Do("frames 1");
        return other.GetComponent<CharacterBrain>();
    }

    [Fact]
    public void CrewWalksFacingItsWayWithHintAndRankSpriteAndIsResetFarOut()
    {
        Play.Start();
        Play.Match();
        var me = Play.Me.transform;
        Assert.Same(GameData.GetType("Character")[1].Get<Sprite>("sprite"), me.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(Vector3.zero, me.FindChild("Hint").localScale);

        Play.Walk(1f, 1.5f);
        Assert.InRange(Vector3.Distance(new Vector3(0f, 1.5f), me.localPosition), 0f, 0.01f);
        Assert.Equal(0f, me.localRotation.zAngle, 1);
        Play.Walk(-0.5f, 0f);
        Assert.Equal(90f, me.localRotation.zAngle, 1);
        Assert.Equal(Vector3.one, me.FindChild("Hint").localScale);

        // At 21.1 units out, a single frame is enough to put the character back at the origin.
        me.localPosition = new Vector3(0f, 21.1f);
        Play.Do("frames 1");
        Assert.True(Vector3.zero == me.localPosition);
    }

    [Fact]
    public void UseAtASailTogglesItSettingSpeedTurnRateAndSprite()
    {
        Play.Start();
        Play.Match();
        Play.WalkTo("Sail0");
        Play.Do("press E");
        // Sail 1 was already open, so opening sail 0 leaves two of three open, which gives speed
        // 10 and turn rate 6.
        Assert.Equal(new[] { true, true, false }, Play.Ship.SailArray);
        Assert.Equal(10f, Play.Ship.MaxSpeed);
        Assert.Equal(6f, Play.Ship.MaxRotation);
        Assert.Equal("SailOpen", Play.Get<SpriteRenderer>("Sail0").sprite.name);

        // 250 frames are enough for the speed to build up to its maximum, 10 at one decimal place.
        Play.Do("frames 250");
        Assert.Equal(10f, Play.Ship.CurrentSpeed, 1);
        Play.Do("press E");
        Assert.Equal(new[] { false, true, false }, Play.Ship.SailArray);
        Assert.Equal("SailClosed", Play.Get<SpriteRenderer>("Sail0").sprite.name);
    }

    [Fact]
    public void RudderSteersWithOneHelmsmanAtATime()
    {
        Play.Start();
        Play.Match();
        var other = OtherCrew();
        other.State = BrainState.Rudder;
        Play.WalkTo("Rudder");
        // With the other character on the rudder the station is taken, so the press leaves the
        // player in Normal.
        Play.Do("press E");
        Assert.Equal(BrainState.Normal, Play.Me.State);

        other.State = BrainState.Normal;
        var heading = Play.Ship.transform.rotation.zAngle;
        Play.Do("press E", "hold A", "frames 50", "release A");
        Assert.Equal(BrainState.Rudder, Play.Me.State);
        // The heading change is taken modulo 360 so that wrap-around counts: from 358 to 4 degrees
        // gives (4 - 358 + 360) % 360 = 6, inside 5 to 10.
        Assert.InRange((Play.Ship.transform.rotation.zAngle - heading + 360f) % 360f, 5f, 10f);
        Play.Do("press S");
        Assert.Equal(BrainState.Normal, Play.Me.State);
    }

    [Fact]
    public void NavigatorTurnsTheMapOnPansZoomsClampsAndOffAgain()
    {
        Play.Start();
        Play.Match();
        var other = OtherCrew();
        other.State = BrainState.Navigator;
        Play.WalkTo("Navigator");
        var map = Play.Get<Camera>("MapCamera");
        // As at the rudder, the navigator station is held by the other character, so the map
        // camera stays off.
        Play.Do("press E", "frames 1");
        Assert.False(map.enabled);

        other.State = BrainState.Normal;
        Play.Do("press E", "frames 1");
        Assert.True(map.enabled);
        Assert.True(Play.Get<Image>("MapImage").enabled);
        Play.Do("hold W Q", "frames 25", "release W Q");
        Assert.True(map.transform.position.y > 0.5f);
        Assert.True(map.orthographicSize < 10f);
        // A map camera put at x 900 is pulled back to 600 within one frame, the clamp edge on that
        // side.
        map.transform.position = new Vector3(900f, 0f, -10f);
        Play.Do("frames 1");
        Assert.Equal(600f, map.transform.position.x);

        Play.Do("press E", "frames 1");
        Assert.False(map.enabled);
        Assert.Equal(BrainState.Normal, Play.Me.State);
    }

    [Fact]
    public void UseAtACannonFiresItsGroupShakesTheCameraAndCoolsDown()
    {
        Play.Start();
        Play.Match();
        Play.WalkTo("Cannon0");
        var camera = Camera.main.transform;
        var rest = camera.localPosition;
        // Cannon1 switching to CannonOff along with Cannon0 shows that the two balls come from the
        // group of cannons 0 and 1, while Cannon2 stays ready. Six frames give the shake time to
        // move the camera off its rest position.
        Play.Do("press E", "frames 6");
        Assert.Equal(2, Count("CannonBullet(Clone)"));
        Assert.NotEqual(rest, camera.localPosition);
        Assert.DoesNotContain(Play.Log, l => l.StartsWith("Error"));
        Assert.Equal("CannonOff", Play.Get<SpriteRenderer>("Cannon1").sprite.name);
        Assert.Equal("CannonOn", Play.Get<SpriteRenderer>("Cannon2").sprite.name);

        // The second press falls in the cool-down. 62 frames later no ball remains, and Cannon0
        // shows CannonOn again within 200 more frames.
        Play.Do("press E", "frames 62");
        Assert.Equal(0, Count("CannonBullet(Clone)"));
        Play.Do("frames 200");
        Assert.Equal("CannonOn", Play.Get<SpriteRenderer>("Cannon0").sprite.name);
    }

    [Fact]
    public void EnemyBallsAndCollisionsStartFiresThatUseThenPutsOut()
    {
        Play.Start();
        Play.Match();
        // Fixing the seed makes the random draws of the following steps repeatable.
        Random.seed = 3;
        var ship = Play.Ship.transform;
        Bullet(false, ship.position);
        Play.Do("frames 2");
        Assert.Equal(0, Count("CannonBullet(Clone)"));
        var fire = Play.Ship.GetComponentInChildren<FireBehavior>();
        Assert.Equal(1, Play.Ship.ShipCondition.FireCount);
        // With one fire the bar reads 1 - 1/30 ≈ 0.9667, a thirtieth per fire, in line with thirty
        // fires sinking the ship in a later test.
        Assert.Equal(1f - 1f / 30f, Play.Get<RectTransform>("ConditionBar").anchorMax.x, 4);

        Play.WalkTo(fire.name);
        // Each use shrinks the fire: after four its scale is 0.2, and the fifth destroys it, so it
        // compares equal to null.
        Play.Do("press E", "press E", "press E", "press E");
        Assert.Equal(0.2f, fire.transform.localScale.x, 4);
        Play.Do("press E");
        Assert.True(fire == null);

        // A trigger circle of the default radius 0.5, on layer 8 and tagged WorldObject, is put on
        // the ship's position. Its first fire is there by frame 3, and a second comes between
        // frames 21 and 25 of contact.
        var rock = new GameObject("Rock") { tag = "WorldObject", layer = 8 };
        rock.AddComponent<CircleCollider2D>().isTrigger = true;
        rock.transform.position = ship.position;
        Play.Do("frames 3");
        Assert.Equal(1, Play.Ship.ShipCondition.FireCount);
        Play.Do("frames 18");
        Assert.Equal(1, Play.Ship.ShipCondition.FireCount);
        Play.Do("frames 4");
        Assert.Equal(2, Play.Ship.ShipCondition.FireCount);
    }

    [Fact]
    public void EnemiesComeFireWhenAimedTakeHitsAndSink()
    {
        Play.Start();
        Play.Match();
        // Waits up to 22 × 25 = 550 frames, stopping as soon as an enemy ship exists; it appears
        // 140 to 160 units away.
        for (var i = 0; i < 22 && Count("AIShip(Clone)") == 0; i++) Play.Do("frames 25");
        var enemy = GameObject.Find("AIShip(Clone)").GetComponent<ShipAI>();
        Assert.InRange(Vector3.Distance(enemy.transform.position, Play.Ship.transform.position), 140f, 160f);

        // Placed 20 units to the right and unrotated, the enemy has the player's ship in its aim
        // and fires two balls within 7 frames.
        enemy.transform.position = Play.Ship.transform.position + new Vector3(20f, 0f);
        enemy.transform.rotation = Quaternion.identity;
        Play.Do("frames 7");
        var balls = Engine.Objects.Select(o => o.GetComponent<CannonBullet>()).Where(b => b != null).ToList();
        Assert.Equal(2, balls.Count);
        Assert.All(balls, b => Assert.False(b.IsPlayerCannonBall));

        enemy.transform.position = Play.Ship.transform.position + new Vector3(100f, 0f);
        Bullet(true, enemy.transform.position);
        Play.Do("frames 2");
        Assert.Equal(14f, enemy.HP);
        Assert.Same(enemy.transform, GameObject.Find("FakeFire(Clone)").transform.parent);

        // Setting HP to 0 directly is enough for the enemy to be destroyed in the next frame,
        // leaving one DeathSystem.
        enemy.HP = 0;
        Play.Do("frames 1");
        Assert.True(enemy == null);
        Assert.Equal(1, Count("DeathSystem(Clone)"));
        // An enemy spawned 400 units away is gone two frames later, leaving no AIShip at all.
        GameManager.ST.SpawnEnemyShip(Play.Ship.transform.position + new Vector3(400f, 0f));
        Play.Do("frames 2");
        Assert.Equal(0, Count("AIShip(Clone)"));
    }

    [Fact]
    public void ThirtyFiresSinkTheShipAndTheLobbySaysLostFourSecondsLater()
    {
        Play.Start();
        Play.Match();
        // A spawn on a crowded deck can find no free spot, so spawning goes on until thirty fires stand.
        while (FireController.ST.FireObjectsList.Count < 30) FireController.ST.SpawnMethod();
        // Two frames after the thirtieth fire, the ship is destroyed.
        Play.Do("frames 2");
        Assert.True(Play.Ship == null);
        Assert.Equal(1, Count("DeathSystem(Clone)"));
        // The Game screen still shows 192 frames after the fires were set, and the lobby replaces
        // it by frame 202.
        Assert.StartsWith("Screens: Game\n", Play.Do("frames 190", "show"));
        var shown = Play.Do("frames 10", "show");
        Assert.StartsWith("Screens: Lobby, YouLost\n", shown);
        Assert.Contains("YouLostText: You lost!", shown);
        Assert.Equal(0, Count("Character(Clone)"));
    }

    [Fact]
    public void ReachingTheGoalWinsAndReopensTheRoom()
    {
        Play.Start();
        Play.Match();
        // The goal is moved 9 units above the ship. The win screen shows a frame later, and the
        // room is open again.
        GameObject.Find("goal(Clone)").transform.position = Play.Ship.transform.position + new Vector3(0f, 9f);
        Play.Do("frames 1");
        Assert.StartsWith("Screens: Lobby, YouWin\n", Play.Do("frames 1", "show"));
        Assert.True(PhotonNetwork.room.open);
        Assert.Null(GameObject.Find("goal(Clone)"));
    }

    [Fact]
    public void APlayerLeavingEndsTheMatch()
    {
        Play.Start();
        Play.Match();
        // A peer leaving mid-match sends the host back to the server browser with the Disconnected
        // screen, out of the room and with the ship gone.
        Assert.StartsWith("Screens: ServerBrowser, Disconnected\n", Play.Do("peer leave Cove P3", "frames 2", "show"));
        Assert.False(PhotonNetwork.inRoom);
        Assert.Null(GameObject.Find("Ship(Clone)"));

        // The own connection lost mid-match ends it here too, and a new room is not cut short by it.
        Play.Start();
        Play.Match();
        PhotonNetwork.LeaveRoom();
        Assert.StartsWith("Screens: ServerBrowser, Disconnected\n", Play.Do("frames 2", "show"));
        Assert.DoesNotContain(Play.Log, line => line.StartsWith("Exception"));
        Play.Do("click DisconnectedOk", "click OpenCreateRoom", "type RoomName Bay", "click Create");
        Assert.StartsWith("Screens: Lobby\n", Play.Do("frames 2", "show"));
    }

    [Fact]
    public void SoundEffectsPlayOnAnObjectOrAtAPointUntilTheirClipEnds()
    {
        Play.Start();
        Play.Match();
        var ambience = Play.Ship.transform.FindChild("SoundEffect Ambience").GetComponent<AudioSource>();
        Assert.True(ambience.isPlaying);
        Assert.Equal(0.3f, ambience.volume);

        // A ball at x 700, away from the ship, makes its cannon sound at that point with no
        // parent. 100 frames later both sounds compare equal to null, destroyed once their clips
        // have ended.
        var ball = Bullet(true, new Vector3(700f, 0f));
        Play.Do("frames 1");
        var shot = GameObject.Find("SoundEffect Cannon");
        Assert.Equal(new Vector3(700f, 0f), shot.transform.position);
        Assert.Null(shot.transform.parent);
        Play.Do("frames 100");
        Assert.True(shot == null && ambience == null);
    }
}
