/*
 * Drives the loading scene: Start loads controls and gets the game data loader, Update advances it
 * and shows its status on the LoadBar, and scene 1 is loaded once loading reports done.
 */
using System.Collections.Generic;
using FrigateFramework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    private Bar bar;
    private IEnumerator<LoadingStatus> loader;
    
    private void Start()
    {
        bar = GameObject.Find("LoadBar").GetComponent<Bar>();
        bar.Display(0f, 1f, string.Empty);

        FrigateFramework.Controls.Load();
        loader = FrigateFramework.GameData.GetLoader();
    }

    private void Update()
    {
        if (!FrigateFramework.GameData.LoadingDone)
        {
            // One step per frame lets the bar redraw between steps.
            loader.MoveNext();
            bar.Display(loader.Current);
        }
        else
        {
            Debug.Log($"Loaded with hash: {FrigateFramework.GameData.Hash:X}");
            SceneManager.LoadScene(1);
        }
    }
}
