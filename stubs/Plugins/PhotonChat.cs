// Stand-in replacement for the Photon Chat library (and DebugLevel of ExitGames.Client.Photon): a ChatClient of the local chat relay (base URL = Headless.Hosts["chat"]).
// HTTP calls run one after another on background tasks; their results reach the listener only from Service(), on the main thread.
// Subscribers and messages arrive by polling the relay (every 100 ms while connected); Disconnect calls OnDisconnected at once.
// A channel the relay found full is still known to TryGetChannel (with its subscribers), but OnSubscribed reports false for it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using SimpleJSON;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}

namespace Photon.Chat
{
    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        /// <summary>
        /// This stub never calls it, since it has no way to send a private message.
        /// </summary>
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
        void OnUserSubscribed(string channel, string user);
        void OnUserUnsubscribed(string channel, string user);
    }

    /// <summary>
    /// Only four states here: Connect goes straight from ConnectingToFrontEnd to
    /// ConnectedToFrontEnd, whereas Photon Chat also reports its name-server and authentication
    /// states on the way.
    /// </summary>
    public enum ChatState { Uninitialized, ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnected }

    public static class ChatUserStatus
    {
        public const int Online = 2;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public class ChannelCreationOptions
    {
        public int MaxSubscribers { get; set; }
        public bool PublishSubscribers { get; set; }
    }

    public class ChatChannel
    {
        public readonly string Name;
        public readonly HashSet<string> Subscribers = new HashSet<string>();
        public int MaxSubscribers { get; internal set; }
        public bool PublishSubscribers { get; internal set; }
        internal ChatChannel(string name) { Name = name; }
    }

    public class ChatClient
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly IChatClientListener listener;
        readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        readonly Dictionary<string, ChatChannel> channels = new Dictionary<string, ChatChannel>();
        Task chain = Task.CompletedTask;
        ChatState state = ChatState.Uninitialized;
        string baseUrl, session, userId;
        int generation;
        bool polling;
        DateTime nextPoll;

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        /// <summary>
        /// appVersion is ignored here, and only appId and the user id go to the relay, unlike
        /// Photon Chat, which sends the version to the server with the app id.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (state == ChatState.ConnectingToFrontEnd || state == ChatState.ConnectedToFrontEnd) return false;
            generation++;
            polling = false;
            userId = authValues?.UserId ?? "";
            SetState(ChatState.ConnectingToFrontEnd);
            if (!Headless.Hosts.TryGetValue("chat", out baseUrl) || string.IsNullOrEmpty(baseUrl))
            {
                inbox.Enqueue(() => Fail("no chat relay configured (host map key \"chat\")"));
                return false;
            }
            Send("connect", new Dictionary<string, string> { ["appId"] = appId ?? "", ["user"] = userId }, r =>
            {
                session = r["session"];
                if (string.IsNullOrEmpty(session)) { Fail("the relay gave no session"); return; }
                SetState(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        public void Service()
        {
            while (inbox.TryDequeue(out Action a)) a();
            if (state != ChatState.ConnectedToFrontEnd || polling || DateTime.UtcNow < nextPoll) return;
            polling = true;
            nextPoll = DateTime.UtcNow.AddMilliseconds(100);
            Send("poll?session=" + Uri.EscapeDataString(session), null, OnPoll);
        }

        /// <summary>
        /// lastMsgId and messagesFromHistory are ignored, so subscribing delivers no earlier
        /// messages, unlike Photon Chat, which can replay the channel's recent history.
        /// </summary>
        public bool Subscribe(string channel, int lastMsgId, int messagesFromHistory, ChannelCreationOptions creationOptions)
        {
            if (state != ChatState.ConnectedToFrontEnd) return false;
            int max = creationOptions?.MaxSubscribers ?? 0;
            bool publish = creationOptions?.PublishSubscribers ?? false;
            Send("subscribe", new Dictionary<string, string> { ["session"] = session, ["channel"] = channel, ["max"] = max.ToString() }, r =>
            {
                var ch = new ChatChannel(channel) { MaxSubscribers = max, PublishSubscribers = publish };
                JSONArray users = r["subscribers"].AsArray;
                for (int i = 0; i < users.Count; i++) ch.Subscribers.Add(users[i]);
                channels[channel] = ch;
                listener.OnSubscribed(new[] { channel }, new[] { ch.Subscribers.Contains(userId) });
            });
            return true;
        }

        /// <summary>
        /// The message is sent as its ToString() text and reaches OnGetMessages as a string, unlike
        /// Photon Chat, which serializes the object so receivers get its original type.
        /// </summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (state != ChatState.ConnectedToFrontEnd || !channels.ContainsKey(channelName)) return false;
            Send("publish", new Dictionary<string, string> { ["session"] = session, ["channel"] = channelName, ["message"] = message?.ToString() ?? "" }, null);
            return true;
        }

        /// <summary>
        /// isPrivate is ignored and private channels are never kept, unlike Photon Chat, which then
        /// looks among its private channels.
        /// </summary>
        public bool TryGetChannel(string channelName, bool isPrivate, out ChatChannel channel) => channels.TryGetValue(channelName, out channel);

        // Presence goes to friends lists, which the relay doesn't keep: the status is accepted while connected.
        public bool SetOnlineStatus(int status) => state == ChatState.ConnectedToFrontEnd;

        public void Disconnect()
        {
            if (state == ChatState.Uninitialized || state == ChatState.Disconnected) return;
            generation++;
            if (session != null) Send("disconnect", new Dictionary<string, string> { ["session"] = session }, null);
            session = null;
            channels.Clear();
            SetState(ChatState.Disconnected);
            listener.OnDisconnected();
        }

        void OnPoll(JSONNode r)
        {
            polling = false;
            if (r["subscribers"] is JSONObject subs)
            {
                foreach (KeyValuePair<string, JSONNode> kv in subs)
                {
                    if (!channels.TryGetValue(kv.Key, out ChatChannel ch)) continue;
                    var now = new HashSet<string>();
                    JSONArray users = kv.Value.AsArray;
                    for (int i = 0; i < users.Count; i++) now.Add(users[i]);
                    foreach (string u in now) if (ch.Subscribers.Add(u) && ch.PublishSubscribers) listener.OnUserSubscribed(ch.Name, u);
                    foreach (string u in new List<string>(ch.Subscribers)) if (!now.Contains(u) && ch.Subscribers.Remove(u) && ch.PublishSubscribers) listener.OnUserUnsubscribed(ch.Name, u);
                }
            }
            JSONArray msgs = r["messages"].AsArray;
            for (int i = 0; i < msgs.Count;)
            {
                string channel = msgs[i]["channel"];
                var senders = new List<string>();
                var texts = new List<object>();
                for (; i < msgs.Count && msgs[i]["channel"] == channel; i++)
                {
                    senders.Add(msgs[i]["sender"]);
                    texts.Add((string)msgs[i]["message"]);
                }
                if (channel != null && channels.ContainsKey(channel)) listener.OnGetMessages(channel, senders.ToArray(), texts.ToArray());
            }
        }

        void SetState(ChatState s)
        {
            state = s;
            listener.OnChatStateChange(s);
        }

        void Fail(string why)
        {
            listener.DebugReturn(DebugLevel.ERROR, "Chat: " + why);
            if (state == ChatState.Disconnected) return;
            generation++;
            session = null;
            channels.Clear();
            SetState(ChatState.Disconnected);
            listener.OnDisconnected();
        }

        // Runs the request after the ones before it; the reply (or the failure) is handed to Service() unless a (dis)connect came in between.
        void Send(string path, Dictionary<string, string> form, Action<JSONNode> done)
        {
            string url = baseUrl.TrimEnd('/') + "/chat/" + path;
            int gen = generation;
            chain = chain.ContinueWith(async _ =>
            {
                Action reply;
                try
                {
                    using HttpResponseMessage resp = form == null ? await Http.GetAsync(url) : await Http.PostAsync(url, new FormUrlEncodedContent(form));
                    string body = await resp.Content.ReadAsStringAsync();
                    if (!resp.IsSuccessStatusCode) throw new HttpRequestException("HTTP " + (int)resp.StatusCode + " " + body);
                    JSONNode r = JSON.Parse(body) ?? new JSONObject();
                    reply = () => done?.Invoke(r);
                }
                catch (Exception e)
                {
                    reply = () => Fail(path + ": " + e.Message);
                }
                inbox.Enqueue(() => { if (gen == generation) reply(); });
            }).Unwrap();
        }
    }
}
