/*
 * Builds the game world from one seed, so every client that receives the SpawnMap RPC with that
 * seed creates the same layout. A goal and 100 to 140 elements go to random points in a
 * 1000-by-1000 square. Each element is a rotated world sprite picked by spawn weight, and elements
 * with a collider also get a matching sprite on the map layer. DistanceElements then pushes apart
 * map sprites closer than MinimumDistance and removes elements near the origin. mapElements
 * records every pair so DestroyMap can remove them.
 */
using System.Collections.Generic;
using System.Linq;
using FrigateFramework;
using UnityEngine;

using GameData = FrigateFramework.GameData;

using Random = UnityEngine.Random;

public class MapGenerator : Photon.MonoBehaviour
{
    public static MapGenerator ST;

    private float MinimumDistance = 10f;
    private float MinimumDistanceToOrigin = 35f;
    private Range universeSize = new Range(-500f, 500f);
    private Range displacement = new Range(15f, 30f);
    private Range planetNumber = new Range(100f, 140f);
    private Range parallaxZ = new Range(10f, 100f);

    private void Start()
    {
        if (ST == null)
        {
            ST = this;
        }
    }
    
    private List<MapElement> mapElements;
    private GameDataPointer[] pointers;

    [PunRPC]
    public void SpawnMap(int seed)
    {
        // Seeding Unity's generator makes every later draw in this call (positions, picks,
        // rotations) match across clients given the same seed.
        Random.seed = seed;
        
        // Entries named "default" are left out of the pool.
        pointers = GameData.GetType("MapElement").Where(p => p.ClassName != "default").ToArray();
        
        mapElements = new List<MapElement>();

        SpawnElements();
        DistanceElements();
    }

    /// <summary>
    /// With a radius, retries up to 200 times while a World-layer collider overlaps the circle,
    /// then returns the last try; with radius 0 the first point is taken.
    /// </summary>
    public Vector3 RandomPosition(float radius = 0f)
    {
        Vector3 position;
        var ctr = 0;
        do
        {
            var x = universeSize.RandomFloat();
            var y = universeSize.RandomFloat();
            position = new Vector3(x, y, 0f);

            ctr += 1;
        } while (ctr < 200 && radius > 0.00001f && Physics2D.OverlapCircle(position, radius, LayerMask.GetMask("World")) != null);

        return position;
    }
    
    private void SpawnElements()
    {
        Transform mapTransform = (new GameObject("Map")).transform;
        
        mapTransform.gameObject.layer = LayerMask.NameToLayer("Map");
        
        Transform worldTransform = (new GameObject("World")).transform;
        
        worldTransform.gameObject.layer = LayerMask.NameToLayer("World");

        int planetNumber = this.planetNumber.RandomInt();

        SpawnGoal();
        
        for (var i = 0; i < planetNumber; i++)
        {
            var position = RandomPosition();

            var mapElement = GetRandomMapElement();

            var worldObj = new GameObject("WorldElement" + i);
            worldObj.transform.parent = worldTransform;
            worldObj.transform.position = position;
            worldObj.layer = LayerMask.NameToLayer("World");
            var worldSprite = worldObj.AddComponent<SpriteRenderer>();
            worldSprite.sprite = mapElement.Get<Sprite>("WorldSprite");
            // A draw of 10 to 100 from parallaxZ puts sortingOrder roughly between -990 and -900.
            worldSprite.sortingOrder = parallaxZ.RandomInt() - 1000;
            worldObj.transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
            worldObj.tag = "WorldObject";

            var spawnMap = true;
            
            Collider2D col = null;
            
            // Elements with no known collider type get a depth from the parallax range and no map
            // sprite.
            switch(mapElement.Get<string>("ColliderType"))
            {
                case "circle":
                    col = worldObj.AddComponent<CircleCollider2D>();
                    var radius = mapElement.Get<float>("ColliderSize");
                    if (radius > 0)
                    {
                        worldObj.GetComponent<CircleCollider2D>().radius = radius;
                    }
                    break;
                
                case "box":
                    col = worldObj.AddComponent<BoxCollider2D>();
                    break;
                
                case "poly":
                    col = worldObj.AddComponent<PolygonCollider2D>();
                    break;
                
                default:
                    worldObj.transform.position = new Vector3(position.x, position.y, parallaxZ.RandomFloat());
                    spawnMap = false;
                    break;
            }
            
            if (col != null)
            {
                // Triggers report overlaps without a physical collision response.
                col.isTrigger = true;
            }

            GameObject mapObj = null;
            
            if (spawnMap)
            {
                mapObj = new GameObject("MapElement" + i) {transform = {parent = mapTransform, position = position}, layer = LayerMask.NameToLayer("Map")};
                var mapSprite = mapObj.AddComponent<SpriteRenderer>();
                mapSprite.sprite = mapElement.Get<Sprite>("MapSprite");
            }
            
            // World-only elements are recorded too, with a null map object.
            mapElements.Add(new MapElement(worldObj, mapObj));

            var rotationSpeed = mapElement.Get<float>("RotationSpeed");
            // Very small speeds count as no rotation, so no component is added.
            if (Mathf.Abs(rotationSpeed) > 0.01f)
            {
                worldObj.AddComponent<RotatingObject>().DegreesPerSecond = rotationSpeed;
            }
        }
    }

