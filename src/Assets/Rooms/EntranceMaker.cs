/*
 * Counts overlaps in isValid to check a room piece's placement. A non-wall marker adds one for
 * each entrance and subtracts one for each wall of other rooms, a wall marker subtracts one for
 * each entrance, and exits undo these counts.
 */
using UnityEngine;

public class EntranceMaker : MonoBehaviour
{
    private int isValid = 0;
    public bool isWall;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!isWall)
        {
            // Colliders that share this object's grandparent belong to the same room and are
            // destroyed instead of counted.
            if (SameParent(other))
            {           
                Destroy(other.gameObject);
                return;
            }

            if (other.gameObject.tag == "entrance")
            {            
                isValid++;
            } else if (other.gameObject.tag == "walls")
            {
                isValid--;
            }
            return;
        }

        if (other.gameObject.tag == "entrance")
        {
            isValid--;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!isWall && !SameParent(other))
        {
            if (other.gameObject.tag == "entrance")
            {            
                isValid--;
            } else if (other.gameObject.tag == "walls")
            {
                isValid++;
            }
            return;
        }

        // Exits from same-room colliders on a non-wall marker also fall through to here.
        if (other.gameObject.tag == "entrance")
        {
            isValid++;
        }
    }

    public bool IsValid()
    {
        // Example: touching one other room's entrance and no walls gives 1, which is both valid
        // and attached; touching a wall gives -1, which is invalid.
        return isValid >= 0;
    }

    public bool IsAttatchedToEntrance()
    {
        return isValid == 1;
    }

    private bool SameParent(Collider2D other)
    {
        return other.transform.parent && other.transform.parent.parent && other.transform.parent.parent == gameObject.transform.parent.parent;
    }
}
