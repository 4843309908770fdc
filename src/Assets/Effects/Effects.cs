/*
 * Marks an effect object that destroys itself when something named "Player 2" enters its trigger,
 * but only after RoomPlaced has been called. At start it sets its world rotation back to identity
 * at the end of the first frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Effects : MonoBehaviour
{
    public short energyReduction;
    public short maxEnergyReduction;
    private bool roomIsPlaced;
    // Start is called before the first frame update
    void Start()
    {
        ResetRotation();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {        
        if (!roomIsPlaced)
        {
            return;
        }

        if (other.name != "Player 2") {
            return;
        }
        Destroy(gameObject);
    }

    public void AddEffectUI()
    {
        // The object's name must start with a digit, which is parsed as the short passed to
        // AddEffectServerRpc.
        GameObject.Find("Champion UI").GetComponent<HeroUI>().AddEffectServerRpc(short.Parse(gameObject.name[0].ToString()));
    }

    public void RoomPlaced()
    {
        roomIsPlaced = true;
    }

    public void ResetRotation()
    {
        StartCoroutine(LateResetRotation());
    }

    IEnumerator LateResetRotation()
    {
        yield return new WaitForEndOfFrame();
        transform.rotation = Quaternion.identity;
    }
}
