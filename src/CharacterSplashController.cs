/*
 * Shows water effects around a character and drains its shield while it is in water. Start spawns
 * hidden splash and bubble effects under this object and records the starting emission rate of the
 * bubble root and each direct child. Every LateUpdate asks the world whether the point one unit
 * below is in water. It then shows splashes near the surface or bubbles deeper down, switching
 * each set's objects and emission together, and turns both off out of water.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSplashController : MonoBehaviour {
    #region Components
        [ReadOnly]
        public float bubbleRate = 0;
        public GameObject splashes;
        private bool splashActive = false;
        public GameObject bubbles;
        private bool bubblesActive = false;
        public bool isShieldDamage = true;
        public float moveSpeed = 30;
        /// <summary>
        /// Rates in the order root, then direct children. SplashesUpdate indexes them in the same
        /// order, so the bubble children must match what Start saw.
        /// </summary>
        public List<float> initialBubbleRate;
    #endregion

    private Vector3 lastPosition;

    void Start () {
        if(splashes){
            // Prefab fields are replaced by their instances: splashes one unit below, bubbles one
            // unit forward in world space.
            splashes = Instantiate(splashes, transform.position + Vector3.up * -1, transform.rotation, transform) as GameObject;
            splashes.SetActive(false);
        }
        if(bubbles){
            bubbles = Instantiate(bubbles, transform.position + Vector3.forward * 1, transform.rotation, transform) as GameObject;
            bubbles.SetActive(false);
            var bubbleE = bubbles.GetComponent<ParticleSystem>().emission;
            initialBubbleRate.Add(bubbleE.rateOverTime.constant);
            foreach (Transform item in bubbles.transform){
                bubbleE = item.GetComponent<ParticleSystem>().emission;
                initialBubbleRate.Add(bubbleE.rateOverTime.constant);
            }
        }
        lastPosition = transform.position;
    }

    private void LateUpdate () {
        SplashesUpdate();
    }

    private void SplashesUpdate(){
        int index = 0;
        if(world_build_script.instance && world_build_script.instance.IsInWater(transform.position + -Vector3.up)){
            Vector3 pos = transform.position;
            // The surface band (above level − 8) takes the 0.5 where it overlaps the deep band
            // (below level − 7.5), so only one of the two runs each frame.
            if(pos.y > world_build_script.instance.underseaLevel - 8){
                if(splashActive == false){
                    if(bubblesActive){
                        BubbleEmmit(false);
                        bubbles.SetActive(false);
                        bubblesActive = false;
                    }
                    splashes.SetActive(true);
                    SplashEmmit(true);
                    splashActive = true;
                }
                // Pins the splash height five units under sea level, while x and z follow this
                // object.
                splashes.transform.position = new Vector3(splashes.transform.position.x, world_build_script.instance.underseaLevel - 5, splashes.transform.position.z);
                if(isShieldDamage){
                    // Drain is per frame, not scaled by deltaTime: 0.1 here and 0.5 in deep water.
                    GetComponent<damage_system_script>().AddShield(-0.1f);
                }
            }
            else if(transform.position.y < world_build_script.instance.underseaLevel - 7.5f){
                if(bubblesActive == false){
                    SplashEmmit(false);
                    splashes.SetActive(false);
                    splashActive = false;
                    bubbles.SetActive(true);
                    BubbleEmmit(true);
                    bubblesActive = true;
                }
                // Converting to local space keeps the length. Example: 15 units per second with
                // moveSpeed 30 gives 0.5, so each system emits half its starting rate; when still,
                // each emits 10%.
                Vector3 direction = ((transform.position - lastPosition) * (1f / time_manager_script.deltaTime));
                direction = transform.InverseTransformDirection(direction);
                bubbleRate = direction.magnitude / moveSpeed;
                var bubbleE = bubbles.GetComponent<ParticleSystem>().emission;
                float value = initialBubbleRate[index] * Mathf.Max(0.1f, bubbleRate);
                bubbleE.rateOverTime = value;
                index++;
                foreach (Transform item in bubbles.transform){
                    bubbleE = item.GetComponent<ParticleSystem>().emission;
                    value = initialBubbleRate[index] * Mathf.Max(0.1f, bubbleRate);
                    bubbleE.rateOverTime = value;
                    index++;
                }
                if(isShieldDamage){
                    GetComponent<damage_system_script>().AddShield(-0.5f);
                }
            }
        } else {
            if(splashActive == true){
                SplashEmmit(false);
                splashes.SetActive(false);
                splashActive = false;
            }
            if(bubblesActive == true){
                BubbleEmmit(false);
                bubbles.SetActive(false);
                bubblesActive = false;
            }
        }
        lastPosition = transform.position;
    }

    private void SplashEmmit(bool state){
        // Toggles emission on the root and its direct children only, leaving deeper particle
        // systems alone; BubbleEmmit does the same for the bubble set.
        if(state == true){
            ParticleSystem p = splashes.GetComponent<ParticleSystem>();
            var bubbleE = p.emission;
            bubbleE.enabled = true;
            foreach (Transform item in splashes.transform){
                p = item.GetComponent<ParticleSystem>();
                bubbleE = p.emission;
                bubbleE.enabled = true;
            }
        } else if (state == false){
            ParticleSystem p = splashes.GetComponent<ParticleSystem>();
            var bubbleE = p.emission;
            bubbleE.enabled = false;
            foreach (Transform item in splashes.transform){
                p = item.GetComponent<ParticleSystem>();
                bubbleE = p.emission;
                bubbleE.enabled = false;
            }
        }
    }

    private void BubbleEmmit(bool state){
        if(state == true){
            ParticleSystem p = bubbles.GetComponent<ParticleSystem>();
            var bubbleE = p.emission;
            bubbleE.enabled = true;
            foreach (Transform item in bubbles.transform){
                p = item.GetComponent<ParticleSystem>();
                bubbleE = p.emission;
                bubbleE.enabled = true;
            }
        } else if (state == false){
            ParticleSystem p = bubbles.GetComponent<ParticleSystem>();
            var bubbleE = p.emission;
            bubbleE.enabled = false;
            foreach (Transform item in bubbles.transform){
                p = item.GetComponent<ParticleSystem>();
                bubbleE = p.emission;
                bubbleE.enabled = false;
            }
        }
    }

}
