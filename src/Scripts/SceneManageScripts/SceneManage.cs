/*
 * Persistent menu handler for scene changes and Netcode sessions. Host and Client set the UTP
 * transport to port 54321 before starting; StartGame loads the game through Netcode's scene
 * manager, while the other loaders change only the local scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Netcode;

public class SceneManage : NetworkBehaviour
{
    private void Awake()
    {
        // Kept across scene loads so the same instance serves every menu; MainMenu destroys it
        // again.
        DontDestroyOnLoad(gameObject);
    }

    public void MainMenu()
    {
        Destroy(GameObject.Find("Esc").gameObject);
        SceneManager.LoadScene("MainMenu");
        Destroy(gameObject);
    }

    public void Host()
    {
        NetworkManager.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address = "0.0.0.0";
        NetworkManager.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Port = 54321;
        NetworkManager.Singleton.StartHost();
        MultiPlayerLoby();
    }

    public void Client()
    {
        string ip = GameObject.Find("IP").GetComponent<TMP_InputField>().text;
        // An empty field leaves the transport's existing address unchanged.
        if(ip != "") {
            NetworkManager.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address = ip;
        }
        // Host and client must use the same port to connect.
        NetworkManager.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Port = 54321;        
        NetworkManager.Singleton.StartClient();
    }

    public void StartGame()
    {   
        NetworkManager.SceneManager.LoadScene("Game", LoadSceneMode.Single);
    }

    public void MultiPlayerLoby()
    {
        SceneManager.LoadScene("Lobby", LoadSceneMode.Single);
    }

    public void MultiPlayer()
    {
        SceneManager.LoadScene("Multi", LoadSceneMode.Single);
    }

    public void Tutorial()
    {   
        SceneManager.LoadScene("Tutorial", LoadSceneMode.Single);
    }

    public void Credits()
    {   
        SceneManager.LoadScene("Credits", LoadSceneMode.Single);
    }
}
