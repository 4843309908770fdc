/*
 * Plays a sequence of images that each fade in and out, then loads the MainMenu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
    public GameObject[] introSequence;
    private float currentDeg;
    private int index;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            SwapIntro();
        }

        // The phase grows 0.1 degree per frame, so sin reaches full opacity at 90 and falls back
        // to 0 at 180, about 1800 frames per image.
        currentDeg += 0.1f;
        float opacity = Mathf.Sin(Mathf.Deg2Rad * currentDeg);

        introSequence[index].GetComponent<Image>().color = new Color(1, 1, 1, opacity);

        if(currentDeg >= 180)
        {
            SwapIntro();
        }
    }

    void SwapIntro()
    {
        introSequence[index].GetComponent<Image>().color = new Color(1, 1, 1, 0);
        currentDeg = 0;

        // After the last image, whether skipped or faded out, the main menu loads.
        if (index >= introSequence.Length - 1)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            index++;
        }
    }
}
