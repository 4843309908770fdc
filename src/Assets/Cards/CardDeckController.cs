/*
 * Lays out and animates the local hand of Card objects and tracks whose turn it is over Netcode.
 * The owner of this object plays as the DM and starts on turn; the other side starts waiting with
 * two cards. A hovered card calls CardSelected each frame, which fans the other cards aside.
 * NoCardsSelected starts a one-second timer, after which the deck slides down out of view. Ending
 * a turn goes through a server RPC that broadcasts a client RPC, so every client toggles its turn
 * together.
 */
using Unity.Netcode;
using System.Collections;
using UnityEngine;
using TMPro;

public class CardDeckController : NetworkBehaviour
{
    public int numberOfCards = 1;
    public GameObject cards;
    public GameObject lootCards;
    
    private float spacing = 130;
    private float maxRotation = 3f;
    private float heighDisplacement = 50;
    public GameObject[] cardsReference;

    private bool noCardsSelected = true;

    private float hideDeckSpeed = 1.5f;
    /// <summary>
    /// The hide angle runs from 0 to 90. The deck's y is originalDeckPosition + sin(angle) * -300,
    /// so when fully hidden it sits 300 units below its start.
    /// </summary>
    private float currentDeg = 0;
    private float hideDeckPosition = -300;
    private bool hideDeck = false;
    private float originalDeckPosition;
    private IEnumerator coroutine;

    private bool playerTurn = false;
    private bool isDM;
    private int cardDrawAmount;
    public GameObject waitingScreen;

    public int defaultTileCardsPlayable = 3;
    private int tileCardsPlayable;
    public int defaultEffectCardsPlayable = 3;

    private GameObject onHandReference;

    // Start is called before the first frame update
    void Start()
    {
        coroutine = HideDeck();
        StartCoroutine(coroutine);
        cardsReference = new GameObject[0];
        originalDeckPosition = transform.localPosition.y;
        isDM = IsOwner;
        playerTurn = isDM;
        waitingScreen.SetActive(!playerTurn);
        
        if (!isDM)
        {
            numberOfCards = 2;
        }

        CreateNewDeck(numberOfCards); 
        
        ResetPlayableCards();

        if (isDM)
        {
            // Only the DM draws extra cards each turn; the other side's cardDrawAmount stays 0.
            cardDrawAmount = 2;
        }
    }

    private void ResetPlayableCards()
    {
        tileCardsPlayable = defaultTileCardsPlayable;
        ShowPlayableCards();
    }

    public void CreateNewDeck(int setNumberOfCards)
    {
        numberOfCards = setNumberOfCards;
        // CleanupDeck resizes the array to the new count and keeps surviving cards at the front.
        // The null slots left over are then filled with new card instances.
        CleanupDeck();

        for (int i = 0; i < cardsReference.Length; i++)
        {
            if (cardsReference[i] == null)
            {
                cardsReference[i] = Instantiate(cards, transform);
            }
        }
        DeckPositionReset();
    }

    // Update is called once per frame
    void Update()
    {
        if (noCardsSelected)
        {
            foreach (var card in cardsReference)
            {
                if (card == null)
                {
                    // A null slot ends the whole Update for this frame, including the hide
                    // animation below.
                    return;
                }
                card.GetComponent<Card>().ResetPosition();
            }
        }

        // The returns keep hiding and showing from both running in one frame; each takes 60 frames
        // at 1.5 degrees per frame.
        if (hideDeck && currentDeg < 90)
        {
            currentDeg += hideDeckSpeed;

            transform.localPosition = new Vector3(transform.localPosition.x, originalDeckPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * hideDeckPosition, 0);
            return;
        }

        if (!hideDeck && currentDeg > 0)
        {
            currentDeg -= hideDeckSpeed;

            transform.localPosition = new Vector3(transform.localPosition.x, originalDeckPosition + Mathf.Sin(Mathf.Deg2Rad * currentDeg) * hideDeckPosition, 0);
            return;
        }
    }

    public void CardSelected(GameObject obj)
    {
        noCardsSelected = false;
        hideDeck = false;
        // Stopping the pending timer stops a hover from being followed by the deck hiding.
        StopCoroutine(coroutine);

        // Cards before the hovered one in the array slide left and cards after it slide right, one
        // Move step per frame.
        bool negative = true;
        for (int i = 0; i < cardsReference.Length; i++)
        {
            if (obj == cardsReference[i])
            {
                negative = false;
            }
            else if (negative)
            {
                cardsReference[i].GetComponent<Card>().Move(Vector2.left);
            } else
            {
                cardsReference[i].GetComponent<Card>().Move(Vector2.right);
            }
        }
    }

