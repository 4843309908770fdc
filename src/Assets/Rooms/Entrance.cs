/*
 * Stores an entrance's on/off state in its Image colour. OnClick toggles between opaque and fully
 * transparent white, IsActive reads opaque as on, and Start clears it to off.
 */
using UnityEngine;

public class Entrance : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    public void OnClick()
    {
        if (gameObject.GetComponent<UnityEngine.UI.Image>().color == new Color(1, 1, 1, 1))
        {
            gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
        } else
        {
            gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
        }
    }

    public bool IsActive()
    {
        return gameObject.GetComponent<UnityEngine.UI.Image>().color == new Color(1, 1, 1, 1);
    }

    public void Reset()
    {
        gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
    }
}
