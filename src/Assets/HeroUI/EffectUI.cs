/*
 * Animates one effect icon out of its card to an enlarged spot and back, and records which grid
 * cell it is dropped on. Select and Reset only set flags. Update then advances MoveToSide or
 * ResetPosition by one degree of a 0–90 sine ease per frame, and moving takes precedence. Once the
 * move completes, OnTriggerEnter2D may latch a grid cell, whose index GetEffectPosition reports
 * and whose position OnRelease snaps to.
 */
using UnityEngine;

public class EffectUI : MonoBehaviour
{
    public GameObject effectPrefab;
    private float maxScale = 4f;
    private float speed = 1f;
    private Vector3 targetPosition = new Vector3(800, 50, 0);
    private float effectSpacing = 5;

    private Vector3 originalPosition;
    private Vector3 originalLocalPosition;
    private Vector3 targetLocalPosition;
    private Transform originalParent;
    private float originalWorldScale;
    private float originalLocalScale;
    private float targetScale;
    /// <summary>
    /// Animation progress in degrees: 0 means resting on the card and 90 means fully moved out.
    /// </summary>
    private float currentDeg = 0;

    private Vector3 toTargetVector; 
    private Vector3 latchVector;
    /// <summary>
    /// Stays -1 until the icon touches a grid cell.
    /// </summary>
    private int latchIndex = -1;

    private bool moveTosideToggle = false;
    private bool resetToggle = false;
    private bool startLatch = false;
    private Vector3 latchPosition;
    private int effectType;

    // Start is called before the first frame update
    void Start()
    {
        originalParent = transform.parent;
        originalLocalPosition = transform.localPosition;
        // Assigning parent keeps the world position, so the position relative to the ancestor can
        // be read before the parent is restored.
        transform.parent = transform.parent.parent.parent.parent;
        originalPosition = transform.localPosition;
        transform.parent = originalParent;
        // With the default spacing, an icon at local (0,-40,0) aims for (800,250,0), so stacked
        // icons fan out vertically.
        toTargetVector = targetPosition - originalLocalPosition * effectSpacing;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        // Throws unless the prefab's name is an integer.
        effectType = int.Parse(effectPrefab.gameObject.name);
    }

    public int GetEffectType()
    {
        return effectType;
    }

    private void MoveToSide()
    {
        resetToggle = false;
        startLatch = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        if (currentDeg == 0)
        {
            originalLocalScale = transform.localScale.x;
            transform.parent = transform.parent.parent.parent.parent;
            latchVector = transform.localPosition;
            transform.rotation = Quaternion.identity;
            originalWorldScale = transform.localScale.x;
        }
        
        // The equality tests at 90 and 0 rely on speed stepping currentDeg exactly onto those
        // values.
        if (currentDeg < 90)
        {
            currentDeg += speed;
            float sinScale = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            // Sine easing: at 30 degrees the icon has covered half the way.
            transform.localPosition = latchVector + sinScale * (toTargetVector - latchVector);
            
            float newScale = originalWorldScale + sinScale * (maxScale - originalWorldScale);
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
        
        if (currentDeg == 90)
        {
            moveTosideToggle = false;
            latchPosition = transform.position;
            // Only from here on can a grid collider set latchIndex.
            startLatch = true;
        }
    }

    private void ResetPosition()
    {
        moveTosideToggle = false;
        startLatch = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        if (currentDeg == 90)
        {
            // When the move had completed, the return starts from the current position and scale.
            targetLocalPosition = transform.localPosition;
            targetScale = transform.localScale.x;
        }

        if (currentDeg > 0)
        {
            currentDeg -= speed;
            float currentSin = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            transform.localPosition = originalLocalPosition + currentSin * (targetLocalPosition - originalLocalPosition);
            
            float newScale = originalLocalScale + currentSin * (targetScale - originalLocalScale);
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }

        if (currentDeg == 0)
        {
            transform.parent = originalParent;
            transform.localRotation = Quaternion.identity;
            resetToggle = false;
        }
    }


    public void Select()
    {
        moveTosideToggle = true;
    }

    public void Reset()
    {
        resetToggle = true;
        transform.parent = originalParent;
    }

    public void OnDrag()
    {
        transform.position = Input.mousePosition;
    }

    public void OnRelease()
    {
        if (latchIndex == -1)
        {
            transform.position = latchPosition; 
        }

        // A drop lands on the last latched cell, or back at the moved-out spot when no cell was
        // touched.
        transform.position = latchPosition; 
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.transform.parent && other.transform.parent.name == "Grid" && startLatch)
        {
            // The grid cell's object name must be an integer, and it becomes the reported
            // position.
            latchIndex = int.Parse(other.name);
            latchPosition = other.transform.position;
        }
    }

    public int GetEffectPosition()
    {
        return latchIndex; 
    }
    // Update is called once per frame
    void Update()
    {
        if (moveTosideToggle)
        {
            MoveToSide();
            return;
        }
        if (resetToggle)
        {
            ResetPosition();
        }
        
    }
}
