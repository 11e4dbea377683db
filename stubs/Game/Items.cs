/*
 * Stand-in for the host game's items: the valuables (their director, their dollar value set once on
 * the master client or in single player, their volume type), the physics-grabbable objects and the
 * hinged doors. A valuable's and a door's parts (PhysGrabObject, Rigidbody, HingeJoint, PhotonView)
 * are found on their own GameObject; the host lists valuables in ValuableDirector.valuableList.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public class ValuableDirector : MonoBehaviour
{
    public static ValuableDirector instance;
    public List<ValuableObject> valuableList = new List<ValuableObject>();

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

public class ValuableVolume : MonoBehaviour
{
    public enum Type { Tiny, Small, Medium, Big, Wide, Tall, VeryTall }
}

public class ValuableObject : MonoBehaviourPun
{
    public float valueMin = 1000f, valueMax = 5000f;
    public bool dollarValueSet;
    public float dollarValueOriginal, dollarValueCurrent;
    public ValuableVolume.Type volumeType = ValuableVolume.Type.Small;

    public PhysGrabObject physGrabObject => GetComponent<PhysGrabObject>();

    void Start() { if (SemiFunc.IsMasterClientOrSingleplayer()) DollarValueSetLogic(); }

    /// <summary>Once: a whole-dollar value drawn from valueMin..valueMax becomes the original and the
    /// current value; in a room the others are told (DollarValueSetRPC).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DollarValueSetLogic()
    {
        if (dollarValueSet) return;
        float value = Mathf.Round(Random.Range(valueMin, valueMax));
        DollarValueSetRPC(value);
        if (SemiFunc.IsMultiplayer() && photonView != null) photonView.RPC(nameof(DollarValueSetRPC), RpcTarget.Others, value);
    }

    /// <summary>What a client runs when the host sends the value.</summary>
    public void DollarValueSetRPC(float value)
    {
        dollarValueOriginal = dollarValueCurrent = value;
        dollarValueSet = true;
    }
}

public class PhysGrabObject : MonoBehaviour
{
    public bool spawned = true;
    public List<PhysGrabber> playerGrabbing = new List<PhysGrabber>();
    /// <summary>Seconds left during which the object cannot break (OverrideIndestructible).</summary>
    public float indestructibleTimer;

    public Rigidbody rb => GetComponent<Rigidbody>();
    public bool isValuable => GetComponent<ValuableObject>() != null;
    /// <summary>Centre of the object's collider, or its position.</summary>
    public Vector3 centerPoint
    {
        get { Collider c = GetComponentInChildren<Collider>(); return c != null ? c.bounds.center : transform.position; }
    }

    public void OverrideIndestructible(float time) { indestructibleTimer = time; }
    void Update() { indestructibleTimer = Mathf.Max(0f, indestructibleTimer - Time.deltaTime); }
}

/// <summary>A hinged door: a PhysGrabObject with a HingeJoint on the same GameObject.</summary>
public class PhysGrabHinge : MonoBehaviour
{
    public bool dead, broken, closed = true;

    public HingeJoint joint => GetComponent<HingeJoint>();
    public PhysGrabObject physGrabObject => GetComponent<PhysGrabObject>();
}
