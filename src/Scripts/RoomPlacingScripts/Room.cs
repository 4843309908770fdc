/*
 * Lets the player drag a room tile attached to the mouse, snap it to a half-unit grid, rotate it
 * and check where it may go, and then sends the placement to the server. RoomUI builds the room,
 * then calls SetCardReference, SetRoomNumber, SetEntrance or RemoveEntrance and SetEffects before
 * the first Update runs. Update recomputes validity every frame from the overlap counter kept by
 * the trigger callbacks and from each entrance and wall EntranceMaker. A valid left click sends
 * BuildRoomServerRpc and removes only this component, so the placed GameObject stays. Instances
 * flagged isRpcCreated skip all input handling.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Unity.Netcode;

public class Room : NetworkBehaviour
{
    private GameObject cardReference;
    public GameObject[] Entrance;
    private int entranceCount;
    public GameObject[] Walls;
    public GameObject[] Doors;
    /// <summary>
    /// Number of overlapping colliders tagged "room"; zero means the tile overlaps no other room.
    /// </summary>
    private int isValid;
    private int roomNumber;
    /// <summary>
    /// One effect type per cell of a 3x3 grid, indexed as in SetEffects; -1 marks an empty cell.
    /// </summary>
    private int[] effectsType = { -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    /// <summary>
    /// One flag per entrance slot that SetEntrance opened; it is sent to the server as is.
    /// </summary>
    private bool[] exitIndex = new bool[12];
    
    /// <summary>
    /// Quarter turns clockwise, kept in 0..3.
    /// </summary>
    private short rotation;

    private float deleteGracePeriod = 0.15f;
    private bool coroutineRunning = false;
    private bool requestDelete = false;

    public bool isRpcCreated = false;

    void Start()
    {
        // Only the room held by the local player registers as the card in hand.
        if (!isRpcCreated)
        {
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().SetOnHandReferenct(gameObject);
        }
        
        entranceCount = Entrance.Length;
    }

    public void SetRoomNumber(int roomNumber)
    {
        this.roomNumber = roomNumber;
    }

    public int GetEntranceCount()
    {
        return entranceCount;
    }

    public void SetEntrance(int index)
    {   
        // Indexes at or past the array length are ignored.
        if(Entrance.Length <= index) {
            return;
        }

        exitIndex[index] = true;

        Entrance[index].SetActive(true);
    }

    public void RemoveEntrance(int index)
    {   
        if(Entrance.Length <= index) {
            return;
        }

        // Later loops skip this slot, because a destroyed Unity object compares equal to null.
        Destroy(Entrance[index]);
    }
    public void SetDoors(int index)
    {
        if (Doors.Length <= index)
        {
            return;
        }
        Doors[index].SetActive(true);
    }

    public void SetEffects(GameObject effect, int index)
    {
        GameObject effectInstance = Instantiate(effect.GetComponent<EffectUI>().effectPrefab, transform.Find("Effects").transform, false);
         
        // A locally held room only records the effect type for the RPC; rooms built from an RPC
        // are already placed, so the effect is finalized at once.
        if(!isRpcCreated)
        {
            effectsType[index] = effect.GetComponent<EffectUI>().GetEffectType();
        } else
        {
            effectInstance.GetComponent<Effects>().RoomPlaced();
            effectInstance.GetComponent<Effects>().ResetRotation();
        }

        float edge = 0.5f;
        // Maps index to a 3x3 grid with 0.5 spacing: index 5 gives column 2 and row 1, so the
        // position is (0.5, 0).
        effectInstance.transform.localPosition = new Vector3(-edge + index % 3 * 0.5f, edge - Mathf.FloorToInt(index / 3) * 0.5f, 0);
    }

    public void SetCardReference(GameObject cardReference)
    {
        this.cardReference = cardReference;
    }

    void Update()
    {
        if(isRpcCreated) {
            return;
        }

        transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Snaps to multiples of 0.5: x = 1.3 gives 2.6, rounded to 3, which is 1.5. Math.Round
        // rounds halves to even, so 1.25 becomes 1.0.
        transform.position = new Vector3((float)(Math.Round(transform.position.x / 0.5) * 0.5), (float)(Math.Round(transform.position.y / 0.5) * 0.5), 0);

        if (Input.GetKeyDown(KeyCode.R))
        {
            gameObject.transform.eulerAngles += new Vector3(0, 0, -90);
            foreach (Transform effect in transform.Find("Effects"))
            {
                effect.GetComponent<Effects>().ResetRotation();
            }
            // ++ increments the field first, so 3 becomes 4 % 4 = 0.
            rotation = (short)(++rotation % 4);
        }

        if (Input.GetMouseButtonDown(1))
        {   
            StartCoroutine(DeleteRoom());
        }

        // The room is deleted only if the right button comes up within deleteGracePeriod of going
        // down, so a held button does nothing.
        if(Input.GetMouseButtonUp(1) && coroutineRunning)
        {   
            requestDelete = true;
        }

        bool isValidEntrance = true;
        // This local variable hides the field of the same name; it counts entrances attached to an
        // existing entrance.
        int entranceCount = 0;

        foreach(GameObject entrance in Entrance)
        {   
            if(entrance == null) {
                continue;
            }
            isValidEntrance = isValidEntrance && entrance.GetComponent<EntranceMaker>().IsValid();

            if(entrance.GetComponent<EntranceMaker>().IsAttatchedToEntrance()) {
                entranceCount++;
            }
        }

        // At least one entrance must connect to an existing room.
        if(entranceCount == 0) {
            isValidEntrance = false;
        }

        bool isValidWall = true;
        foreach(GameObject wall in Walls)
        {   
            if(wall == null) {
                continue;
            }

            isValidWall = isValidWall && wall.GetComponent<EntranceMaker>().IsValid();
        }

        if (isValid == 0 && isValidEntrance && isValidWall)
        {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 0.5f, 0.5f, 0.7f);
        }

        // This repeats the validity test above, so a click is accepted only while the tile is
        // shown opaque.
        if (Input.GetMouseButton(0) && isValid == 0 && isValidEntrance && isValidWall)
        {   
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().SetOnHandReferenct(null);

            cardReference.GetComponent<Card>().PlayTilesCard();

            foreach (Transform effect in transform.Find("Effects"))
            {
                effect.GetComponent<Effects>().RoomPlaced();
            }

            foreach (GameObject entrance in Entrance)
            {
                if(entrance == null) {
                    continue;
                }
                Destroy(entrance.GetComponent<EntranceMaker>());
            }

            // Sends grid number, opened exits, effect types, snapped position, rotation and sender
            // id; the server side is expected to build the room for the other clients.
            GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().BuildRoomServerRpc(roomNumber, exitIndex, effectsType, new Vector2(gameObject.transform.position.x, gameObject.transform.position.y), rotation,NetworkManager.Singleton.LocalClientId);

            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().RemoveCard(cardReference);

            // Removes only this component so Update stops; the sprite stays where it was placed.
            Destroy(this);
        }
    }

    /// <summary>
    /// Has the same effect as a successful placement on the entrance scripts and this component,
    /// but sends nothing and keeps the card.
    /// </summary>
    public void DeleteScript() {

        foreach (GameObject entrance in Entrance)
        {
            if(entrance == null) {
                continue;
            }
            Destroy(entrance.GetComponent<EntranceMaker>());
        }
        Destroy(this);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag != "room")
        {
            return;
        }
        isValid++;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag != "room")
        {
            return;
        }
        isValid--;
    }

    private IEnumerator DeleteRoom()
    {   
        coroutineRunning = true;
        // If requestDelete is still false after the wait, the room stays.
        yield return new WaitForSeconds(deleteGracePeriod);

        if(requestDelete) {
            cardReference.transform.Find("Effects").gameObject.GetComponent<CardEffects>().DeselectCard();
            Destroy(this.gameObject);                
        }
        
        coroutineRunning = false;
    }

    
}
