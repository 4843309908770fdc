/*
 * Lets the mouse drive the main camera: the scroll wheel changes its orthographic size between 0.5
 * and 6.5, and holding the right button pans it.
 */
using UnityEngine;

public class DungeonMasterControls : MonoBehaviour
{
    private GameObject cam;
    private float orthographicSizeMax = 6.5f;
    private float orthographicSizeMin = .5f;
    private float panSpeed = 10f;

    // Start is called before the first frame update
    void Start()
    {
        cam = GameObject.FindWithTag("MainCamera").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // Subtracting means scrolling forward zooms in; the clamp below runs only on frames
            // with scroll input.
            cam.GetComponent<Camera>().orthographicSize -= Input.GetAxis("Mouse ScrollWheel");

            if (cam.GetComponent<Camera>().orthographicSize < orthographicSizeMin)
            {
                cam.GetComponent<Camera>().orthographicSize = orthographicSizeMin;
            } else if (cam.GetComponent<Camera>().orthographicSize > orthographicSizeMax)
            {
                cam.GetComponent<Camera>().orthographicSize = orthographicSizeMax;
            }
        }

        // drag
        if (Input.GetMouseButton(1))
        {
            var moveAmount = new Vector3();
            // Scaling by orthographic size keeps panning in step with the zoom, and the negated
            // translate moves the camera opposite to the mouse, like dragging the map.
            moveAmount.x = Input.GetAxis("Mouse X") * panSpeed * cam.GetComponent<Camera>().orthographicSize * Time.deltaTime;
            moveAmount.y = Input.GetAxis("Mouse Y") * panSpeed * cam.GetComponent<Camera>().orthographicSize * Time.deltaTime;

            cam.transform.Translate(-moveAmount);
        }
    }
}
