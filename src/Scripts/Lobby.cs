using Unity.Netcode;
using UnityEngine;

public class Lobby : MonoBehaviour
{
    Rigidbody2D rb;
    Rigidbody2D childRb;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        childRb = GameObject.Find("lobby 2").GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        rb.rotation -= 0.1f;
        childRb.rotation += 0.2f;

        if (NetworkManager.Singleton.IsServer && NetworkManager.Singleton.ConnectedClientsIds.Count > 1)
        {
            GameObject.Find("Scene Manager").GetComponent<SceneManage>().StartGame();
        }
    }
}
