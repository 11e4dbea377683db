/*
 * Sends the mod's messages to the other players as reliable event 171, and routes every received
 * event through one handler. That handler drops events with other codes or from anyone but the
 * current master client, then passes the payload to Calls.OnGroup. Ensure must run whenever the
 * networking client may have changed, so that the handler is attached to the live client.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

namespace NoiteProfunda
{
    // Every incoming mod event travels through this ONE hook, so there is exactly one place that checks
    // who is allowed to send it.
    internal static class Net
    {
        internal const byte Code = 171;

        static LoadBalancingClient hooked;

        // The callbacks are bound per client, so they have to be (re-)attached whenever that client is REPLACED.
        // Also detach from the old one — a client that is dropped without Destroy() would otherwise keep calling us.
        internal static void Ensure()
        {
            LoadBalancingClient c = null;
            try { c = PhotonNetwork.NetworkingClient; } catch { }
            // If the client is the same object, it is already hooked, so calling this every frame
            // adds no duplicate handlers.
            if (c == null || ReferenceEquals(c, hooked)) return;
            // The handler is detached from the old client before it is attached to the new one.
            try { if (hooked != null) hooked.EventReceived -= OnEvent; } catch { }
            c.EventReceived += OnEvent;
            hooked = c;
        }

        internal static bool Send(object[] content)
        {
            try
            {
                if (!PhotonNetwork.InRoom) return false;
                return PhotonNetwork.RaiseEvent(Code, content,
                    new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
            }
            catch (System.Exception e) { Safe.Report("net.send", e); return false; }
        }

        // PhotonNetwork forwards EVERY event in the room here, our mod's and the game's alike.
        static void OnEvent(EventData ev)
        {
            try
            {
                if (ev == null || ev.Code != Code) return;   // not ours — hands off

                var master = PhotonNetwork.MasterClient;
                // A null master client drops the event, as does a sender whose actor number
                // differs from the master's.
                if (master == null || ev.Sender != master.ActorNumber) return;   // only the master client speaks

                // Payloads that are not object[] reach OnGroup as null.
                Calls.OnGroup(ev.CustomData as object[]);
            }
            catch (System.Exception e) { Safe.Report("net.recv", e); }
        }
    }
}
