/*
 * Attaches this object, with zero local rotation, under the PhotonView whose ID is the first
 * instantiation-data entry. When no such view exists, the owning client destroys it.
 */
using UnityEngine;
using FrigateFramework;

public class FakeFireBehaviour : Photon.MonoBehaviour {

    // Use this for initialization
    void Start() {
        if (photonView.instantiationData != null && photonView.instantiationData.Length > 0 && PhotonView.Find((int)photonView.instantiationData[0]) != null) {
            transform.parent = PhotonView.Find((int)photonView.instantiationData[0]).transform;
            transform.localRotation = Quaternion.identity;
        }
        else if (photonView.isMine){
            photonView.TransferOwnership(PhotonNetwork.player);
            PhotonNetwork.Destroy(photonView);
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
