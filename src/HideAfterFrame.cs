/*
 * Flashes the object: on each enable it stays active for secondsToWait seconds and then
 * deactivates itself. Awake forces the renderer on and starts the object hidden.
 */
using UnityEngine;
using System.Collections;

public class HideAfterFrame : MonoBehaviour {

    public float secondsToWait = 0.2f;

    void Awake()
    {
        GetComponent<MeshRenderer>().enabled = true;
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        StartCoroutine(FlashCoroutine());
    }

    IEnumerator FlashCoroutine()
    {
        gameObject.SetActive(true);
        yield return new WaitForSeconds(secondsToWait);
        gameObject.SetActive(false);
    }

}
