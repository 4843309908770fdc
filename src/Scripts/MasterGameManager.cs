/*
 * Keeps procedurally placed rooms the same across the network. On spawn, the server gives the DM
 * object to itself and P2 to client id 1. A room built locally is sent through BuildRoomServerRpc
 * and relayed to every client. Each client except excludePlayer instantiates the prefab. At the
 * end of that frame it places the room, trims its entrances, adds effect icons and removes the
 * edit script.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class MasterGameManager : NetworkBehaviour
{
	public GameObject DM;
	public GameObject P2;
	public GameObject[] roomPrefabs;
	public GameObject[] effectsUIPrefabs;

	public override void OnNetworkSpawn()
	{
		// only change owner if is server
		if (IsServer) {
			DM.GetComponent<NetworkObject>().ChangeOwnership(NetworkManager.ServerClientId);

			// change player 2s ownership
			P2.GetComponent<NetworkObject>().ChangeOwnership(1);
		}
	}

	// SENDS ROOM TO BE ADDED TO CLIENTS, BUT NOT THE SENDER
	[ServerRpc]
	public void BuildRoomServerRpc(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer) {
		// Without RequireOwnership set to false, only the owner of this object may call this RPC.
		BuildRoomClientRpc(roomNumber, exits, effects, roomPosition, rotation, excludePlayer);
	}

	[ClientRpc]
	void BuildRoomClientRpc(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer) {
		BuildRoom(roomNumber, exits, effects, roomPosition, rotation, excludePlayer);
    }

    void BuildRoom(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)
    {
        // The sender already has the room, so it skips building a second copy.
        if (NetworkManager.Singleton.LocalClientId == excludePlayer)
        {
            return;
        }

        GameObject newRoom = Instantiate(roomPrefabs[roomNumber]);
        newRoom.GetComponent<Room>().isRpcCreated = true;
        StartCoroutine(DelayCreation(newRoom, exits, effects, roomPosition, rotation));
    }

    private IEnumerator DelayCreation(GameObject newRoom, bool[] exits, int[] effects, Vector2 roomPosition, short rotation)
    {
        yield return new WaitForEndOfFrame();

        newRoom.transform.position = roomPosition;
        // Rotation counts clockwise quarter turns: 1 gives -90 degrees and 2 gives -180.
        newRoom.GetComponent<Rigidbody2D>().rotation = rotation * -90;

        int exitCount = newRoom.GetComponent<Room>().GetEntranceCount();
        for (int i = 0; i < exitCount; i++)
        {
            // The exits array needs at least one entry per entrance of the room.
            if (!exits[i])
            {
                newRoom.GetComponent<Room>().RemoveEntrance(i);
            }

            // needs to be called regardless to update those barriers
            newRoom.GetComponent<Room>().SetEntrance(i);
        }

        // add effects
        int effectCount = effects.Length;
        for (int i = 0; i < effectCount; i++)
        {
            // -1 marks an empty effect slot; any other value indexes effectsUIPrefabs and is
            // applied to slot i.
            if (effects[i] != -1)
            {
                newRoom.GetComponent<Room>().SetEffects(effectsUIPrefabs[effects[i]], i);
            }
        }

        // reset rotation on all children
        foreach (Transform effectObject in newRoom.transform.Find("Effects"))
        {
            // Keeps the effect icons upright whatever the room's rotation.
            effectObject.transform.rotation = Quaternion.identity;
        }

        // once called, delete the edit script to reduce lag
        newRoom.GetComponent<Room>().DeleteScript();
    }
}
