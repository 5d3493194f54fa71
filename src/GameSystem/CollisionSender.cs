using UnityEngine;

namespace GameSystem
{
	/// <summary>
	/// An attack hitbox: a trigger collider whose contacts go to its CollisionMaker.
	/// </summary>
	public class CollisionSender : MonoBehaviour
	{
		[System.NonSerialized]
		public CollisionMaker maker;

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		void OnTriggerEnter(Collider other)
		{
			if (maker)
			{
				maker.OnSenderTriggerEnter(this, other);
			}
		}

		void OnTriggerStay(Collider other)
		{
			if (maker)
			{
				maker.OnSenderTriggerStay(this, other);
			}
		}
	}
}
