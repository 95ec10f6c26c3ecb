using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules under the match: network sync of each synced component, fire spread, the enemy's steering.
/// </summary>
public class RuleTests
{
    /// <summary>A match on a fixed random sequence and with no enemy ships spawning by themselves.</summary>
    static void Match(int seed)
    {
        Play.Start();
        Random.seed = seed;
        Play.Get<EnemyShipSpawner>("ScriptMaster").enabled = false;
        Play.Match();
    }

    static GameObject Make(string prefab, Vector3 at) =>
        Object.Instantiate(Engine.Prefabs["Prefabs/Game/" + prefab], at, Quaternion.identity);

    static FireBehavior Fire() => Make("Ship/FireObject", Play.Ship.transform.position).GetComponent<FireBehavior>();

    /// <summary>What one object writes, read into the other; the reader takes all of it.</summary>
    static void Sync(object from, object to)
    {
        var written = new PhotonStream(true);
        ((dynamic)from).OnPhotonSerializeView(written, new PhotonMessageInfo());
        var read = new PhotonStream(false, written.ToArray());
        ((dynamic)to).OnPhotonSerializeView(read, new PhotonMessageInfo());
        Assert.Empty(read.ToArray());
    }

    [Fact]
    public void EachSyncedComponentReadsWhatItsTwinWrote()
    {
        Play.Start();
        Play.Match();
        var crew = Make("Ship/Character", Vector3.zero).GetComponent<CharacterBrain>();
        crew.photonView.ownerId = 2;
        var fires = new[] { Fire(), Fire() };
        Play.Do("frames 1");

        Play.Me.transform.localPosition = new Vector3(1, 2);
        Play.Me.transform.localRotation = Quaternion.Euler(0, 0, 90);
        Play.Me.State = BrainState.Rudder;
        Sync(Play.Me, crew);
        Assert.Equal(BrainState.Rudder, crew.State);

        var ship = Make("Ship/Ship", new Vector3(5000, 0)).GetComponent<ShipBrain>();
        Play.Ship.ToggleSail(0);
        Sync(Play.Ship, ship);
        Assert.Equal(new[] { true, true, false }, ship.SailArray);

        var cannon = ship.GetComponentInChildren<CannonBrain>();
        Play.Ship.Cannons[0].FireCanon();
        Sync(Play.Ship.Cannons[0], cannon);
        Assert.False(cannon.CanFire);

        typeof(CollisionFire).GetProperty("Colliding").SetValue(Play.Ship.CollisionFire, true);
        Sync(Play.Ship.CollisionFire, ship.GetComponent<CollisionFire>());
        Assert.True(ship.GetComponent<CollisionFire>().Colliding);

        fires[0].PutOutFireMethod();
        fires[0].PutOutFireMethod();
        Sync(fires[0], fires[1]);

        Play.Do("frames 150");
        Assert.True(crew.transform.localPosition == new Vector3(1, 2));
        Assert.True(crew.transform.localRotation * Vector3.up == Vector3.left);
        Assert.Equal(0.6f, fires[1].transform.localScale.x, 4);
    }

    [Fact]
    public void FireSpreadsUnlessFiveFiresLieWithinItsRadius()
    {
        Match(3);
        Play.Ship.ToggleSail(1);
        var fire = Fire();
        Play.Do("frames 1");
        var list = FireController.ST.FireObjectsList;
        list.Clear();
        bool Allowed() => (bool)typeof(FireBehavior).GetMethod("DistanceCheckMethod", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fire, null);
        void Place(int i, float x) => list[i].transform.position = fire.transform.position + new Vector3(x, 0);

        for (var i = 0; i < 4; i++)
        {
            list.Add(new GameObject("Near"));
            Place(i, i * 0.4f);
        }
        Assert.True(Allowed());
        list.Add(new GameObject("Near"));
        Place(4, 1.9f);
        Assert.False(Allowed());
        Place(1, 2.1f);
        Place(3, -3f);
        Assert.True(Allowed());

        // The master tries once a second, with a chance that grows each miss.
        list.Clear();
        Play.Do("frames 45");
        Assert.Equal(1, Play.Ship.ShipCondition.FireCount);
        Play.Do("frames 500");
        Assert.True(Play.Ship.ShipCondition.FireCount > 1);
    }

    [Fact]
    public void EnemyTurnsFromRocksAheadAndChasesWithFullSailsOnlyWhenFacingItsTarget()
    {
        Match(5);
        GameManager.ST.SpawnEnemyShip(new Vector3(2000, 0));
        var ai = Play.Get<ShipBrain>("AIShip(Clone)");
        var rock = new GameObject("Rock") { tag = "WorldObject", layer = 8 };
        var collider = rock.AddComponent<CircleCollider2D>();
        collider.radius = 10;
        collider.isTrigger = true;

        // The enemy at (2000, 0) facing up, the player and the rock placed; its sails after a second.
        bool[] Steer(float playerX, float playerY, float rockX, float rockY)
        {
            ai.transform.position = new Vector3(2000, 0);
            ai.transform.rotation = Quaternion.identity;
            Play.Ship.transform.position = new Vector3(playerX, playerY);
            rock.transform.position = new Vector3(rockX, rockY);
            Play.Do("frames 50");
            return ai.SailArray;
        }

        // A rock ahead: sails down, turning left (Rotate(1)), though the player lies straight ahead.
        Assert.Equal(new[] { false, false, false }, Steer(2000, 200, 2000, 40));
        Assert.True(ai.transform.up.x < -0.02f);
        // A clear way to the player straight ahead: all sails up.
        Assert.Equal(new[] { true, true, true }, Steer(2000, 200, 3000, 0));
        // The player far to the right: sails down, turning right (clockwise).
        Assert.Equal(new[] { false, false, false }, Steer(2200, 0, 3000, 0));
        Assert.True(ai.transform.up.x > 0.02f);
        // The rock between it and the player, not ahead: one sail.
        Assert.Equal(new[] { true, false, false }, Steer(2200, 0, 2030, 0));
    }
}
