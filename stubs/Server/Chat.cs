// Stand-in for the Photon Chat service: a relay of sessions, channels with their subscribers, and per-session message queues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Server
{
    sealed class Chat
    {
        static readonly TimeSpan Idle = TimeSpan.FromSeconds(60);

        sealed class Peer
        {
            public string Id, User;
            public DateTime Seen = DateTime.Now;
            public readonly List<string> Channels = new List<string>();
            public readonly List<(string Channel, string Sender, string Message)> Queue = new List<(string, string, string)>();
        }

        readonly Dictionary<string, Peer> peers = new Dictionary<string, Peer>();
        readonly Dictionary<string, List<Peer>> channels = new Dictionary<string, List<Peer>>();

        public Reply Handle(Req q)
        {
            lock (this)
            {
                // Sessions that stopped polling (a client that quit without disconnecting) leave their channels.
                foreach (var idle in peers.Values.Where(p => DateTime.Now - p.Seen > Idle).ToList()) Remove(idle);
                if (q.Path == "/chat/connect") return Connect(q);
                if (!peers.TryGetValue(q["session"] ?? "", out var peer)) return Reply.Json(new JsonObject { ["error"] = "unknown session" }, 404);
                peer.Seen = DateTime.Now;
                return q.Path switch
                {
                    "/chat/subscribe" => Subscribe(peer, q["channel"] ?? "", int.TryParse(q["max"], out var max) ? max : 0),
                    "/chat/publish" => Publish(peer, q["channel"] ?? "", q["message"] ?? ""),
                    "/chat/poll" => Poll(peer),
                    "/chat/disconnect" => Remove(peer),
                    _ => Reply.Text(404, "not found"),
                };
            }
        }

        Reply Connect(Req q)
        {
            // Any non-empty appId is accepted here, unlike the Photon Chat cloud, which refuses a
            // connection whose AppId it does not know.
            if (string.IsNullOrEmpty(q["appId"])) return Reply.Json(new JsonObject { ["error"] = "appId required" }, 400);
            var peer = new Peer { Id = RandomNumberGenerator.GetHexString(24, true), User = q["user"] ?? "" };
            peers[peer.Id] = peer;
            return Reply.Json(new JsonObject { ["session"] = peer.Id });
        }

        JsonArray Subscribers(string channel) =>
            new JsonArray(channels.GetValueOrDefault(channel, new List<Peer>()).Select(p => p.User).Distinct().Select(u => (JsonNode)u).ToArray());

        // A channel full to `max` (when given) takes no one more; the reply's list then lacks the caller.
        Reply Subscribe(Peer peer, string channel, int max)
        {
            if (!channels.TryGetValue(channel, out var members)) channels[channel] = members = new List<Peer>();
            if (!members.Contains(peer) && (max <= 0 || members.Count < max))
            {
                members.Add(peer);
                peer.Channels.Add(channel);
            }
            return Reply.Json(new JsonObject { ["subscribers"] = Subscribers(channel) });
        }

        // Every subscriber of the channel, the sender included, gets the message; a sender outside the channel sends nothing.
        Reply Publish(Peer peer, string channel, string message)
        {
            if (!peer.Channels.Contains(channel)) return Reply.Json(new JsonObject { ["ok"] = false });
            foreach (var p in channels[channel]) p.Queue.Add((channel, peer.User, message));
            return Reply.Json(new JsonObject { ["ok"] = true });
        }

        Reply Poll(Peer peer)
        {
            var messages = new JsonArray(peer.Queue.Select(m => (JsonNode)new JsonObject
            {
                ["channel"] = m.Channel, ["sender"] = m.Sender, ["message"] = m.Message,
            }).ToArray());
            peer.Queue.Clear();
            var subscribers = new JsonObject();
            foreach (var c in peer.Channels) subscribers[c] = Subscribers(c);
            return Reply.Json(new JsonObject { ["messages"] = messages, ["subscribers"] = subscribers });
        }

        Reply Remove(Peer peer)
        {
            peers.Remove(peer.Id);
            foreach (var c in peer.Channels)
                if (channels.TryGetValue(c, out var members) && members.Remove(peer) && members.Count == 0) channels.Remove(c);
            return Reply.Json(new JsonObject { ["ok"] = true });
        }
    }
}
