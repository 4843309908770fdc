// Stand-in for Netcode for GameObjects (Unity.Netcode) and Unity Transport, not those packages:
// one seat a process and no second machine. An RPC called in this process runs its body here, and
// the transport only prints what it would open.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        internal bool running;

        public static NetworkManager Singleton { get; internal set; }
        public bool IsServer { get; private set; }
        public ulong LocalClientId { get; private set; }
        public List<ulong> ConnectedClientsIds { get; } = new List<ulong>();
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();

        void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool StartHost()
        {
            running = IsServer = true;
            LocalClientId = ServerClientId;
            ConnectedClientsIds.Add(ServerClientId);
            Open("host listening on");
            return true;
        }

        public bool StartClient()
        {
            running = true;
            LocalClientId = 1;
            Open("client connecting to");
            return true;
        }

        void Open(string what)
        {
            var data = GetComponent<Transports.UTP.UnityTransport>().ConnectionData;
            Console.WriteLine($"transport: {what} {data.Address}:{data.Port} (nothing is opened)");
        }

        // the host reports that a second machine has connected
        public void ConnectClient()
        {
            if (IsServer) ConnectedClientsIds.Add((ulong)ConnectedClientsIds.Count);
        }
    }

    public class NetworkSceneManager
    {
        public void LoadScene(string sceneName, LoadSceneMode mode) => UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, mode);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager?.IsServer == true;

        // owned when the NetworkObject on this object or its parents belongs to this seat
        public bool IsOwner
        {
            get
            {
                for (var t = transform; t is not null; t = t.parent)
                {
                    var networkObject = t.GetComponent<NetworkObject>();
                    if (networkObject != null) return NetworkManager != null && networkObject.OwnerClientId == NetworkManager.LocalClientId;
                }
                return false;
            }
        }

        public virtual void OnNetworkSpawn() { }
    }

    public class NetworkObject : Component
    {
        public ulong OwnerClientId { get; private set; } = NetworkManager.ServerClientId;
        public void ChangeOwnership(ulong newOwnerClientId) => OwnerClientId = newOwnerClientId;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : Component
    {
        public ConnectionAddressData ConnectionData = new ConnectionAddressData();
    }

    // the default address is this machine
    public class ConnectionAddressData
    {
        public string Address = "127.0.0.1";
        public ushort Port = 7777;
    }
}
