/*
 * Drives one card in the hand. At start it keeps one randomly chosen room layout and a random
 * entrance count. Each frame it eases its scale up while hovered and back down afterwards. While
 * hovered it reports itself to the CardDeckController on its parent, which calls Move on the other
 * cards to slide them aside. During the player's turn, a click on a Tiles card opens the room
 * builder, and DecayCard counts down until the deck removes the card.
 */
using TMPro;
using UnityEngine;

public class Card : MonoBehaviour
{
    private bool isSelected = false;
    /// <summary>
    /// Both animations step an angle by 1.5 per frame and pass it through Mathf.Sin, so easing from
    /// 0 to 90 degrees takes 60 frames.
    /// </summary>
    private float scaleSpeed = 1.5f;
    private float maxScale = 0.5f;
    private float currentScaleDeg = 0;

    /// <summary>
    /// An angle of 180 is the card's own slot (sin 0); 90 shifts it by +maxPosition and 270 by
    /// -maxPosition.
    /// </summary>
    private float currentDeg = 180;
    private float maxPosition = 200;
    private float moveSpeed = 1.5f;

    private float originalScale;
    private float originalPosition;

    private int decay = 3;
    public GameObject[] roomLayout;
    private GameObject currentRoom;

    int roomNumber;
    int entranceCount;

    // Start is called before the first frame update
    void Start()
    {
        originalScale = transform.localScale.x;
        originalPosition = transform.localPosition.x;

        foreach (GameObject room in roomLayout)
        {
            room.SetActive(false);
        }

        // Random.Range with ints excludes the upper bound, so any layout index can be chosen and
        // the entrance count is 2 or 3.
        roomNumber = Random.Range(0, roomLayout.Length);
        currentRoom = roomLayout[roomNumber];
        currentRoom.SetActive(true);

        entranceCount = Random.Range(2, 4);
        transform.Find("entrance count").GetComponent<TextMeshProUGUI>().SetText(entranceCount.ToString());


        // Only the chosen layout survives, so from here on currentRoom is the only layout
        // reference.
        foreach (GameObject room in roomLayout)
        {
            if (!room.activeSelf)
            {
                Destroy(room);
            }
        }
        roomLayout = null;

        UpdateDecay();
    }

    private void UpdateDecay()
    {
        transform.Find("Decay").GetComponent<TextMeshProUGUI>().SetText(decay.ToString());
    }

    public void SetPosition(Vector3 newPos)
    {
        transform.localPosition = newPos;

        // The new x becomes the base, so Move and ResetPosition offsets stay relative to the new
        // slot.
        originalPosition = transform.localPosition.x;
    }

    public void PointerEnter()
    {
        isSelected = true;
    }

    public void PointerExit()
    {
        transform.parent.gameObject.GetComponent<CardDeckController>().NoCardsSelected();
        isSelected = false;
    }

    public void PointerClick()
    {
        if (!transform.parent.GetComponent<CardDeckController>().IsPlayerTurn())
        {
            return;
        }

        // Clicks only act on Tiles cards, and only while the deck still has tile plays left.
        if (currentRoom.GetComponent<RoomUI>().CardType() == "Tiles" && transform.parent.GetComponent<CardDeckController>().CanPlayTilesCard())
        {
            GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().ShowUI(gameObject);
            currentRoom.GetComponent<RoomUI>().Select();
            transform.Find("Effects").gameObject.GetComponent<CardEffects>().SelectCard();
        } 
    }

    private void Update()
    {
        if (isSelected)
        {
            // The deck is notified every frame of the hover so the neighbouring cards keep
            // sliding, while this card eases back to its own slot.
            transform.parent.gameObject.GetComponent<CardDeckController>().CardSelected(gameObject);
            ResetPosition();
            if (currentScaleDeg < 90)
            {
                currentScaleDeg += scaleSpeed;
                // Example: after 30 frames the angle is 45 and the scale is originalScale + 0.707
                // * 0.5; at 90 the card is 0.5 larger.
                float newScaleX = originalScale + Mathf.Sin(Mathf.Deg2Rad * currentScaleDeg) * maxScale;

                transform.localScale = new Vector3(newScaleX, newScaleX, newScaleX);
            }
            return;
        }

        if (currentScaleDeg > 0)
        {
            currentScaleDeg -= scaleSpeed;
            float newScaleX = originalScale + Mathf.Sin(Mathf.Deg2Rad * currentScaleDeg) * maxScale;
            
            transform.localScale = new Vector3(newScaleX, newScaleX, newScaleX);
        }
    }

    public void Move(Vector2 direction)
    {
        // The exact comparisons mean only Vector2.right and Vector2.left move the card. Steps of
        // 1.5 from 180 land exactly on the 90 and 270 limits.
        if (direction.x == 1 && currentDeg > 90)
        {
            currentDeg -= moveSpeed;
        } else if (direction.x == -1 && currentDeg < 270)
        {
            currentDeg += moveSpeed;
        }

        transform.localPosition = new Vector3(originalPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * maxPosition, transform.localPosition.y, 0);
    }

    public void ResetPosition()
    {
        // The card steps one increment toward 180 per call and settles exactly on it, because
        // every step is 1.5 from a start of 180.
        if (currentDeg > 180)
        {
            currentDeg -= moveSpeed;
        }
        else if (currentDeg < 180)
        {
            currentDeg += moveSpeed;
        }

        transform.localPosition = new Vector3(originalPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * maxPosition, transform.localPosition.y, 0);
    }

    public void CreateRoom()
    {
        currentRoom.GetComponent<RoomUI>().CreateRoom();
    }

    public void CancleSelect()
    {
        transform.Find("Effects").GetComponent<CardEffects>().DeselectCard();
        currentRoom.GetComponent<RoomUI>().Reset();
        GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().HideUI();
    }

    public string CardType()
    {
        return currentRoom.GetComponent<RoomUI>().CardType();
    }

    public void DecayCard()
    {
        decay--;
        UpdateDecay();
        if (decay <= 0)
        {
            transform.parent.GetComponent<CardDeckController>().RemoveCard(gameObject);
        }
    }

    public void PlayTilesCard()
    {
        transform.parent.GetComponent<CardDeckController>().PlayTilesCard();
    }

    public int GetEntranceCount()
    {
        return entranceCount;
    }
}
