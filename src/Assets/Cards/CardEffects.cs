/*
 * Picks random distinct effect prefabs when the card starts, stacks their instances under the card
 * and relays selection and deselection to each one's EffectUI. The other methods rely on Start
 * having filled effectReference.
 */
using UnityEngine;

public class CardEffects : MonoBehaviour
{
    public GameObject[] effects;
    private GameObject[] effectReference;
    public int maxNumberOfEffects = 3;
    private int heighDisplacement = 40;
    public bool[] include;
    // Start is called before the first frame update
    void Start()
    {
        include = new bool[effects.Length];
        // Integer Range excludes the upper bound, so the default of 3 yields 0, 1 or 2 effects.
        int numberOfEffects = Random.Range(0, maxNumberOfEffects);

        effectReference = new GameObject[numberOfEffects];
        for (int i = 0; i < numberOfEffects; i++)
        {
            int currentEffect = Random.Range(0, effects.Length);
            // Undoing the increment retries an index that is already taken, which keeps a card's
            // effects distinct.
            if (include[currentEffect])
            {
                i--;
                continue;
            }
            include[currentEffect] = true;

            effectReference[i] = Instantiate(effects[currentEffect], transform, false);
            // Slot 2 lands 80 units below slot 0.
            effectReference[i].transform.localPosition = new Vector3(0, - heighDisplacement * i, 0);

            if (effectReference[i].name[0].ToString() == "0" || effectReference[i].name[0].ToString() == "1")
            {
                Destroy(effectReference[i].transform.Find("effect stacks").gameObject);
            }
        }
    }

    public void SelectCard()
    {
        foreach(var effect in effectReference)
        {
            effect.GetComponent<EffectUI>().Select();
        }
    }

    public void DeselectCard()
    {
        foreach (var effect in effectReference)
        {
            effect.GetComponent<EffectUI>().Reset();
        }
    }

    public bool AllEffectUsed()
    {
        bool allActive = true;
        foreach (var effect in effectReference)
        {
            // True only when every effect has latched onto a grid cell, and also when the card has
            // no effects.
            allActive = allActive && effect.GetComponent<EffectUI>().GetEffectPosition() != -1;
        }

        return allActive;       
    }
}
