// Stand-in for the ZenFulcrum Track asset (ZenFulcrum.Track): a track with acceleration and brakes, and a cart
// whose speed on its track follows them; the cart moves along the track's forward direction.
using System;
using UnityEngine;

namespace ZenFulcrum.Track
{
	public class Track : MonoBehaviour
	{
		[Serializable]
		public struct SpeedAndForce
		{
			public float targetSpeed;
			public float maxForce;
		}

		public SpeedAndForce acceleration;
		public SpeedAndForce brakes;
	}

	public class TrackCart : MonoBehaviour
	{
		public Track CurrentTrack;
		public bool IsJumping;
		float speed;

		bool OnTrack { get { return CurrentTrack && CurrentTrack.gameObject.activeSelf; } }

		public Vector3 GetVelocityOnTrack()
		{
			if (!OnTrack)
			{
				return Vector3.zero;
			}
			// The track's forward direction: its rotation applied to (0, 0, 1).
			Quaternion q = CurrentTrack.transform.rotation;
			return new Vector3(2 * (q.x * q.z + q.w * q.y) * speed, 2 * (q.y * q.z - q.w * q.x) * speed, (1 - 2 * (q.x * q.x + q.y * q.y)) * speed);
		}

		void Update()
		{
			if (!OnTrack)
			{
				speed = 0;
				return;
			}
			float dt = Time.deltaTime;
			Track.SpeedAndForce acc = CurrentTrack.acceleration, brakes = CurrentTrack.brakes;
			float step = acc.maxForce * dt;
			speed = Math.Abs(acc.targetSpeed - speed) <= step ? acc.targetSpeed : speed + Math.Sign(acc.targetSpeed - speed) * step;
			if (speed > brakes.targetSpeed)
			{
				speed = Math.Max(brakes.targetSpeed, speed - brakes.maxForce * dt);
			}
			Vector3 v = GetVelocityOnTrack();
			Vector3 p = transform.position;
			transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z + v.z * dt);
		}
	}
}
