/*
 * Pairs a world object with its map object; AnythingNull turns true once either is null or
 * destroyed.
 */
using UnityEngine;

public class MapElement{

    public readonly GameObject World;
    public readonly GameObject Map;

    public bool AnythingNull
    {
        get
        {
            return World == null || Map == null;
        }
    }
    public MapElement(GameObject worldGameObject, GameObject mapGameObject)
    {
        World = worldGameObject;
        Map = mapGameObject;
    }
}
