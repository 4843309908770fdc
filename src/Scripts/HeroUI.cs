/*
 * Shows a hero's energy bar and a row of status-effect icons, kept the same on every client. Start
 * caches the bar's width and builds one hidden icon per prefab. SetEnergy uses that cached width,
 * so it relies on Start having run first. Any client may call the two server RPCs, and the server
 * relays each one to all clients. Each client then updates the icon's stack text and lays out the
 * visible icons again.
 */
using Unity.Netcode;
using UnityEngine;
using TMPro;

public class HeroUI : NetworkBehaviour
{
    public GameObject[] effects;
    private GameObject[] effectsArray;

    private int effectSpacing = 70;
    private float effectScale = 2;
    /// <summary>
    /// Full-energy width of "bar", read once in Start.
    /// </summary>
    private float originalScale;

    void Start()
    {
        originalScale = transform.Find("bar").localScale.x;
        effectsArray = new GameObject[effects.Length];

        for (int i = 0; i < effectsArray.Length; i++)
        {
            // Icons are parented under "status" and keep their local transform, so the positions
            // set later are relative to that holder.
            effectsArray[i] = Instantiate(effects[i], transform.Find("status"), false);
            effectsArray[i].transform.localScale = new Vector3(effectScale, effectScale, effectScale);

            //remove edit and insert logic components
            Destroy(effectsArray[i].gameObject.GetComponent<EffectUI>());
            effectsArray[i].gameObject.SetActive(false);
        }
    }

    public void SetEnergy(int energy, int maxEnergy)
    {
        transform.Find("energy").gameObject.GetComponent<TextMeshProUGUI>().SetText(energy.ToString() + "    " + maxEnergy.ToString());
        // Width is the energy fraction of the cached width; for example, 5 of 10 with an original
        // width of 1.2 gives 0.6.
        transform.Find("bar").localScale = new Vector3((float)energy/maxEnergy * originalScale, transform.Find("bar").localScale.y, 0);

    }

    [ServerRpc(RequireOwnership = false)]
    public void AddEffectServerRpc(short effectIndex)
    {
        AddEffectClientRpc(effectIndex);
    }

    [ClientRpc]
    void AddEffectClientRpc(short effectIndex)
    {
        effectsArray[effectIndex].SetActive(true);
        // Indices 0 and 1 carry a stack count in their "effect stacks" text, which must parse as
        // an integer.
        if (effectIndex < 2)
        {
            string stacks = (int.Parse(effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().text) + 1).ToString();
            effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().SetText(stacks);
        }

        // Packs the active icons left to right, effectSpacing apart; with icons 0 and 2 active,
        // they land at x 0 and 70.
        int index = 0;
        foreach (GameObject effect in effectsArray)
        {
            if (effect.activeSelf)
            {
                effect.transform.localPosition = new Vector2(index * effectSpacing, 0);
                index++;
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void DeductEffectServerRpc(short effectIndex)
    {
        DeductEffectClientRpc(effectIndex);
    }

    [ClientRpc]
    void DeductEffectClientRpc(short effectIndex)
    {
        // if stacking
        if (effectIndex < 2)
        {
            int currentEffects = (int.Parse(effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().text) - 1);
            if (currentEffects >= 0)
            {
                effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().SetText(currentEffects.ToString());
            }
            // The icon hides only when the count reaches exactly zero.
            if (currentEffects == 0)
            {
                effectsArray[effectIndex].SetActive(false);
            }
        }
        // if non stacking
        else if (effectIndex == 2)
        {
            effectsArray[effectIndex].SetActive(false);
        }

        int index = 0;
        foreach (GameObject effect in effectsArray)
        {
            if (effect.activeSelf)
            {
                effect.transform.localPosition = new Vector2(index * effectSpacing, 0);
                index++;
            }
        }
    }
}