    private void SpawnGoal()
    {
        var pos = RandomPosition();

        // The goal's world and map objects share one position, and the map copy is not rotated.
        var worldObj = Instantiate(Resources.Load<GameObject>("Prefabs/Game/World/goal"), pos, Quaternion.Euler(0, 0, Random.Range(0f, 360)));
        var mapObj = Instantiate(Resources.Load<GameObject>("Prefabs/Game/World/goalmap"), pos, Quaternion.identity);

        mapElements.Add(new MapElement(worldObj, mapObj));
    }

    private void DistanceElements()
    {
        var minimalDistanceSquared = MinimumDistance * MinimumDistance;

        for (var i = 0; i < mapElements.Count; i++)
        {
            var elem = mapElements[i];

            // Incomplete entries are skipped both as the moved element and as a neighbour.
            if (elem.AnythingNull)
            {
                continue;
            }
            
            foreach (var elem2 in mapElements)
            {
                if (elem2 == elem)
                {
                    continue;
                }
                
                if (elem2.AnythingNull)
                {
                    continue;
                }

                var pos = elem.Map.transform.position;
                var pos2 = elem2.Map.transform.position;

                if (GetSquaredDistance(pos, pos2) < minimalDistanceSquared)
                {
                    // A negative distance makes MoveTowards step away: elements at (0,0) and (5,0)
                    // are 25 apart squared, under 100, so the first moves 15 to 30 units left.
                    pos = Vector3.MoveTowards(pos, pos2, -displacement.RandomFloat());
                    elem.Map.transform.position = pos;
                    // The world object follows in x and y but keeps its parallax depth.
                    elem.World.transform.position = new Vector3(pos.x, pos.y, elem.World.transform.position.z);
                }
            }

            // Keeps the area within 35 units of the origin, where GameManager spawns the player
            // ship, free of elements.
            if ((elem.World.transform.position - Vector3.zero).sqrMagnitude < (MinimumDistanceToOrigin * MinimumDistanceToOrigin)) // Distance Universe -> Origin
            {
                if (elem.Map != null)
                {
                    Destroy(elem.Map);
                }
                if (elem.Map != null)
                {
                    Destroy(elem.World);
                }
                
                mapElements.RemoveAt(i);
                // Stepping back after the removal keeps the next element from being skipped.
                i--;
            }
        }
    }

    private static float GetSquaredDistance(Vector2 pos1, Vector2 pos2)
    {
        return (pos2 - pos1).sqrMagnitude;
    }

    private GameDataPointer GetRandomMapElement()
    {
        // Weights 5, 3 and 2 give a sum of 10. A random value of 0.62 gives item 6. The first
        // weight, 5, is not above 6, so item becomes 1. The second weight, 3, is above 1, so the
        // second entry is returned.
        var sum = pointers.Sum(e => e.Get<int>("SpawnWeight"));
        
        var item = Mathf.RoundToInt(sum * Random.value);
        
        foreach(var e in pointers) // each element has a value for its appearance probability depending on its weight
        {
            var weight = e.Get<int>("SpawnWeight");
            if (weight > item)
            {
                return e;
            }

            item -= weight;
        }

        // Reached when rounding makes item equal to the sum, e.g. with a random value of 1.
        return pointers.Last();
    }

    /// <summary>
    /// Destroys each recorded object that still exists, then empties the list.
    /// </summary>
    public void DestroyMap()
    {
        foreach(var mapElement in mapElements)
        {
            if (mapElement.Map != null)
            {
                Destroy(mapElement.Map);
            }
            if (mapElement.World != null)
            {
                Destroy(mapElement.World);
            }
        }

        mapElements.Clear();
    }
}
