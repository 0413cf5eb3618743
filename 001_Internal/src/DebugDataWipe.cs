/*
 * As soon as it wakes, the object survives scene loads and runs a coroutine. The coroutine
 * deactivates every other active GameObject and waits for the end of the frame. It then deletes
 * the "ZooSave" save data and all PlayerPrefs, waits once more and quits the application.
 */
using System;
using System.Collections;
using UnityEngine;

public class DebugDataWipe : CoroutineBehaviour
{
    private Coroutine m_coroutine_data_wipe;

    public DebugDataWipe()
    {
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        this.m_coroutine_data_wipe = null;
    }

    private IEnumerator data_wipe_coroutine()
    {
        // FindObjectsOfType returns only active objects; this object is skipped so the coroutine
        // keeps running.
        GameObject[] all_objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in all_objects)
        {
            if (go != base.gameObject)
            {
                go.SetActive(false);
            }
        }
        yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        // Data is removed only after the frame in which everything else was switched off has
        // ended.
        SaveSystem.delete_all("ZooSave");
        PlayerPrefs.DeleteAll();
        yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        Application.Quit();
        this.m_coroutine_data_wipe = null;
        yield break;
    }

    private void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        this.start_coroutine(this.data_wipe_coroutine(), ref this.m_coroutine_data_wipe);
    }
}
