/*
 * Inspector holder for a serializable texture group: a base texture, one texture and one decal per
 * R, G, B and A channel, and a detail normal map. Start and Update do nothing.
 */
using UnityEngine;
using System;

public class world_textures_collection : MonoBehaviour {

	[Serializable]
	public class RGBTexture {
		public Texture2D baseChannelTexture;
		public Texture2D rChannelTexture;
		public Texture2D gChannelTexture;
		public Texture2D bChannelTexture;
		public Texture2D aChannelTexture;
		public Texture2D rDecalTexture;
		public Texture2D gDecalTexture;
		public Texture2D bDecalTexture;
		public Texture2D aDecalTexture;
		public Texture2D detailNormalTexture;
	}
	public RGBTexture rgbTexCollection = new RGBTexture();
	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update() {

	}
}
