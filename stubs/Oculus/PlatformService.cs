// Stand-in for the Oculus Platform SDK (Oculus.Platform): Core, Users, IAP, Matchmaking, Rooms, Net, Voip and
// VoipAudioSourceHiLevel, answered by a local server (PlatformService) that the host's part drives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
	public static class Core
	{
		public static bool IsInitialized { get; internal set; }

		/// <summary>
		/// Only sets IsInitialized, unlike the SDK, which starts the platform for the app.
		/// </summary>
		public static void Initialize()
		{
			IsInitialized = true;
		}
	}

	public static class Users
	{
		public static Request<User> GetLoggedInUser()
		{
			User me = PlatformService.LoggedInUser;
			return new Request<User>(new Message<User>(me, me == null ? PlatformService.Fail("No user is logged in.") : null));
		}
	}

	public static class IAP
	{
		public static Request<ProductList> GetProductsBySKU(string[] skus)
		{
			ProductList list = new ProductList();
			list.AddRange(PlatformService.Catalogue.Where(p => skus == null || skus.Contains(p.Sku)));
			return new Request<ProductList>(new Message<ProductList>(list));
		}

		public static Request<PurchaseList> GetViewerPurchases()
		{
			PurchaseList list = new PurchaseList();
			list.AddRange(PlatformService.Purchases);
			return new Request<PurchaseList>(new Message<PurchaseList>(list));
		}

		// The store takes no payment: checkout never completes.
		public static Request<Purchase> LaunchCheckoutFlow(string sku)
		{
			return new Request<Purchase>(new Message<Purchase>(null, new Error(2, 402, "Checkout of '" + sku + "' was not completed: no payment was made.")));
		}
	}

	public static class Matchmaking
	{
		/// <summary>
		/// A match forms at once, inside this call, when the pool holds the logged-in user and
		/// another user, unlike the SDK, whose service matches players later.
		/// </summary>
		public static Request Enqueue(string pool, MatchmakingOptions options)
		{
			User me = PlatformService.LoggedInUser;
			List<User> queue = PlatformService.Pool(pool);
			Error error = null;
			if (me == null)
			{
				error = PlatformService.Fail("No user is logged in.");
			}
			else if (queue.Exists(u => u.ID == me.ID))
			{
				error = PlatformService.Fail("Already queued in pool '" + pool + "'.");
			}
			Request request = new Request(new Message(null, error));
			if (error == null)
			{
				queue.Add(me);
				PlatformService.TryMatch(pool);
			}
			return request;
		}

		/// <summary>
		/// subscribeToUpdates is ignored: SendRoomUpdate reaches the update callback either way,
		/// unlike the SDK, where only a subscribed join brings room updates.
		/// </summary>
		public static Request<Room> JoinRoom(ulong roomID, bool subscribeToUpdates)
		{
			Room room;
			if (!PlatformService.Rooms.TryGetValue(roomID, out room))
			{
				return new Request<Room>(new Message<Room>(null, PlatformService.Fail("Unknown room " + roomID + ".")));
			}
			PlatformService.CurrentRoomID = roomID;
			return new Request<Room>(new Message<Room>(room));
		}

		public static Request Cancel()
		{
			User me = PlatformService.LoggedInUser;
			foreach (List<User> queue in PlatformService.Pools.Values)
			{
				queue.RemoveAll(u => me != null && u.ID == me.ID);
			}
			return new Request(new Message(null, null));
		}

		public static void SetMatchFoundNotificationCallback(Message<Room>.Callback callback)
		{
			PlatformService.matchFound = callback;
		}
	}

	public static class Rooms
	{
		public static Request<Room> Leave(ulong roomID)
		{
			Room room;
			if (!PlatformService.Rooms.TryGetValue(roomID, out room))
			{
				return new Request<Room>(new Message<Room>(null, PlatformService.Fail("Unknown room " + roomID + ".")));
			}
			User me = PlatformService.LoggedInUser;
			room.UsersOptional.RemoveAll(u => me != null && u.ID == me.ID);
			PlatformService.CurrentRoomID = 0;
			return new Request<Room>(new Message<Room>(room));
		}

		public static void SetUpdateNotificationCallback(Message<Room>.Callback callback)
		{
			PlatformService.roomUpdate = callback;
		}
	}

	public static class Net
	{
		/// <summary>
		/// Connect settles the state at once, Connected if the peer is in the joined room and
		/// Timeout if not, unlike the SDK, which waits for the peer to answer.
		/// </summary>
		public static void Connect(ulong peerID)
		{
			PlatformService.ConnectRequests.Add(peerID);
			PlatformService.SetPeerState(peerID, PlatformService.IsOnline(peerID) ? PeerConnectionState.Connected : PeerConnectionState.Timeout);
		}

		public static void Accept(ulong peerID)
		{
			if (PlatformService.netRequests.Remove(peerID))
			{
				PlatformService.SetPeerState(peerID, PeerConnectionState.Connected);
			}
		}

		public static void Close(ulong peerID)
		{
			if (IsConnected(peerID))
			{
				PlatformService.SetPeerState(peerID, PeerConnectionState.Closed);
			}
		}

		public static bool IsConnected(ulong peerID)
		{
			PeerConnectionState state;
			return PlatformService.peers.TryGetValue(peerID, out state) && state == PeerConnectionState.Connected;
		}

		public static bool SendPacket(ulong peerID, byte[] bytes, SendPolicy policy)
		{
			if (!IsConnected(peerID))
			{
				return false;
			}
			PlatformService.SentPackets.Add((peerID, (byte[])bytes.Clone()));
			return true;
		}

		public static Packet ReadPacket()
		{
			return PlatformService.inbox.Count > 0 ? PlatformService.inbox.Dequeue() : null;
		}

		public static void SetPeerConnectRequestCallback(Message<NetworkingPeer>.Callback callback)
		{
			PlatformService.peerConnectRequest = callback;
		}

		public static void SetConnectionStateChangedCallback(Message<NetworkingPeer>.Callback callback)
		{
			PlatformService.connectionStateChanged = callback;
		}
	}

	public static class Voip
	{
		/// <summary>
		/// A voice link to a user in the joined room is up at once, with no request sent, unlike
		/// the SDK, where the other side must accept.
		/// </summary>
		public static void Start(ulong userID)
		{
			if (PlatformService.IsOnline(userID))
			{
				PlatformService.voice.Add(userID);
			}
		}

		public static void Accept(ulong userID)
		{
			if (PlatformService.voipRequests.Remove(userID))
			{
				PlatformService.voice.Add(userID);
			}
		}

		public static void Stop(ulong userID)
		{
			PlatformService.voice.Remove(userID);
		}

		public static bool IsConnected(ulong userID)
		{
			return PlatformService.voice.Contains(userID);
		}

		public static void SetVoipConnectRequestCallback(Message<NetworkingPeer>.Callback callback)
		{
			PlatformService.voipConnectRequest = callback;
		}
	}

	// Plays a peer's voice: here it only follows whether the voice connection is up.
	public class VoipAudioSourceHiLevel : MonoBehaviour
	{
		public ulong senderID;
		public bool Playing;

		void Update()
		{
			Playing = Voip.IsConnected(senderID);
		}
	}

	// The server side, driven by the host's part (the example and the tests).
	public static class PlatformService
	{
		public static User LoggedInUser { get; private set; }
		public static readonly List<Product> Catalogue = new List<Product>();
		public static readonly List<Purchase> Purchases = new List<Purchase>();
		public static readonly Dictionary<string, List<User>> Pools = new Dictionary<string, List<User>>();
		public static readonly Dictionary<ulong, Room> Rooms = new Dictionary<ulong, Room>();
		public static ulong CurrentRoomID { get; internal set; }
		public static readonly List<(ulong To, byte[] Bytes)> SentPackets = new List<(ulong To, byte[] Bytes)>();
		public static readonly List<ulong> ConnectRequests = new List<ulong>();

		internal static readonly Dictionary<ulong, PeerConnectionState> peers = new Dictionary<ulong, PeerConnectionState>();
		internal static readonly HashSet<ulong> netRequests = new HashSet<ulong>();
		internal static readonly HashSet<ulong> voipRequests = new HashSet<ulong>();
		internal static readonly HashSet<ulong> voice = new HashSet<ulong>();
		internal static readonly Queue<Packet> inbox = new Queue<Packet>();
		internal static Message<Room>.Callback matchFound, roomUpdate;
		internal static Message<NetworkingPeer>.Callback peerConnectRequest, connectionStateChanged, voipConnectRequest;
		static ulong nextRoomID = 1000;

		public static void SetLoggedInUser(ulong id, string oculusID)
		{
			LoggedInUser = new User { ID = id, OculusID = oculusID };
		}

		public static void AddProduct(string sku, string formattedPrice, string name)
		{
			Catalogue.Add(new Product { Sku = sku, FormattedPrice = formattedPrice, Name = name });
		}

		// Only tests call this: nothing else in the stand-in adds a purchase.
		public static void AddPurchase(string sku)
		{
			Purchases.Add(new Purchase { Sku = sku, GrantTime = DateTime.UtcNow });
		}

		public static void AddToPool(string pool, ulong id, string oculusID)
		{
			Pool(pool).Add(new User { ID = id, OculusID = oculusID });
			TryMatch(pool);
		}

		public static void SendRoomUpdate(Room room)
		{
			Notify(() => roomUpdate, new Message<Room>(room));
		}

		public static void PeerConnect(ulong fromID)
		{
			netRequests.Add(fromID);
			Notify(() => peerConnectRequest, new Message<NetworkingPeer>(new NetworkingPeer { ID = fromID }));
		}

		public static void PeerVoipConnect(ulong fromID)
		{
			voipRequests.Add(fromID);
			Notify(() => voipConnectRequest, new Message<NetworkingPeer>(new NetworkingPeer { ID = fromID }));
		}

		public static void SetPeerState(ulong peerID, PeerConnectionState state)
		{
			peers[peerID] = state;
			Notify(() => connectionStateChanged, new Message<NetworkingPeer>(new NetworkingPeer { ID = peerID, State = state }));
		}

		public static void PeerSendPacket(ulong fromID, byte[] bytes)
		{
			inbox.Enqueue(new Packet(fromID, (byte[])bytes.Clone()));
		}

		public static void Reset()
		{
			LoggedInUser = null;
			Core.IsInitialized = false;
			CurrentRoomID = 0;
			Request.Clear();
			Pools.Clear();
			Rooms.Clear();
			peers.Clear();
			Catalogue.Clear();
			Purchases.Clear();
			SentPackets.Clear();
			ConnectRequests.Clear();
			netRequests.Clear();
			voipRequests.Clear();
			voice.Clear();
			inbox.Clear();
			matchFound = roomUpdate = null;
			peerConnectRequest = connectionStateChanged = voipConnectRequest = null;
		}

		internal static Error Fail(string message)
		{
			return new Error(1, 400, message);
		}

		internal static List<User> Pool(string pool)
		{
			List<User> queue;
			if (!Pools.TryGetValue(pool, out queue))
			{
				Pools[pool] = queue = new List<User>();
			}
			return queue;
		}

		// The other users of the room the local user joined.
		internal static bool IsOnline(ulong peerID)
		{
			Room room;
			return LoggedInUser != null && peerID != LoggedInUser.ID && Rooms.TryGetValue(CurrentRoomID, out room)
				&& room.UsersOptional.Exists(u => u.ID == peerID);
		}

		internal static void TryMatch(string pool)
		{
			List<User> queue = Pool(pool);
			User me = LoggedInUser == null ? null : queue.Find(u => u.ID == LoggedInUser.ID);
			User other = me == null ? null : queue.Find(u => u.ID != me.ID);
			if (other == null)
			{
				return;
			}
			queue.Remove(me);
			queue.Remove(other);
			Room room = new Room { ID = nextRoomID++ };
			room.UsersOptional.AddRange(new[] { other, me });
			room.MatchedUsersOptional.AddRange(new[] { other, me });
			Rooms[room.ID] = room;
			Notify(() => matchFound, new Message<Room>(room));
		}

		// The callback is looked up when the notification is delivered.
		static void Notify<T>(Func<Message<T>.Callback> callback, Message<T> message)
		{
			Request.Queue(() =>
			{
				Message<T>.Callback c = callback();
				if (c != null)
				{
					c(message);
				}
			});
		}
	}
}
