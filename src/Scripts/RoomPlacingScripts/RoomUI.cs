/*
 * Drives the enlarged preview of a room card in the UI and builds a placeable Room from it. Select
 * and Reset only set flags; Update then runs MoveToShow or ResetPosition once per frame, and each
 * step moves currentDeg by speed degrees between 0 and 90. Both animations ease along the sine of
 * currentDeg and reparent the image at the ends of the range, so the state captured at 0 or 90
 * degrees is where the next animation starts. CreateRoom checks the card's effects and entrance
 * choices, then instantiates roomPrefab and passes those choices to the new Room.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomUI : MonoBehaviour
{
    public GameObject roomPrefab;
    
    private GameObject cardReference;
    private Vector3 originalLocalPosition;

    /// <summary>
    /// Local position, under the ancestor used while shown, that the preview moves to.
    /// </summary>
    private Vector3 targetPosition = new Vector3(0, 100, 0);
    private Vector3 targetLocalPosition;
    
    private Transform originalParent;

    private float originalWorldScale;
    private float originalLocalScale;
    private float targetScale;

    private float maxScale = 4f;
    private float speed = 1f;
    /// <summary>
    /// Animation progress in degrees; whole-number steps keep the exact 0 and 90 tests reachable.
    /// </summary>
    private float currentDeg = 0;

    private Vector3 toTargetVector;
    private Vector3 showStartPosition;

    private bool movetToShowToggle = false;
    private bool resetToggle = false;

    private int cardType;

    void Start()
    {
        cardReference = transform.parent.parent.gameObject;
        originalParent = transform.parent;
        originalLocalPosition = transform.localPosition;
        transform.parent = transform.parent.parent.parent.parent;
        transform.parent = originalParent;

        toTargetVector = targetPosition - originalLocalPosition;

        gameObject.GetComponent<Image>().raycastTarget = false;
    }

    private void MoveToShow()
    {   
        resetToggle = false;
        gameObject.GetComponent<Image>().raycastTarget = true;

        if(currentDeg == 0) 
        {   
            // At the start of the show animation, this captures the scale and the position after
            // reparenting, since the setter keeps the world pose.
            originalLocalScale = transform.localScale.x;

            transform.parent = transform.parent.parent.parent.parent;
            showStartPosition = transform.localPosition;
            transform.rotation = Quaternion.identity;
            originalWorldScale = transform.localScale.x;
        }
        if (currentDeg < 90)
        {   
            currentDeg += speed;

            float sin = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            // Sine easing: at 30 degrees sin is 0.5, so the image is halfway along and its scale
            // is halfway to maxScale.
            transform.localPosition = showStartPosition + (sin * (toTargetVector - showStartPosition));
            float scale = originalWorldScale + sin * (maxScale - originalWorldScale);
            transform.localScale = new Vector3(scale,scale,scale);
        }
        
        // With speed 1, reaching 90 takes 90 frames.
        if(currentDeg == 90) {   
            movetToShowToggle = false;
        }
    }

    private void ResetPosition()
    {   
        movetToShowToggle = false;
        gameObject.GetComponent<Image>().raycastTarget = false;

        // Going back under originalParent keeps the world pose, so the current local position and
        // scale become the start of the reverse easing.
        if(currentDeg == 90) 
        {   
            transform.parent = originalParent;
            targetLocalPosition = transform.localPosition;
            targetScale = transform.localScale.x;
        }
        if (currentDeg > 0)
        {   
            currentDeg -= speed;

            float sin = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            // As sin falls from 1 to 0, the image moves from the recorded pose back to the
            // original local position and scale.
            transform.localPosition = originalLocalPosition + (sin * (targetLocalPosition - originalLocalPosition));
            float scale = originalLocalScale + sin * (targetScale - originalLocalScale);
            transform.localScale = new Vector3(scale,scale,scale);
        }

        if(currentDeg == 0) 
        {   
            transform.parent = originalParent;
            transform.localRotation = Quaternion.identity;

            resetToggle = false;
        }
    }

    public void Select() 
    {
        movetToShowToggle = true;
    }

    public void Reset() {
        // Each entrance toggle is also cleared, so the next CreateRoom starts with no entrances
        // chosen.
        resetToggle = true;
        foreach (Transform entranceObject in transform.Find("Entrance"))
        {
            entranceObject.GetComponent<Entrance>().Reset();
        }
    }

    public void CreateRoom() {

        if(!cardReference.transform.Find("Effects").GetComponent<CardEffects>().AllEffectUsed()) {
            return;
        }

        // The number of entrance toggles that are on must equal the card's entrance count exactly,
        // neither more nor fewer.
        int entranceActivated = cardReference.GetComponent<Card>().GetEntranceCount();
        foreach (Transform entranceObject in transform.Find("Entrance").transform)
        {   
            if(entranceObject.GetComponent<Entrance>().IsActive())
            {
                entranceActivated--;
            }
        }

        if(entranceActivated != 0) {
            return;
        }

        GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().HideUI();

        transform.parent = originalParent;

        cardReference.transform.Find("Effects").GetComponent<CardEffects>().DeselectCard();

        GameObject roomInstance = Instantiate(roomPrefab);
        
        roomInstance.GetComponent<Room>().SetCardReference(transform.parent.parent.gameObject);
        // Instantiate names the copy after the prefab, so the prefab name must begin with a digit;
        // otherwise int.Parse throws.
        roomInstance.GetComponent<Room>().SetRoomNumber(int.Parse(roomInstance.name[0].ToString()));

        int index = 0;
        // Toggle order must match the order of Room.Entrance, because the loop index is used as
        // the entrance slot.
        foreach (Transform entranceObject in transform.Find("Entrance").transform)
        {   
            if(entranceObject.GetComponent<Entrance>().IsActive()) 
            {
                roomInstance.GetComponent<Room>().SetEntrance(index);
            }
            else
            {
                roomInstance.GetComponent<Room>().RemoveEntrance(index);
            }
            index++;
        }    

        foreach (Transform effect in transform.parent.parent.Find("Effects").transform)
        {
            // Each card effect lands in the grid cell given by its own position, 0 to 8.
            roomInstance.GetComponent<Room>().SetEffects(effect.gameObject, effect.GetComponent<EffectUI>().GetEffectPosition());
        }

        Reset();
    }

    void Update()
    {
        // Showing takes priority; each animation clears the other's flag when it runs.
        if (movetToShowToggle)
        {
            MoveToShow();

        } else if (resetToggle){
            ResetPosition();
        }
    }

    public string CardType()
    {   
        // 0 and 1 have names; any other value gives "Unknown".
        if(cardType == 0) {
            return "Tiles";
        }
        else if(cardType == 1) {
            return "Effects";
        } else {
            return "Unknown";
        }
    }
}
