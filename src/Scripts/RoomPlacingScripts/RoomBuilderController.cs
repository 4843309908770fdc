/*
 * Shows the background and button for a card, then routes CreateRoom and right-click cancel to
 * that card's Card component.
 */
using UnityEngine;

public class RoomBuilderController : MonoBehaviour
{
    private GameObject cardReference;
    public GameObject background;
    public GameObject button;

    public void ShowUI(GameObject card)
    {
        // CreateRoom and the right-click check in Update both use this stored card.
        cardReference = card;
        background.SetActive(true);
        button.SetActive(true);
    }

    public void HideUI()
    {
        background.SetActive(false);
        button.SetActive(false);
    }

    public void CreateRoom()
    {
        cardReference.GetComponent<Card>().CreateRoom();
    }

    void Update()
    {   
        if(background.activeSelf && Input.GetMouseButtonDown(1)) {
            cardReference.GetComponent<Card>().CancleSelect();
        }
    }
}
