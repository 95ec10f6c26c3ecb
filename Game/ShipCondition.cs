/*
 * Derives the ship's condition from the number of FireBehavior components under it; with MaxFires
 * 30, 15 fires give 0.5. Once the condition reaches zero, the master client calls LoseGame every
 * frame.
 */
using UnityEngine;

public class ShipCondition : MonoBehaviour
{
    public int MaxFires = 30;

    public float CurrentConditionFraction { get { return 1 - FireCount/(float)MaxFires; } }

    public int FireCount { get { return GetComponentsInChildren<FireBehavior>().Length; } }

    private void Start()
    {

    }

    private void Update()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (CurrentConditionFraction <= 0.0001f)
            {
                GameManager.ST.LoseGame();
            }
        }
    }
}