    public void NoCardsSelected()
    {
        noCardsSelected = true;
        coroutine = HideDeck();
        StartCoroutine(coroutine);
    }

    public void RemoveCard(GameObject card)
    {
        numberOfCards--;
        // DestroyImmediate makes the card compare equal to null at once, so CleanupDeck drops it
        // in this same call.
        DestroyImmediate(card);
        CleanupDeck();
        DeckPositionReset();
    }

    private void ShowPlayableCards()
    {
        transform.parent.Find("DM Energy").gameObject.GetComponent<TextMeshProUGUI>().SetText("Tiles: " + tileCardsPlayable.ToString());
    }

    private void CleanupDeck()
    {
        GameObject[] oldCardsReference = cardsReference;
        cardsReference = new GameObject[numberOfCards];
        int currentCardIndex = 0;
        foreach (var card in oldCardsReference)
        {
            if (card.gameObject == null)
            {
                continue;
            }

            cardsReference[currentCardIndex] = card;
            currentCardIndex++;
        }
    }
    
    private void DeckPositionReset()
    {
        // Example with 3 cards: the rotation total is 9, the interval 4.5 and the offset -130.
        // That gives x values of -130, 0 and 130, heights of 0, 50 and 0, and rotations of 4.5, 0
        // and -4.5 degrees.
        float finalRotation = maxRotation * numberOfCards;
        float interval = numberOfCards == 1 ? 0 : finalRotation / (numberOfCards - 1);
        float offset = -(spacing * (numberOfCards - 1)) / 2;
        for (int i = 0; i < numberOfCards; i++)
        {
            float currentSpacing = offset + spacing * i;
            // 180 / (numberOfCards - 1) is integer division. With 8 cards the step is 25 degrees,
            // so the last card sits at 175 degrees, not 180.
            float currentHeight = numberOfCards == 1 ? 0 : Mathf.Sin(Mathf.Deg2Rad * (180 / (numberOfCards - 1)) * i) * heighDisplacement;
            float currentRotation = finalRotation / 2 + -interval * i;

            cardsReference[i].GetComponent<Card>().SetPosition(new Vector3(currentSpacing, currentHeight, 0));
            cardsReference[i].transform.rotation = Quaternion.Euler(new Vector3(0, 0, currentRotation));
        }
    }

    IEnumerator HideDeck()
    {
        yield return new WaitForSeconds(1);
        hideDeck = true;
    }

    public bool IsPlayerTurn()
    {
        return playerTurn;
    }

    public void SetPlayerTurn()
    {
        playerTurn = !playerTurn;
        waitingScreen.SetActive(!playerTurn);
        // At the start of each DM turn every card decays before the hand grows by cardDrawAmount.
        // The foreach keeps walking the array it started with even if RemoveCard replaces
        // cardsReference.
        if (isDM)
        {
            if (playerTurn)
            {
                foreach (var card in cardsReference)
                {
                    if (card == null)
                    {
                        return;
                    }
                    card.GetComponent<Card>().DecayCard();

                }
                CreateNewDeck(numberOfCards + cardDrawAmount);
                ResetPlayableCards();
            }
            // After the shared toggle, both sides pass whether it is now the non-DM side's turn:
            // the DM passes its flag inverted and the other side passes it as is.
            GameObject.Find("Player 2").GetComponent<P2>().EndTurn(!playerTurn);
        }

        if (!isDM)
        {
            GameObject.Find("Player 2").GetComponent<P2>().EndTurn(playerTurn);
        }
    }

    public void EndTurn()
    {
        if (!playerTurn) {
            return;
        }

        EndTurnServerRpc();
    }

    /// <summary>
    /// RequireOwnership = false lets the non-owner side call this too; the server only relays the
    /// call to every client.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void EndTurnServerRpc()
    {        
        EndTurnClientRpc();
    }

    [ClientRpc]
    private void EndTurnClientRpc()
    {    
        DeleteOnHand();
        SetPlayerTurn();
    }

    public bool CanPlayTilesCard()
    {
        return tileCardsPlayable > 0;
    }

    public void PlayTilesCard()
    {
        tileCardsPlayable--;
        ShowPlayableCards();
    }

    public void SetOnHandReferenct(GameObject obj)
    {
        onHandReference = obj;
    }

    public void DeleteOnHand()
    {
        if (onHandReference != null)
        {
            Destroy(onHandReference);
        }
    }
}
