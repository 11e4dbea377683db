/*
 * Stand-in for the host game's components that query physics every frame (the mod's Perf targets):
 * impact contacts, the player's room, muffled sounds, the player's ground, standing room, the objects
 * under and in front of the player, the listener, an enemy's stuck object and ground, a held tool
 * backing off walls and a cart's contents. Each uses the allocating queries (a variety of overloads),
 * skips its own object's colliders (same root) and keeps its result in public fields.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

static class PhysUse
{
    internal static bool Other(Collider c, Component self) => c != null && c.transform.root != self.transform.root;
}

public class PhysGrabObjectImpactDetector : MonoBehaviour
{
    public int contactCount;
    public Vector3 impactPoint;
    public float impactSpeed;

    /// <summary>Keeps the number of contacts, their mean point and the impact speed.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCollisionStay(Collision other)
    {
        ContactPoint[] contacts = other.contacts;
        Vector3 sum = Vector3.zero;
        foreach (ContactPoint c in contacts) sum += c.point;
        contactCount = contacts.Length;
        impactPoint = contacts.Length > 0 ? sum / contacts.Length : transform.position;
        impactSpeed = other.relativeVelocity.magnitude;
    }
}

/// <summary>Which rooms the player stands in (CheckSet, called by the host after moving the player).</summary>
public class RoomVolumeCheck : MonoBehaviour
{
    public bool inTruck, inExtractionPoint;
    public List<RoomVolume> CurrentRooms = new List<RoomVolume>();
    public Vector3 size = new Vector3(0.5f, 1.8f, 0.5f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckSet()
    {
        CurrentRooms.Clear();
        Collider[] found = Physics.OverlapBox(transform.position + Vector3.up * (size.y * 0.5f), size * 0.5f, transform.rotation,
            Physics.AllLayers, QueryTriggerInteraction.Collide);
        foreach (Collider c in found)
        {
            RoomVolume r = c.GetComponentInParent<RoomVolume>();
            if (r != null && !CurrentRooms.Contains(r)) CurrentRooms.Add(r);
        }
        inTruck = inExtractionPoint = false;
        foreach (RoomVolume r in CurrentRooms) { inTruck |= r.Truck; inExtractionPoint |= r.Extraction; }
    }
}

/// <summary>Muffles its sound while walls (Default layer) stand between it and the listener.</summary>
public class AudioLowPassLogic : MonoBehaviour
{
    /// <summary>Setup takes the AudioSource and AudioLowPassFilter (added if missing) from this object.</summary>
    public bool Fetch;
    public bool setup, LowPass;
    public int obstructions, mask = 1;
    public float cutoffOpen = 22000f, cutoffMuffled = 1500f;
    public AudioSource audioSource;
    public AudioLowPassFilter lowPassFilter;

    public void Setup()
    {
        if (Fetch)
        {
            audioSource = GetComponent<AudioSource>();
            lowPassFilter = GetComponent<AudioLowPassFilter>();
            if (lowPassFilter == null) lowPassFilter = gameObject.AddComponent<AudioLowPassFilter>();
        }
        setup = true;
    }

    void Update() { if (setup) CheckLogic(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckLogic()
    {
        List<Collider> walls = new List<Collider>();
        AudioListener l = FindFirstObjectByType<AudioListener>();
        Transform listener = l != null ? l.transform : Camera.main != null ? Camera.main.transform : null;
        if (listener != null)
        {
            Vector3 d = listener.position - transform.position;
            foreach (RaycastHit h in Physics.RaycastAll(transform.position, d.normalized, d.magnitude, mask))
                if (PhysUse.Other(h.collider, this) && h.collider.transform.root != listener.root && !walls.Contains(h.collider)) walls.Add(h.collider);
        }
        obstructions = walls.Count;
        LowPass = obstructions > 0;
        if (lowPassFilter != null) lowPassFilter.cutoffFrequency = LowPass ? cutoffMuffled : cutoffOpen;
    }
}

public class PlayerCollisionGrounded : MonoBehaviour
{
    public bool Grounded;
    public float radius = 0.3f;
    public int mask = Physics.AllLayers;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GroundedCheck()
    {
        Grounded = false;
        foreach (Collider c in Physics.OverlapSphere(transform.position, radius, mask, QueryTriggerInteraction.Ignore))
            if (PhysUse.Other(c, this)) { Grounded = true; break; }
    }
}

/// <summary>Whether a crouching player has room to stand up.</summary>
public class PlayerCollisionStand : MonoBehaviour
{
    public bool Blocked;
    public float radius = 0.3f, height = 1.8f;
    public int mask = Physics.AllLayers;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckBlocked()
    {
        Blocked = false;
        Vector3 p = transform.position;
        foreach (Collider c in Physics.OverlapCapsule(p + Vector3.up * (radius + 0.1f), p + Vector3.up * (height - radius), radius, mask))
            if (PhysUse.Other(c, this) && !c.isTrigger) { Blocked = true; break; }
    }
}

/// <summary>The physics objects the player stands on, every frame.</summary>
public class PlayerPhysObjectStander : MonoBehaviour
{
    public List<PhysGrabObject> physGrabObjects = new List<PhysGrabObject>();
    public float radius = 0.4f;
    public int mask = Physics.AllLayers;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        physGrabObjects.Clear();
        foreach (Collider c in Physics.OverlapSphere(transform.position, radius, mask))
        {
            PhysGrabObject o = PhysUse.Other(c, this) ? c.GetComponentInParent<PhysGrabObject>() : null;
            if (o != null && !physGrabObjects.Contains(o)) physGrabObjects.Add(o);
        }
    }
}

/// <summary>The nearest physics object straight ahead within range.</summary>
public class PlayerPhysObjectFinder : MonoBehaviour
{
    public PhysGrabObject found;
    public float foundDistance, range = 4f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Logic()
    {
        found = null;
        foundDistance = float.MaxValue;
        foreach (RaycastHit h in Physics.RaycastAll(transform.position, transform.forward, range))
        {
            PhysGrabObject o = PhysUse.Other(h.collider, this) ? h.collider.GetComponentInParent<PhysGrabObject>() : null;
            if (o != null && h.distance < foundDistance) { found = o; foundDistance = h.distance; }
        }
    }
}

/// <summary>Keeps the listener on its target and counts what it is inside of, every frame.</summary>
public class AudioListenerFollow : MonoBehaviour
{
    public Transform target;
    public float radius = 0.2f;
    public int overlaps;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (target != null) transform.position = target.position;
        overlaps = 0;
        foreach (Collider c in Physics.OverlapSphere(transform.position, radius))
            if (PhysUse.Other(c, this) && (target == null || c.transform.root != target.root)) overlaps++;
    }
}

/// <summary>The physics object an enemy is stuck on, in the box just ahead of it.</summary>
public class EnemyAttackStuckPhysObject : MonoBehaviour
{
    public PhysGrabObject target;
    public Vector3 halfExtents = new Vector3(0.5f, 0.75f, 0.5f);
    public float reach = 0.75f;
    public int mask = Physics.AllLayers;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PhysGrabObject Get()
    {
        target = null;
        Vector3 at = transform.position + Vector3.up * halfExtents.y + transform.forward * reach;
        foreach (Collider c in Physics.OverlapBox(at, halfExtents, transform.rotation, mask))
        {
            PhysGrabObject o = PhysUse.Other(c, this) ? c.GetComponentInParent<PhysGrabObject>() : null;
            if (o != null) { target = o; break; }
        }
        return target;
    }
}

public class EnemyGrounded : MonoBehaviour
{
    public bool grounded;
    public Vector3 halfExtents = new Vector3(0.3f, 0.1f, 0.3f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ColliderCheck()
    {
        grounded = false;
        foreach (Collider c in Physics.OverlapBox(transform.position, halfExtents))
            if (PhysUse.Other(c, this) && !c.isTrigger) { grounded = true; break; }
    }
}

/// <summary>A held tool that backs off when a wall is close ahead or touches its tip.</summary>
public class ToolBackAway : MonoBehaviour
{
    public float backAwayDistance = 0.6f, tipLength = 0.3f, tipRadius = 0.05f, hitDistance;
    public bool touching, backingAway;

    /// <summary>Public: the engine stand-in has no fixed step, so the host runs it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FixedUpdate()
    {
        hitDistance = float.MaxValue;
        foreach (RaycastHit h in Physics.RaycastAll(transform.position, transform.forward))
            if (PhysUse.Other(h.collider, this) && !h.collider.isTrigger) hitDistance = Mathf.Min(hitDistance, h.distance);
        touching = false;
        Vector3 tip = transform.position + transform.forward * tipLength;
        foreach (Collider c in Physics.OverlapCapsule(transform.position, tip, tipRadius))
            if (PhysUse.Other(c, this) && !c.isTrigger) { touching = true; break; }
        backingAway = touching || hitDistance < backAwayDistance;
    }
}

/// <summary>A cart: what lies inside it and what the valuables in it are worth.</summary>
public class PhysGrabCart : MonoBehaviour
{
    public List<PhysGrabObject> itemsInCart = new List<PhysGrabObject>();
    public float haulCurrent, length = 1.2f, radius = 0.45f;
    public int mask = Physics.AllLayers;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ObjectsInCart()
    {
        itemsInCart.Clear();
        haulCurrent = 0f;
        Vector3 c0 = transform.position + Vector3.up * radius, half = transform.forward * (length * 0.5f - radius);
        foreach (Collider c in Physics.OverlapCapsule(c0 - half, c0 + half, radius, mask, QueryTriggerInteraction.Ignore))
        {
            PhysGrabObject o = PhysUse.Other(c, this) ? c.GetComponentInParent<PhysGrabObject>() : null;
            if (o == null || itemsInCart.Contains(o)) continue;
            itemsInCart.Add(o);
            ValuableObject v = o.GetComponent<ValuableObject>();
            if (v != null) haulCurrent += v.dollarValueCurrent;
        }
    }
}
