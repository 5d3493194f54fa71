using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameSystem
{
	/// <summary>
	/// Gathers the attack hitboxes (CollisionSender) under this object and passes on their trigger
	/// contacts with the hitbox's name.
	/// </summary>
	public class CollisionMaker : MonoBehaviour
	{
		public event Action<string, Collider> actionTriggerEnter;
		public event Action<string, Collider> actionTriggerStay;

		List<CollisionSender> senders;

		void Awake()
		{
			senders = new List<CollisionSender>(GetComponentsInChildren<CollisionSender>(true));
			senders.ForEach(s => s.maker = this);
		}

		public CollisionSender FindCollision(string name)
		{
			return senders.Find(s => s && s.name == name);
		}

		public void OnSenderTriggerEnter(CollisionSender sender, Collider other)
		{
			if (actionTriggerEnter != null)
			{
				actionTriggerEnter(sender.name, other);
			}
		}

		public void OnSenderTriggerStay(CollisionSender sender, Collider other)
		{
			if (actionTriggerStay != null)
			{
				actionTriggerStay(sender.name, other);
			}
		}
	}
}
