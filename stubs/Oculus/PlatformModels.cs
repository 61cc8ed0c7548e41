// Stand-in for the Oculus Platform SDK (Oculus.Platform, Oculus.Platform.Models): requests, messages and the
// models they carry. The server side that answers them is in PlatformService.cs.
using System;
using System.Collections.Generic;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
	public class Request
	{
		static ulong nextID = 1;
		static List<Action> queue = new List<Action>();

		public ulong RequestID { get; private set; }
		Action<Message> handler;

		/// <summary>
		/// The reply is fixed when the request is made and delivered at a later RunCallbacks,
		/// unlike the SDK, whose replies come from the Oculus service.
		/// </summary>
		internal Request(Message reply)
		{
			RequestID = nextID++;
			Queue(() => { if (handler != null) handler(reply); });
		}

		public Request OnComplete(Message.Callback callback)
		{
			handler = m => callback(m);
			return this;
		}

		protected void SetHandler(Action<Message> h)
		{
			handler = h;
		}

		internal static void Queue(Action delivery)
		{
			queue.Add(delivery);
		}

		internal static void Clear()
		{
			queue.Clear();
		}

		// Delivers what is queued now; what these deliveries queue waits for the next call.
		public static void RunCallbacks()
		{
			List<Action> now = queue;
			queue = new List<Action>();
			foreach (Action delivery in now)
			{
				delivery();
			}
		}
	}

	public class Request<T> : Request
	{
		internal Request(Message<T> reply) : base(reply)
		{
		}

		public Request<T> OnComplete(Message<T>.Callback callback)
		{
			SetHandler(m => callback((Message<T>)m));
			return this;
		}
	}

	public class Message
	{
		public delegate void Callback(Message message);

		protected readonly object data;
		readonly Error error;

		public Message(object data, Error error)
		{
			this.data = data;
			this.error = error;
		}

		public bool IsError { get { return error != null; } }
		public Error GetError() { return error; }
		public Room GetRoom() { return data as Room; }
		public ProductList GetProductList() { return data as ProductList; }
		public PurchaseList GetPurchaseList() { return data as PurchaseList; }
		public Purchase GetPurchase() { return data as Purchase; }
	}

	public class Message<T> : Message
	{
		public new delegate void Callback(Message<T> message);

		public Message(T data, Error error = null) : base(data, error)
		{
		}

		public T Data { get { return (T)data; } }
	}

	public class MatchmakingOptions
	{
	}
}

namespace Oculus.Platform.Models
{
	public class Error
	{
		public int Code;
		public int HttpCode;
		public string Message;

		public Error(int code, int httpCode, string message)
		{
			Code = code;
			HttpCode = httpCode;
			Message = message;
		}
	}

	public class User
	{
		public ulong ID;
		public string OculusID;
	}

	public class UserList : List<User>
	{
	}

	public class Room
	{
		public ulong ID;
		public UserList UsersOptional = new UserList();
		public UserList MatchedUsersOptional = new UserList();
	}

	public class Product
	{
		public string Sku;
		public string FormattedPrice;
		public string Name;
	}

	public class ProductList : List<Product>
	{
	}

	public class Purchase
	{
		public string Sku;
		public DateTime GrantTime;

		public override string ToString()
		{
			return Sku + " (" + GrantTime.ToString("u") + ")";
		}
	}

	public class PurchaseList : List<Purchase>
	{
	}

	public enum PeerConnectionState { Unknown, Connected, Timeout, Closed }

	public enum SendPolicy { Unreliable, Reliable }

	public class NetworkingPeer
	{
		public ulong ID;
		public PeerConnectionState State;
	}

	public class Packet : IDisposable
	{
		byte[] bytes;

		public Packet(ulong senderID, byte[] bytes)
		{
			SenderID = senderID;
			this.bytes = bytes;
		}

		public ulong SenderID { get; private set; }
		public ulong Size { get { return bytes == null ? 0 : (ulong)bytes.Length; } }

		public ulong ReadBytes(byte[] destination)
		{
			int n = Math.Min(destination.Length, (int)Size);
			Array.Copy(bytes, destination, n);
			return (ulong)n;
		}

		public void Dispose()
		{
			bytes = null;
		}
	}
}
