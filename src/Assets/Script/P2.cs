/*
 * Runs a networked player pawn in turn-based movement. During its turn, the owning client polls
 * WASD and asks the server to move. The server checks the cooldown, the moves left, the energy and
 * a short raycast. It then broadcasts the new position and energy to every client. Server-side
 * trigger hits forward bleed, poison, sleep and mob damage through server RPCs that fan out to
 * client RPCs, which update local energy and the HeroUI. SetPlayerTurn opens or closes a turn and
 * resets the move budget.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class P2 : NetworkBehaviour
{
    public int maxEnergy = 100;
    public int energy = 100;
    private float moveCD = 0.5F;
    private HeroUI heroUI;
    private int bleedStacks = 0;
    private int poisionStacks = 0;
    private bool canMove = false;
    private bool isPlayer;
    public LayerMask excludeMask;
    private int winCondition;
    public int defaultMoveableAmoung = 3;
    private int currentMoveAmount = 0;
    private Animator anim;
    
    private bool playerTurn = false;
    // Start is called before the first frame update
    void Start()
    {
        // heroUI must be found here before SetPlayerTurn(true) or any client RPC refreshes the
        // energy display.
        heroUI = GameObject.Find("Champion UI").GetComponent<HeroUI>();
        heroUI.SetEnergy(this.energy, this.maxEnergy);
        anim = gameObject.GetComponent<Animator>();
        SetPlayerTurn(false);
        // isPlayer is captured once, so only the owning instance reads keyboard input in Update.
        isPlayer = IsOwner;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isPlayer) return;
        if (!playerTurn) return;

        // GetKey fires every frame while a key is held, so requests repeat; the server's canMove
        // cooldown limits them to one step per moveCD. The else-if order gives W priority, then A,
        // S and D.
        if(Input.GetKey(KeyCode.W))
        {
            RequestMoveServerRpc(Vector2.up);
        }
        else if (Input.GetKey(KeyCode.A))
        {
            RequestMoveServerRpc(Vector2.left);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            RequestMoveServerRpc(Vector2.down);
        }
        else if (Input.GetKey(KeyCode.D))
        {
            RequestMoveServerRpc(Vector2.right);
        }

        // winCondition is the number of room triggers entered minus those exited during turns.
        if (IsServer)
        {
            if (winCondition == 0)
            {
                Debug.Log("WIN");
                return;
            }
        }
    }

    /// <summary>
    /// With RequireOwnership false, any client may send this, and Move then runs against the
    /// server's copy of canMove, currentMoveAmount and energy.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void RequestMoveServerRpc(Vector2 direction)
    {
        Move(direction);
    }

    [ClientRpc]
    private void MoveClientRpc(Vector2 newPosition, short energy, short maxEnergy)
    {
        // Moves are half-unit steps along one axis, so normalizing the delta recovers the key
        // direction, e.g. from (1,1) to (1,1.5) gives (0,1), which is up, so the animator gets 2.
        Vector2 direction = (newPosition - (Vector2)transform.position).normalized;
        
        //Update position of players
        this.transform.position = newPosition;
        if (direction == Vector2.down)
        {
            anim.SetInteger("direction", 0);
        }
        else if (direction == Vector2.right)
        {
            anim.SetInteger("direction", 1);
        }
        else if (direction == Vector2.up)
        {
            anim.SetInteger("direction", 2);
        }
        else if (direction == Vector2.left)
        {
            anim.SetInteger("direction", 3);
        }

        // The parameters shadow the fields, so this. is needed to store them.
        this.energy = energy;
        this.maxEnergy = maxEnergy;
        heroUI.SetEnergy(energy, maxEnergy);
        
    }

    private void Move(Vector2 direction)
    {
        // All four guards must pass: cooldown finished, moves left, at least 5 energy, and no
        // obstacle.
        if (!canMove) return;
        if (currentMoveAmount <= 0) return;
        if (this.energy < 5) return;

        // The ray is the same length as one step, and ~excludeMask hits every layer except the
        // excluded ones.
        if (Physics2D.Raycast(transform.position, direction, 0.5F, ~excludeMask).collider != null)
        {
            return;
        }
        // The cooldown clears canMove at once and sets it again after moveCD seconds.
        StartCoroutine(MoveCooldown());
        Debug.DrawRay(this.transform.position, direction * 0.5F, Color.green, 0.5F);
        currentMoveAmount--;
        energy = energy - 5;
        // A step is half the unit direction, e.g. from (2,3) moving right lands on (2.5,3). Energy
        // goes as short to fit the RPC signature.
        MoveClientRpc((Vector2)this.transform.position + new Vector2(direction.x/2, direction.y/2), (short)energy, (short)maxEnergy);
     }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Triggers only count while this instance holds the turn.
        if (!playerTurn) return;

        if (other.tag == "room")
        {
            winCondition++;
        }

        // Effects are applied on the server only, and each RPC then updates all clients once.
        if (!IsServer) return;

        if (other.tag == "bleed")
        {
            other.GetComponent<Effects>().AddEffectUI();
            BleedServerRpc(other.GetComponent<Effects>().energyReduction);
        }
        else if (other.tag == "poison")
        {
            other.GetComponent<Effects>().AddEffectUI();
            PoisionServerRpc(other.GetComponent<Effects>().maxEnergyReduction);
        }
        else if (other.tag == "sleep")
        {
            other.GetComponent<Effects>().AddEffectUI();
            SleepServerRpc();
        }
        else if (other.tag == "mobs")
        {
            ReduceEnergyServerRpc(other.GetComponent<Effects>().energyReduction);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!playerTurn) return;
        if (other.tag == "room")
        {
            winCondition--;
        }
    }

    private IEnumerator MoveCooldown()
    {
        canMove = false;
        yield return new WaitForSeconds(moveCD);
        canMove = true;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ReduceEnergyServerRpc(short reduceEnergyAmount)
    {
        ReduceEnergyClientRpc(reduceEnergyAmount);
    }

    [ClientRpc]
    private void ReduceEnergyClientRpc(short reduceEnergyAmount)
    {
        // A negative reduction raises energy, so it is capped: energy 95, max 100, reduction -10
        // gives 105, clamped to 100.
        energy -= reduceEnergyAmount;
        if (maxEnergy < energy)
        {
            energy = maxEnergy;
        }
        heroUI.SetEnergy(energy, maxEnergy);

        if (energy < 1)
        {
            Debug.Log("You Lose !!!");
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SleepServerRpc()
    {
        SleepClientRpc();
    }

    [ClientRpc]
    private void SleepClientRpc()
    {
        // With no moves left, Move returns early until the next SetPlayerTurn(true).
        currentMoveAmount = 0;
    }

    public int GetEnergy()
    {
        return this.energy;
    }

    public bool IsPlayerTurn()
    {
        return playerTurn;
    }

    public void SetPlayerTurn(bool playerTurn)
    {
        this.playerTurn = playerTurn;
        // canMove follows the turn flag, so a turn also clears or grants move permission.
        canMove = playerTurn;
        if (playerTurn)
        {
            currentMoveAmount = defaultMoveableAmoung;
            heroUI.DeductEffectServerRpc(2);
        }
        else
        {
            currentMoveAmount = 0;
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void BleedServerRpc(short bleedEnergyLoss)
    {
        BleedClientRpc(bleedEnergyLoss);
    }

    [ClientRpc]
    private void BleedClientRpc(short bleedEnergyLoss)
    {
        bleedStacks++;
        // Bleed has no lower bound, so energy can drop below zero here.
        energy -= bleedEnergyLoss;
        heroUI.SetEnergy(energy, maxEnergy);
    }

    [ServerRpc(RequireOwnership = false)]
    public void PoisionServerRpc(short poisonMaxEnergyLoss)
    {
        PoisionClientRpc(poisonMaxEnergyLoss);
    }

    [ClientRpc]
    private void PoisionClientRpc(short poisonMaxEnergyLoss)
    {
        poisionStacks++;
        // Poison lowers the cap and pulls energy down to it: max 100, energy 90, loss 15 gives max
        // 85 and energy 85.
        maxEnergy -= poisonMaxEnergyLoss;
        if (maxEnergy < energy)
        {
            energy = maxEnergy;
        }
        heroUI.SetEnergy(energy, maxEnergy);
    }

    public void EndTurn(bool playerTurn)
    {
        SetPlayerTurn(playerTurn);
    }
}
